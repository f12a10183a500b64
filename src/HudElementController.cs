using UnityEngine;

/// <summary>
/// A HUD element kept at its offset, in the controller's axes, from the GUIPositionController it
/// sits under.
/// </summary>
public class HudElementController : MonoBehaviour
{
	public Vector3 offset = Vector3.zero;

	public void UpdateElement()
	{
		Transform controller = transform.parent;
		while (controller.GetComponent<GUIPositionController>() == null)
			controller = controller.parent;
		transform.position = controller.position + controller.rotation * offset;
	}
}
