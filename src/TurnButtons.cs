/*
 * Steering button that holds its turn flag on TouchSteering true while pressed and false once
 * released.
 */
using UnityEngine;

public class TurnButtons : MonoBehaviour 
{
	public enum TurnDirections
	{
		left,
		right
	}

	public TurnDirections turnDirection;
	
	private void OnPress(bool pressed)
	{
		switch(turnDirection)
		{
		  case TurnDirections.left:
			TouchSteering.instance.turnLeft = pressed;
			break;
		  case TurnDirections.right:
				TouchSteering.instance.turnRight = pressed;
			break;
		}
	}
}
