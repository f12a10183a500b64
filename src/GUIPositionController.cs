using UnityEngine;

/// <summary>
/// Runs in the editor too, so the controller is placed in front of the camera without entering play
/// mode.
/// </summary>
[ExecuteInEditMode()]
[AddComponentMenu("GUI/GUIPositionController")]
public class GUIPositionController : MonoBehaviour {
	
	// This is the camera we want the GUI to be ahead of.
	public Camera guiCamera;
	
	// Positition offset between the controller and the element
	public Vector3 PositionOffset = Vector3.zero;
	

	// Initialization.
	void Start(){
		// Falls back to the main camera, which must exist or the next line throws.
		if(guiCamera == null){
			guiCamera = Camera.main;
		}
		Vector3 pos = guiCamera.transform.position;
		// Put it one unit ahead of the camera.
		pos += guiCamera.transform.forward;
		
		transform.position = pos;
		
		// Update all the children
		HudElementController[] children = GetComponentsInChildren<HudElementController>();
		// Children are updated before the snap, while the controller is still in world space.
		foreach(HudElementController child in children){
			child.UpdateElement();
		}
		
		// Snap to the camera.
		SetControllerPosition();
	}
	void Update(){
	}
	
	// Call this once, then set the controller as a child of the camera.
	public void SetControllerPosition(){
		// Update relative to camera.
		UpdateController();
		
		// Snap to a child of the camera.
		transform.parent = guiCamera.transform;
	}
	
	// update camera in case we change the offset for some reason.
	public void UpdateController(){
		
		// Does nothing when there is no camera.
		if(guiCamera != null){
			
			// Put it one unit ahead of the camera.
			Vector3 pos = guiCamera.transform.position;
			// The offset is in camera axes, so x moves right and y moves up on screen, and z moves
			// further ahead.
			pos += guiCamera.transform.forward;
		
			// Apply the offset
			pos += PositionOffset.x * guiCamera.transform.right + PositionOffset.y * guiCamera.transform.up + PositionOffset.z * guiCamera.transform.forward; 	
			
			// LookAt a point behind the controller along the camera's forward makes the element
			// face the same way as the camera.
			transform.position = pos;
			
			// aim at camera.
			transform.LookAt(transform.position - guiCamera.transform.forward, guiCamera.transform.up);
			
		}
	}	
}
