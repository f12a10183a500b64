using UnityEngine;

/// <summary>
/// Holds the player's vehicle and hands it, with its CarCameras values, to the main camera's
/// CamSmoothFollow before the first round starts.
/// </summary>
public class VehicleManager : SingletonBehaviour<VehicleManager>
{
	public enum VehicleTypes
	{
		cars,
		planes,
		choppers,
		unicycle
	}

	public VehicleTypes vehicleType;
	public Vehicle currentVehicle;

	void Start()
	{
		CamSmoothFollow camera = Camera.main.GetComponent<CamSmoothFollow>();
		CarCameras carCameras = currentVehicle.GetComponent<CarCameras>();
		camera.target = currentVehicle.transform;
		camera.distance = carCameras.viewDistance;
		camera.height = carCameras.viewHeight;
		camera.topCameraOffset = carCameras.topCameraOffset;
		camera.targetHeightRatio = carCameras.targetHeightRatio;
	}
}
