using UnityEngine;

/// <summary>
/// Steering from the held turn buttons. Input is taken only once Enable is called, after the level
/// banner hides; the heading offset moves at a rate set by the sensitivity setting.
/// </summary>
public class TouchSteering : SingletonBehaviour<TouchSteering>
{
	[HideInInspector]
	public bool turnLeft;
	[HideInInspector]
	public bool turnRight;
	[HideInInspector]
	public Vector3 headingPointOffset;
	[HideInInspector]
	public float cameraRotation;

	// Degrees per second of heading offset for each step of sensitivity, 0 included.
	public float turnRatePerSensitivity = 10;

	bool steeringEnabled;

	void Awake()
	{
		GameManager.OnGameStart += OnGameStart;
	}

	void OnDestroy()
	{
		GameManager.OnGameStart -= OnGameStart;
	}

	void OnGameStart()
	{
		steeringEnabled = false;
		headingPointOffset = Vector3.zero;
	}

	public void Enable()
	{
		steeringEnabled = true;
	}

	void Update()
	{
		if (!steeringEnabled)
			return;
		float turn = (turnRight ? 1 : 0) - (turnLeft ? 1 : 0);
		headingPointOffset.x += turn * (GameManager.instance.settings.sensitivity + 1) * turnRatePerSensitivity * Time.deltaTime;
		cameraRotation = VehicleManager.instance.currentVehicle.transform.eulerAngles.y + headingPointOffset.x;
	}
}
