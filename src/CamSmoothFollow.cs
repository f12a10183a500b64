/*
 * Moves the camera to chase a target vehicle and fades out whatever sits between them. Ground
 * vehicles are placed in LateUpdate through MagicCamera. Choppers and unicycles use MagicCamera
 * from FixedUpdate, and planes get their own slerped chase and game-over paths there. Each Update
 * sweeps a sphere from the target toward the camera, switches the renderers it hits to
 * transparentShader, and restores defaultShader on those it no longer hits. GameManager events
 * turn the component on at game start and off at game end. FOV changes and shakes are timed state
 * that the update loops and coroutines advance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CamSmoothFollow : MonoBehaviour
{
	[HideInInspector]
	public Transform target;
	/// <summary>
	/// Overwritten on every MagicCamera call, from the target's yaw when autoRotate is set or from
	/// TouchSteering.cameraRotation otherwise; the camera yaw eases toward it.
	/// </summary>
	public float wantedRotationAngle = 0;							//cameras y axis

	[HideInInspector]
	public bool autoRotate;

	private float lastWantedRotation = 0;

    public float distance = 10.0f;
    public float height = 5.0f;
    public float topCameraOffset = 30.0f;
    public float targetHeightRatio = 0.5f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
	/// <summary>
	/// The default values are copied from the inspector values in Awake, so these initializers are
	/// replaced, and ResetToDefaults restores the copies after any runtime edits.
	/// </summary>
	private float defaultDistance = 10.0f;
	private float defaultHeight = 5.0f;
	private float defaultTopCameraOffset = 30.0f;
	private float defaultTargetHeightRatio = 0.5f;
	private float defaultHeightDamping = 2.0f;
	private float defaultRotationDamping = 3.0f;

	Vector3 tmp_vec;

	RaycastHit[] hits;
	RaycastHit hit;

	Vector3 rayDirection;
	float rayDistance;

	public float minHeight = 2;
	private float defaultMinHeight = 2;

	public Shader defaultShader;
	public Shader transparentShader;

	/// <summary>
	/// Renderers hit by this frame's sweep; the previous frame's set is kept in
	/// lastObstructedObjects so the two can be compared.
	/// </summary>
	private List<Renderer> obstructedObjects = new List<Renderer>();
	private List<Renderer> lastObstructedObjects = new List<Renderer>();
	
	private Renderer tmpRenderer;

	/// <summary>
	/// A layer index; it is shifted into a mask in the capsule cast.
	/// </summary>
	private int obstacleLayer
	{
		get
		{
			return TagManager.obstacleLayer;
		}
	}

	/// <summary>
	/// Radius of the sweep in world units; RenderVolume also uses it to size the debug box.
	/// </summary>
	private float capsuleSize = 1;
	
	/// <summary>
	/// Update sets p1 and p2 to the same point, so the capsule cast sweeps a sphere of radius
	/// capsuleSize.
	/// </summary>
	Vector3 p1;
	Vector3 p2;

	public bool frontCarCamera;
	public Transform vehicleFront;
	public bool topCarCamera;

	public bool renderVolume = false;
	public bool obstacleOpaque = true;

	private float currentHeight;
	private Quaternion currentRotation;

	/// <summary>
	/// shake_intensity is the radius of the random offset, reduced by shake_decay on each
	/// FixedUpdate while it is positive; with Shake's values of 0.3 and 0.02 it lasts about 15
	/// physics steps.
	/// </summary>
	private float shake_decay;
	private float shake_intensity;

	private float defaultFOV;
	/// <summary>
	/// Holds the running FOV coroutine so that a new ChangeFov or ResetFov call can stop it first.
	/// </summary>
	private IEnumerator fovChange;

	private bool gameEnded;
	private GameOverCameraTypes gameOverCameraType;

	private Transform shape;

	/// <summary>
	/// The target's right vector flattened onto the horizontal. Worked example for a level plane:
	/// right (1,0,0) crossed with forward (0,0,1) gives (0,-1,0), so subtracting it times height
	/// places the camera height units above the plane.
	/// </summary>
	private Vector3 right = Vector3.zero;
	private Material mat;

	public enum GameOverCameraTypes {
		crash,
		passThrough,
		normal
	}

	/// <summary>
	/// Disabling the component stops its update loops until OnGameStart runs. The event handlers
	/// still fire while it is disabled.
	/// </summary>
	private void Awake() {
		GameManager.OnGameStart += OnGameStart;
		GameManager.OnGameEnd += OnGameEnd;
		GameManager.OnResumeFromContinue += OnResumeFromContinue;
		defaultFOV = Camera.main.fieldOfView;
		gameEnded = false;
		enabled = false;
		defaultDistance = distance;
        defaultHeight = height;
        defaultTopCameraOffset = topCameraOffset;
        defaultTargetHeightRatio = targetHeightRatio;
        defaultHeightDamping = heightDamping;
        defaultRotationDamping = rotationDamping;
		defaultMinHeight = minHeight;
		// Seeds currentHeight so a ResetCameraPosition call made before the first MagicCamera
		// keeps the camera's current height.
		currentHeight = transform.position.y;
	}

	/// <summary>
	/// The events are accessed through the GameManager type, so without this removal they would
	/// keep calling into a destroyed component.
	/// </summary>
	private void OnDestroy() {
		GameManager.OnGameStart -= OnGameStart;
		GameManager.OnGameEnd -= OnGameEnd;
		GameManager.OnResumeFromContinue -= OnResumeFromContinue;
	}

	private void OnGameStart() {
		gameEnded = false;
		frontCarCamera = false;
		topCarCamera = false;
		autoRotate = true;
		// The flags are cleared first so that ResetCameraPosition does not skip the chase
		// placement because of a leftover topCarCamera.
		ResetCameraPosition();
		StartCoroutine(CameraFix());
		enabled = true;
	}

	void OnResumeFromContinue() {
		gameEnded = false;
		StartCoroutine(CameraFix());
	}

	/// <summary>
	/// Turns the main camera off for 0.1 seconds of scaled time and then on again, so it renders
	/// nothing while it is being repositioned.
	/// </summary>
	IEnumerator CameraFix() {
		Camera camera = Camera.main;
		camera.enabled = false;
		yield return new WaitForSeconds(0.1f);
		camera.enabled = true;
	}

	/// <summary>
	/// Only records state; FixedUpdate acts on it, and only for planes.
	/// </summary>
	public void SwitchToGameOverCamera(GameOverCameraTypes type) {
		this.gameOverCameraType = type;
		gameEnded = true;
	}

	/// <summary>
	/// Uses currentRotation and currentHeight from the last MagicCamera call; before the first
	/// one, the height is the camera's own. The top camera is left where it is.
	/// </summary>
	public void ResetCameraPosition() {
		if (VehicleManager.instance.vehicleType != VehicleManager.VehicleTypes.planes) {
			if (!topCarCamera) {
				transform.position = target.position;

				//move the camera behind the target
				transform.position -= currentRotation * Vector3.forward * distance;
				
				tmp_vec.x = transform.position.x;
				tmp_vec.y = currentHeight;
				tmp_vec.z = transform.position.z;
				transform.position = tmp_vec;
				
				//look at the target
				transform.LookAt(target.position + Vector3.up * targetHeightRatio);
			}
		}
		else {
			// Takes the target position from the Rigidbody, moves height along the plane's
			// flattened up axis and distance behind it, then looks one unit ahead of the nose.
			transform.position = target.GetComponent<Rigidbody>().position - Vector3.Cross(right, target.forward) * height
				- target.forward * distance;
			transform.rotation = Quaternion.LookRotation((target.GetComponent<Rigidbody>().position + target.forward + Vector3.up * targetHeightRatio) - transform.position, Vector3.up);
		}
	}

	public void ToggleCameraMode() {
		if (frontCarCamera) {
			frontCarCamera = false;
			autoRotate = true;
		}
		else {
			frontCarCamera = true;
			autoRotate = false;
		}
	}

	/// <summary>
	/// Disabling stops Update, LateUpdate and FixedUpdate, which freezes the camera; coroutines
	/// that are already running continue.
	/// </summary>
	void OnGameEnd(bool win) {
		enabled = false;
	}

	void Update() {
		// When this is off, shaders that were swapped earlier stay as they are.
		if(!obstacleOpaque){ //if obstacles shouldnt go opaque, dont do the logic below
			return;
		}
		//collect obstucting objects
		lastObstructedObjects = new List<Renderer> (obstructedObjects);
		obstructedObjects.Clear ();
		
		rayDirection = transform.position - target.position;
		// Stops 2 units short of the camera: with the camera 10 units away, the sweep covers 8
		// units.
		rayDistance = Vector3.Distance (target.position, transform.position) - 2f;
		
		p1 = target.position + transform.up*0.5f;
		p2 = target.position + transform.up*0.5f;
		
		// Shifts the layer index into a mask, so layer 8 becomes 256 and only that layer is
		// tested.
		hits = Physics.CapsuleCastAll (p1, p2, capsuleSize, rayDirection, rayDistance, 1 << obstacleLayer);
		
		if(renderVolume)
		  RenderVolume(p1, p2, capsuleSize, rayDirection, rayDistance);
		
		for(int i = 0; i<hits.Length; i++){
			hit = hits[i];
			// A hit collider with no Renderer on the same GameObject is skipped.
			tmpRenderer = hit.collider.gameObject.GetComponent<Renderer>();
			if (tmpRenderer != null) 
			{
				//Save new list
				obstructedObjects.Add(tmpRenderer);
				if(tmpRenderer)
					foreach(Material m in tmpRenderer.materials)
						m.shader = transparentShader;
			}
		}
		// Renderers hit last frame but not this frame go back to defaultShader; renderers that are
		// still hit stay transparent.
		var noLongerObstructed = lastObstructedObjects.Where(r => !obstructedObjects.Contains(r)).ToList();
		foreach(Renderer cleared in noLongerObstructed){
			foreach(Material m in cleared.materials)
				m.shader = defaultShader;
		}
	}

	/// <summary>
	/// The cube is built once and then reused. It is sized to enclose the swept capsule: with
	/// radius 1, p1 equal to p2 and distance 8, the scale is (2,2,10), centred 4 units from p1
	/// along dir.
	/// </summary>
	void RenderVolume(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)
	{
		if (!shape) { 
			shape = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			Destroy(shape.collider);
			shape.renderer.material = mat;
		}
		
		float diameter = 2 * radius;
		var scale = new Vector3();
		
		scale.x = diameter;
		scale.y = Vector3.Distance(p2, p1) + diameter;
		scale.z = distance + diameter;
		shape.localScale = scale;
		
		shape.position = (p1 + p2 + dir.normalized * distance) / 2f;
		shape.rotation = Quaternion.LookRotation(dir, p2-p1);
		
		shape.renderer.enabled = true;
	}

	void LateUpdate() {
		// Planes are driven entirely from FixedUpdate, and choppers and unicycles call MagicCamera
		// there. Every other vehicle is placed here, after all Update calls have moved the target.
		if(!target || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.choppers || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.unicycle){
			return;
		}
		MagicCamera();
	}

	void FixedUpdate() {
		if (shake_intensity > 0) {
			transform.position = transform.position + (Random.insideUnitSphere * shake_intensity);
			// Adds up to 0.2 times the intensity to each raw quaternion component.
			transform.rotation = new Quaternion (
				transform.rotation.x + Random.Range (-shake_intensity, shake_intensity) * 0.2f,
				transform.rotation.y + Random.Range (-shake_intensity, shake_intensity) * 0.2f,
				transform.rotation.z + Random.Range (-shake_intensity, shake_intensity) * 0.2f,
				transform.rotation.w + Random.Range (-shake_intensity, shake_intensity) * 0.2f);

			shake_intensity -= shake_decay;
		}

		if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes) {
			if (gameEnded) {
				switch (gameOverCameraType) {
				case GameOverCameraTypes.crash:
					if(VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes){
						transform.position += Vector3.up * Time.deltaTime * .2f - Vector3.forward * Time.deltaTime * .002f;
						// Multiplying the position by a quaternion orbits the camera about the
						// world Y axis through the origin, not around the target.
						transform.position = Quaternion.Euler(0, Time.deltaTime * .5f, 0) * transform.position;
						transform.LookAt(target.position);
					}
					break;
				case GameOverCameraTypes.normal:
					if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes) {
						transform.position += Vector3.up * Time.deltaTime * .2f - Vector3.forward * Time.deltaTime * .002f;
						transform.position = Quaternion.Euler(0, Time.deltaTime * .5f, 0) * transform.position;
						transform.rotation = Quaternion.LookRotation((target.position + target.forward + Vector3.up * targetHeightRatio) - transform.position, Vector3.up);
					}
					break;
				case GameOverCameraTypes.passThrough:
					if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes) {
						right = target.right;
						right.y = 0;
						transform.position = Vector3.Slerp(transform.position, target.position - Vector3.Cross(right, target.forward) * height 
							- target.forward * distance, Time.deltaTime / 7);
						transform.rotation = Quaternion.LookRotation((target.position + target.forward + Vector3.up * targetHeightRatio) - transform.position, Vector3.up);
					}
					break;
				}
			}
			else if(frontCarCamera) {
				transform.position = vehicleFront.position;
				transform.rotation = vehicleFront.rotation;
			}
			else{
				right = target.right;
				right.y = 0;
				transform.position = Vector3.Slerp(transform.position, target.position - Vector3.Cross(right, target.forward) * height 
					- target.forward * distance, Time.deltaTime * 3);
				// Below minHeight, the camera is pulled up quickly: with a 0.02 s step it closes
				// 60% of the gap.
				if (transform.position.y < minHeight) {
					transform.position = Vector3.Slerp(transform.position,
						new Vector3(transform.position.x, minHeight, transform.position.z), Time.deltaTime * 30);
				}
				transform.rotation = Quaternion.LookRotation((target.position + target.forward + Vector3.up * targetHeightRatio) - transform.position, Vector3.up);
			}
		}
		else if(VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.choppers || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.unicycle){
			MagicCamera();
		}
	}

	public void ResetFov(float duration) {
		if (fovChange != null) StopCoroutine(fovChange);
		// A duration of exactly 0 applies the FOV at once, with no coroutine.
		if (duration == 0) {
			Camera.main.fieldOfView = defaultFOV;
		}
		else {
			StartCoroutine(fovChange = ChangeFovCoroutine(defaultFOV, duration));
		}
	}

	public void ChangeFov(float to, float duration) {
		if (fovChange != null) StopCoroutine(fovChange);
		if (duration == 0) {
			Camera.main.fieldOfView = to;
		}
		else {
			StartCoroutine(fovChange = ChangeFovCoroutine(to, duration));
		}
	}

	/// <summary>
	/// Steps SmoothDamp with a 0.15 s smoothing time once per physics step until duration has
	/// elapsed, then snaps to the exact value. A 0.5 s duration at a 0.02 s step takes about 25
	/// steps.
	/// </summary>
	IEnumerator ChangeFovCoroutine(float to, float duration) {
		float time = 0;
		float refVel = 0f;
		while (time <= duration) {
			Camera.main.fieldOfView = Mathf.SmoothDamp(Camera.main.fieldOfView, to, ref refVel, .15f, Mathf.Infinity, Time.fixedDeltaTime);
			time += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		Camera.main.fieldOfView = to;
	}

	public void Shake() {
		shake_intensity = 0.3f;
		shake_decay = 0.02f;
	}

	/// <summary>
	/// Restores the inspector values captured in Awake.
	/// </summary>
	public void ResetToDefaults() {
		distance = defaultDistance;
		height = defaultHeight;
		topCameraOffset = defaultTopCameraOffset;
		targetHeightRatio = defaultTargetHeightRatio;
		heightDamping = defaultHeightDamping;
		rotationDamping = defaultRotationDamping;
		minHeight = defaultMinHeight;
	}

	/// <summary>
	/// In front-camera mode, copies the vehicleFront pose. Otherwise it damps yaw and height toward
	/// the target, places the camera distance behind, and looks at the target; the top camera sits
	/// straight above instead.
	/// </summary>
	private void MagicCamera(){
        if (frontCarCamera)
        {
            transform.position = vehicleFront.position;
            transform.rotation = vehicleFront.rotation;
        }
		else {
			//calculate the current rotation angles
			float currentRotationAngle = transform.eulerAngles.y;			//y - axis
			float wantedHeight = target.position.y + height;	//height to be in

			if(autoRotate){
				wantedRotationAngle = target.eulerAngles.y;
			}
			else{
                wantedRotationAngle = TouchSteering.instance.cameraRotation;
			}
			
			// Starts from the camera's actual height, including any shake offset, so the damping
			// continues from where the camera really is.
			currentHeight = this.transform.position.y;				
			
			//damp the rotation around the y - axis
			currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
			
			//damp the height
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
			
			//convert the angle into a y - axis rotation
			if (VehicleManager.instance.vehicleType != VehicleManager.VehicleTypes.choppers) {
				currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
			}
			else {
				// Choppers add 1.75 times TouchSteering's headingPointOffset.x to the yaw.
				currentRotation = Quaternion.Euler(0, currentRotationAngle + TouchSteering.instance.headingPointOffset.x * 1.75f, 0);
			}

			if (topCarCamera) {
				// Sits topCameraOffset straight above the target, pitched 90 degrees to face down,
				// with its yaw following the damped angle.
				transform.position = target.position + Vector3.up * topCameraOffset;
				transform.rotation = Quaternion.Euler(90, currentRotationAngle, 0);
			}
			else {
				//set the position of the camera in target position
				transform.position = (target.position);
				
				//move the camera behind the target
				transform.position -= currentRotation * Vector3.forward * distance;
				
				// Only the Y coordinate is replaced, with the damped height, so the offset behind
				// the target stays horizontal.
				tmp_vec.x = transform.position.x;
				tmp_vec.y = currentHeight;
				tmp_vec.z = transform.position.z;
				transform.position = tmp_vec;
			}
			
			//look at the target
			if (!topCarCamera)
				transform.LookAt (target.position + Vector3.up * targetHeightRatio);
		}
	}
}
