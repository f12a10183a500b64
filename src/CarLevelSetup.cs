using UnityEngine;

public class CarLevelSetup : MonoBehaviour
{
	/// <summary>
	/// How traffic starts a level: moving at once, or held still for its first seconds.
	/// </summary>
	public enum CarAIStart
	{
		Moving,
		Immobilized
	}
}
