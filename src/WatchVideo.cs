/*
 * Receives press events for its button and takes no action on them.
 */
using UnityEngine;

public class WatchVideo : MonoBehaviour 
{	
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
        }
	}
}
