using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves the car kinematically with MovePosition and MoveRotation in FixedUpdate, while Update
/// handles slowing behind other cars, wheel visuals and engine sound. RequireComponent guarantees
/// the Rigidbody that every GetComponent call here relies on.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CarAI : MonoBehaviour {
	public AudioSource engineSound;

	public float speed = 1;	//car's speed
	public MeshFilter body;	//the body mesh which is used to determine "width" of the car

	public float onHitSpeedDropRate = 0.75f;
	
	public float headingSmoothDamp = 0.33f;				//controls how fast the heading gets "smooth dampened". heading always points to the vehicle aka where the car begins.
	public float speedSmoothDamp = 0.05f;

	public Transform WheelFL, WheelFLPivot;
	public Transform WheelFR, WheelFRPivot;
	public Transform WheelRL;
	public Transform WheelRR;

	/*--------------------
		 Car Properties
	---------------------*/
	private float width;
	private float wheelRotationSpeed = 5f;

	/*--------------------
		 Proximity Sensor
	---------------------*/
	public float carProximitySensor = 3f;			//how close a car has to be for it to detect it.
	private float proximityAngle = 22f;			//angle towards the obstacle that this car has detected.

	private float decelerationSpeed = 10f;

	bool speedLockOn = false;				//if on, locks the cars movement speed to a single speed for a duration of time.

	/*--------------------
		 Pathfinding
	---------------------*/

	private float pathProximityDistance = 6f;			//distance between the current position of car to current waypoint, determines how close a car has to be to towards an current waypoint.
	Vector3 currentWaypoint = Vector3.zero;	//waypoint the car is currently on
	Vector3 heading = Vector3.zero;			//direction towards the chase car aka waypoint
	Vector3 startPosition;					//where car begins
	Quaternion startRotation;				//car begins rotation
	bool slowDown = false;	//determines whether to slow down the car or not
	public float pathRandomizationFrequency = 5f;		//how often to randomize cars path, a lot in this case to reduce the cars coming off of the splines path and crashing.
	public float randomizationRange = 3f;				//how far the randomized path will go
	Vector3 refVelocity = Vector3.zero;			//parameter passed by reference to smooth damp function

	bool haltOvertake = false;	//determines whether this car is currently performing an overtake or not.
	int pathIndex = 0;			//which waypoint along the splines path
	Vector3 lastHeading;		//last heading direction to the last waypoint
	
	[HideInInspector]
	public float offset = 0;						//actual current random offset for the cars path
	float targetOffset = 0;						//the randomized offset target towards which the path is lerped, used to create smooth transition.
	float refSpeed;

	private void Awake() {
		GameManager.OnGameStart += OnGameStart;
		GameManager.OnPause += OnPause;

		GameManager.OnResume += OnResume;
		GameManager.OnShowContinue += OnShowContinue;
		GameManager.OnResumeFromContinue += OnResumeFromContinue;

		width = body != null ? body.mesh.bounds.size.x : 4;		//if body is not set, set width to 4 units
		GetComponent<Rigidbody>().drag = 10;					//set the drag to 10 to hold on firmly
		// Captured once so that every OnGameStart can put the car back where the scene placed it.
		startPosition = transform.position;						//get the cars initial position
		startRotation = transform.rotation;						//get cars initial rotation
	}

	private void OnDestroy() {
		GameManager.OnGameStart -= OnGameStart;
		GameManager.OnPause -= OnPause;
		GameManager.OnResume -= OnResume;
		GameManager.OnShowContinue -= OnShowContinue;
		GameManager.OnResumeFromContinue -= OnResumeFromContinue;
	}

	void OnResumeFromContinue() {
		engineSound.Play();
	}

	private void OnPause() {
		engineSound.Stop();
	}

	private void OnResume() {
		engineSound.Play();
	}

	private void OnShowContinue() {
		engineSound.Stop();
	}

	/*---------------------
		 Game Events
	-----------------------*/

	void StartPathfinding(){									//these 4 lines set up the pathfinding for the car and allow it to follow a given path
		lastHeading = transform.forward;
		// The assignment inside the argument stores the nearest index and also passes it on, so
		// the later ++pathIndex advances from the nearest point.
		currentWaypoint = SplineManager.instance.GetNextPoint(pathIndex = SplineManager.instance.NearestPointIdx(transform.position));	//set the waypoint to the nearest point along the spline path
		// Clears any earlier RandomizePath, Overtake or Immobilize so repeated starts never stack
		// loops.
		StopAllCoroutines();
		StartCoroutine("RandomizePath");						//the path is randomised with a set of offsets.
	}

	void OnGameStart(){
		Reset();											//list of variables which are sets to default parameters
		Stop();												//this method sets the cars velocity and angular velocity to zero
		if (gameObject.activeInHierarchy){					//check if this car game object is in active state or not (this is to avoid mini car)
			this.GetComponent<Rigidbody>().MovePosition(startPosition);	//put car to its original position
			transform.position = startPosition;					//another way of putting car to its original position
			transform.rotation = startRotation;					//restore cars rotation
			// This must run before Immobilize starts, because its StopAllCoroutines would cancel
			// the immobilization.
			StartPathfinding();									//start car's pathfinding
			if (GameManager.instance.carAIStart == CarLevelSetup.CarAIStart.Immobilized){	//check if AI car is immobilized or not
				StartCoroutine(Immobilize(3.0f));				//immobilize the car for 3 seconds
			}
			// Starts silent; Update overwrites volume and pitch with clamped values on the next
			// frame.
			engineSound.volume = 0;
			engineSound.pitch = 0;
			engineSound.Play();
		}
		else {
			engineSound.Stop();
		}
	}

	void FixedUpdate(){
		// SmoothDamp blends two unit vectors component-wise, so during a turn heading can be
		// shorter than 1, which also shortens the step at the MovePosition below.
		heading = Vector3.SmoothDamp(heading, (currentWaypoint - GetComponent<Rigidbody>().position).normalized, ref refVelocity, headingSmoothDamp);	//heading is smoothly transitioned towards the direction of the current waypoint
		heading.y = 0;													//cars heading is strictly on the x - z plane
		if (!speedLockOn && !slowDown) {									//car isn't immobilized and if the car should slow down when behind another car
			// Target speed loses 2 per degree between heading and lastHeading. At 0° it is 30, at
			// 5° it is 20, and at 7.5° or more the clamp holds it at 15.
			speed = Mathf.Lerp(speed, 30 - 2 * Mathf.Abs(Vector3.Angle(heading, lastHeading)), Time.smoothDeltaTime * 2);	//additional control when the car is taking a sharp turn.
			// This clamp applies only here. While locked or slowing, speed can fall below 15: to 0
			// when immobilized, or down to 2 behind a car.
			speed = Mathf.Clamp(speed, 15, 30);							//key parameter: clamps speed between given parameters
		}
		GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + heading * speed * Time.deltaTime);	//keep moving to the current waypoint.
		// The turn rate scales with speed. At speed 30 and a 0.02 s frame, the slerp covers 0.6 of
		// the remaining angle.
		GetComponent<Rigidbody>().MoveRotation(Quaternion.Slerp(GetComponent<Rigidbody>().rotation, Quaternion.LookRotation(heading), Time.smoothDeltaTime * speed));	//smoothly rotate towards the current heading direction from initial heading.

		if(CheckDistance(currentWaypoint, transform.position, pathProximityDistance)){	//if the distance between the current position of the car and its current waypoint is less than "pathProximityDistance" then update
			lastHeading = heading;											//last heading now has the current value of heading, this is important for additional control when the car is taking a sharp turn.
			// The offset is taken along the car's current right when the waypoint switches, so a
			// new offset only shows at the next waypoint.
			currentWaypoint = SplineManager.instance.GetNextPoint(++pathIndex) + transform.right * offset;	//the car now moves towards the next waypoint in the spline path, this waypoint is randomised by inclusion of offset value.
		}
		// Closes the fraction fixedDeltaTime of the gap each physics step, which is 2% at 0.02 s.
		offset = Mathf.Lerp(offset, targetOffset, Time.fixedDeltaTime);			//offset is smoothly transitioned towards the new target offset value
	}

	/*----------------------
		 Update
	----------------------*/

	void Update () {
		// Recomputed every frame, so slowing lasts only while a car stays in the sensor cone.
		slowDown = false;									//if it was true previously, make it false now, this is the default
		Collider[] colliders = Physics.OverlapSphere(GetComponent<Rigidbody>().position, carProximitySensor, -1610612736);	//array of car game objects which are within car's sensors radius.
		
		for(int i = 0; i < colliders.Length; i++){			//iterate through these obstacle cars
			// The sphere is centred on this car, so its own collider can be returned.
			if (colliders[i].gameObject == this.gameObject){//check if one of the obstacle car is the car itself
				continue;									//skip if it is true, second thoughts maybe better to skip than break
			}

			// Only colliders within 22° of forward count; cars beside or behind are ignored.
			if (Vector3.Angle(transform.forward, colliders[i].transform.position - transform.position) < proximityAngle){		//check if the car in front is inside the car's given sensor angular range
				slowDown = true;															//this game object should be slowed down now
				// Each collider the mask returns must have a Rigidbody on the same GameObject for
				// this velocity read.
				if (!speedLockOn) {														//an immobilized car keeps its locked speed
					speed = Mathf.Lerp(speed, colliders[i].gameObject.GetComponent<Rigidbody>().velocity.magnitude, Time.smoothDeltaTime * decelerationSpeed);	//car is decelerated towards the speed of car in front of it
					speed = Mathf.Clamp(speed,2,float.PositiveInfinity);					//this part is equivalent to "SpeedUp() method of CarHitAI class"
				}
				if (!haltOvertake){														//if carAI is not busy overtaking another car
					// Started by name so StopCoroutine by name can reach it; haltOvertake blocks a
					// second overtake for its 2 seconds.
					StartCoroutine("Overtake");											//overtake the car in front and wait for lerping towards new offset
				}
			}
		}

		// Spins by speed degrees per frame, so the spin rate follows the frame rate.
		WheelFL.transform.localRotation *= Quaternion.Euler(speed, 0, 0);					//cars qheels turning as car moves forward
		WheelFR.transform.localRotation *= Quaternion.Euler(speed, 0, 0);					//cars qheels turning as car moves forward
		WheelRL.transform.localRotation *= Quaternion.Euler(speed, 0, 0);					//cars qheels turning as car moves forward
		WheelRR.transform.localRotation *= Quaternion.Euler(speed, 0, 0);					//cars qheels turning as car moves forward

		// Steer angle is 10 times the heading error, with the sign from AngleDir, clamped to ±30°.
		// An error of 2° gives 20°, and 3° or more hits the limit.
		WheelFLPivot.transform.localRotation = Quaternion.Euler(0, Mathf.Clamp(Vector3.Angle(heading, transform.forward) * -10 * GnatMisc.AngleDir(heading, transform.forward, Vector3.up), -30, 30), 0);	//front left wheels rotating to where the car is heading towards
		WheelFRPivot.transform.localRotation = Quaternion.Euler(0, Mathf.Clamp(Vector3.Angle(heading, transform.forward) * -10 * GnatMisc.AngleDir(heading, transform.forward, Vector3.up), -30, 30), 0);	//front right wheels rotating to where the car is heading towards

		if (GameManager.instance.settings.muteFX) {
			engineSound.mute = true;
		}
		else {
			engineSound.mute = false;
		}
		// Volume stays at 0.5 up to speed 22.5 and reaches 1 at speed 30.
		engineSound.volume = Mathf.Clamp((speed - 15) / 15, 0.5f, 1);
		// Pitch stays at 1.5 up to speed 26.25 and is 2 at speed 30.
		engineSound.pitch = Mathf.Clamp((speed - 15) / 7.5f, 1.5f, 2.5f);
	}

	IEnumerator Overtake(){
		StopCoroutine("RandomizePath");								//stop the coroutine temporarily to "randomise path" method
		// Flips to the opposite side. With range 3, an offset of 0 becomes 3, 1.2 becomes -3 and
		// -0.5 becomes 3. Setting both offset and targetOffset makes the shift immediate and held.
		offset = offset == 0 ? randomizationRange : -1 * Mathf.Sign(offset) * randomizationRange; //if offset is 0 then make it randomizationRange meaning overtake to the right if offset is not zero then make the offset -randomizationRange so car overtakes to the left.
		targetOffset = offset;										//spline path is adjusted towards the new offset which creates the driving illusion of over take.
		haltOvertake = true;

		// RandomizePath is stopped during this wait so it cannot overwrite targetOffset
		// mid-overtake.
		yield return new WaitForSeconds(2);							//wait for 2 seconds
		haltOvertake = false;
		StartCoroutine("RandomizePath");							//carry on with normal path
	}

	float CheckAngleTo(Transform toObject){							//forward direction, direction towards obstacle object
		return Vector3.Angle(transform.forward, toObject.position - transform.position);
	}

	bool CheckDistance(Vector3 target, Vector3 position, float distance){//target position, current position and distance between the two, "distance" is a parameter given in the main function
		if(Vector3.Distance(target, position) < distance){			//distance checking action.
			return true;											//returning true
		}
		return false;
	}

	IEnumerator RandomizePath(){								//pathfinding function, it is routinely called
		// Each run restarts itself by name, so exactly one chain exists only while every stop goes
		// through StopCoroutine("RandomizePath") or StopAllCoroutines.
		yield return new WaitForSeconds(pathRandomizationFrequency);	//path will be randomised after this time if not modified by something else
		targetOffset = Random.Range(-randomizationRange, randomizationRange);	//new randomised the cars path offset towards which the car's path will be lerped
		StartCoroutine("RandomizePath");							//route this function again towards the infinity making it repetitive
	}

	/// <summary>
	/// While speedLockOn is set, FixedUpdate skips its acceleration toward 15–30.
	/// </summary>
	IEnumerator Immobilize(float time){								//car's velocity is controlled
		speedLockOn = true;											//speed is locked
		speed = 0;													//speed is zero indeed because the car is immobilized.
		yield return new WaitForSeconds(time);						//wait for the given time
		speedLockOn = false;										//speed is unlocked
	}

	void Stop(){													//velocity and angular velocity set to zero, this is equivalent to stopping
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
	}

	void Reset(){													//car is reset to default speed, speed locks, offset and target offset
		haltOvertake = false;
		speedLockOn = false;										
		offset = 0;
		targetOffset = 0;
	}

	void OnDrawGizmos(){											//debugging function which is not active in the play mode
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, transform.position + heading);							//green line representing the cars smoothed damping current heading
		Gizmos.DrawLine(transform.position, transform.position + lastHeading);						//green line representing the previous direction in which the car was heading
		Gizmos.color = Color.red;
		// The modulo keeps the index inside the point list and marks the point after pathIndex.
		Gizmos.DrawSphere(SplineManager.instance.splinePoints[(pathIndex + 1) % SplineManager.instance.splinePoints.Count]
			+ transform.right * offset, 0.5f);														//red line representing next waypoint with offset
	}
}
