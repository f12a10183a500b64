/*
 * Tests that drive the single shared scene through World's helpers: Play resets progress and
 * settings and starts a level, Wait and Frame advance time, and the asserts then read the camera,
 * traffic, HUD and steering state. Since World turns off test parallelization, the tests run one
 * at a time on the same objects. State that MainMenu does not reset, such as the chase distance or
 * the GUI camera position, is put back by the test that changed it.
 */
using System;
using UnityEngine;
using Xunit;
using static World;

/// <summary>
/// The chase camera, the traffic, the HUD and the turn buttons.
/// </summary>
public class WorldTests
{
	static Transform Camera { get { return scene.mainCamera.transform; } }

	/// <summary>
	/// Maps eulerAngles.y from 0..360 to -180..180, so a slight left turn reads negative: 350
	/// becomes Repeat(530, 360) = 170, minus 180 = -10.
	/// </summary>
	static float Yaw(Transform t)
	{
		return Mathf.Repeat(t.eulerAngles.y + 180, 360) - 180;
	}

	[Fact]
	public void TheCarCameraChasesFromBehindAndHasTopAndFrontViews()
	{
		Play(1);
		Wait(3);
		Assert.Equal(17, scene.cameraFollow.distance);
		// With the vehicle at the origin facing +z, the camera sits 17 behind and 8 up.
		Near(new Vector3(0, 8, -17), Camera.position, 0.1f);
		Assert.True(Vector3.Angle(Camera.forward, Vector3.up * 0.5f - Camera.position) < 0.5f);
		// Turning the vehicle to face +x moves "behind" to -x, so the camera should settle at
		// (-17, 8, 0).
		scene.vehicle.transform.rotation = Quaternion.Euler(0, 90, 0);
		Wait(3);
		Near(new Vector3(-17, 8, 0), Camera.position, 0.1f);
		scene.cameraFollow.topCarCamera = true;
		Frame();
		Near(new Vector3(0, 30, 0), Camera.position);
		Assert.Equal(90, Camera.eulerAngles.x, 1);
		scene.cameraFollow.topCarCamera = false;
		scene.cameraFollow.ToggleCameraMode();
		Frame();
		Near(scene.cameraFollow.vehicleFront.position, Camera.position);
		scene.cameraFollow.ToggleCameraMode();
		// ResetToDefaults changes distance to 10, and ResetCameraPosition snaps the camera behind
		// the still-turned vehicle on -x.
		scene.cameraFollow.ResetToDefaults();
		scene.cameraFollow.ResetCameraPosition();
		Assert.Equal(10, scene.cameraFollow.distance);
		Near(new Vector3(-10, Camera.position.y, 0), Camera.position);
		// Restores the 17 that the other tests expect of the chase camera.
		scene.cameraFollow.distance = 17;
	}

	[Fact]
	public void PlaneChopperAndUnicycleCamerasFollowTheirRules()
	{
		Play(1);
		VehicleManager.instance.vehicleType = VehicleManager.VehicleTypes.planes;
		Wait(3);
		Near(new Vector3(0, 8, -17), Camera.position, 0.1f);
		// With the plane moved 20 below ground, the camera must still stay above y = 1.
		scene.vehicle.transform.position = new Vector3(0, -20, 0);
		Wait(2);
		Assert.True(Camera.position.y > 1);
		float height = Camera.position.y;
		// For a crash, the game-over camera rises 0.2 over the second and does not keep following.
		scene.cameraFollow.SwitchToGameOverCamera(CamSmoothFollow.GameOverCameraTypes.crash);
		Wait(1);
		Assert.Equal(height + 0.2f, Camera.position.y, 2);
		scene.vehicle.transform.position = Vector3.zero;
		VehicleManager.instance.vehicleType = VehicleManager.VehicleTypes.choppers;
		Wait(3);
		Assert.Equal(0, Yaw(Camera), 1);
		// For choppers, a heading offset of 20 turns the camera to a yaw of 35.
		TouchSteering.instance.headingPointOffset.x = 20;
		Frame();
		Assert.Equal(35, Yaw(Camera), 1);
		VehicleManager.instance.vehicleType = VehicleManager.VehicleTypes.unicycle;
		Frame();
		Assert.True(Yaw(Camera) < 35);
	}

	[Fact]
	public void ObstaclesBetweenCameraAndVehicleFadeUntilClear()
	{
		Play(1);
		// Puts every obstacle material on the default shader, so the later switch to transparent
		// can only come from the fade while the obstacle blocks the view.
		foreach (Material m in scene.obstacle.materials)
			m.shader = scene.defaultShader;
		Wait(1);
		Assert.All(scene.obstacle.materials, m => Assert.Same(scene.transparentShader, m.shader));
		// The top view clears the line of sight, and the default shader is expected back after two
		// frames.
		scene.cameraFollow.topCarCamera = true;
		Frame();
		Frame();
		Assert.All(scene.obstacle.materials, m => Assert.Same(scene.defaultShader, m.shader));
	}

	[Fact]
	public void TheCameraIsOffBrieflyAtStartAndShakesAndChangesFieldOfView()
	{
		Play(1);
		Assert.False(scene.mainCamera.enabled);
		Wait(0.1f);
		Assert.True(scene.mainCamera.enabled);
		scene.cameraFollow.ChangeFov(80, 0.5f);
		Wait(0.6f);
		Assert.Equal(80, scene.mainCamera.fieldOfView);
		// A duration of 0 applies the reset at once, without a frame.
		scene.cameraFollow.ResetFov(0);
		Assert.Equal(60, scene.mainCamera.fieldOfView);
		Wait(6);
		scene.cameraFollow.Shake();
		// Tracks the largest departure from the resting height of 8 and yaw of 0 over 15 frames
		// after the shake starts.
		float moved = 0;
		for (int i = 0; i < 15; i++)
		{
			Frame();
			moved = Math.Max(moved, Math.Abs(Camera.position.y - 8) + Math.Abs(Yaw(Camera)));
		}
		Assert.True(moved > 0.01f);
	}

	[Fact]
	public void TrafficDrivesThePathFasterOnStraightsAndCanStartImmobilized()
	{
		// Makes a disabled CarAI with its own engine source and destroys it after a frame, so the
		// level loads after that car is gone.
		GameObject removed = new GameObject("Removed Car");
		removed.AddComponent<Rigidbody>();
		CarAI removedCar = removed.AddComponent<CarAI>();
		removedCar.enabled = false;
		removedCar.engineSound = removed.AddComponent<AudioSource>();
		Frame();
		UnityEngine.Object.Destroy(removed);
		Play(1);
		CarAI car = scene.cars[0];
		// The first car starts at path point 0, near (60, 0, 100).
		Near(new Vector3(60, 0, 100), car.transform.position, 1);
		Wait(3);
		Assert.InRange(car.speed, 28, 30);
		Assert.True(car.transform.position.z > 150);
		Wait(5);
		Assert.True(car.transform.position.z > 300);
		// Farther along the path the car is slower than the 28 to 30 it held earlier and has a
		// nonzero lateral offset.
		Assert.InRange(car.speed, 15, 20);
		Assert.NotEqual(0, car.offset);
		MainMenu();
		// With an immobilized start and a parked car 3 ahead, the car must not move at all until
		// the blocker is taken away.
		game.carAIStart = CarLevelSetup.CarAIStart.Immobilized;
		SelectLevel(0);
		CarAI ahead = scene.cars[1];
		ahead.enabled = false;
		ahead.transform.position = car.transform.position + car.transform.forward * 3;
		Wait(2.5f);
		Assert.Equal(new Vector3(60, 0, 100), car.transform.position);
		ahead.transform.position = new Vector3(60, 0, 200);
		Wait(1);
		Assert.True(car.transform.position.z > 101);
	}

	[Fact]
	public void TrafficSlowsBehindACarAheadAndOvertakesButNotForOneBeside()
	{
		Play(1);
		Wait(1);
		CarAI car = scene.cars[0];
		CarAI other = scene.cars[1];
		other.enabled = false;
		other.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// A car 3 to the side must neither slow this car nor make it change lane.
		other.transform.position = car.transform.position + car.transform.right * 3;
		float speed = car.speed;
		Frame();
		Assert.Equal(0, car.offset);
		Assert.True(car.speed >= speed);
		other.transform.position = car.transform.position + car.transform.forward * 3;
		Frame();
		Assert.True(car.speed < speed);
		// A car 3 ahead slows it and moves it one lane of 3 to either side.
		Assert.Equal(3, Math.Abs(car.offset));
	}

	[Fact]
	public void WheelsSpinAndSteerAndTheEngineFollowsSpeedAndSettings()
	{
		Play(1);
		Wait(1);
		CarAI car = scene.cars[0];
		float spin = car.WheelRL.localRotation.eulerAngles.x;
		car.transform.rotation = Quaternion.Euler(0, 20, 0);
		Frame();
		Assert.NotEqual(spin, car.WheelRL.localRotation.eulerAngles.x);
		Assert.Equal(-30, Mathf.Repeat(car.WheelFLPivot.localRotation.eulerAngles.y + 180, 360) - 180, 1);
		// Example: at speed 25, volume is (25-15)/15 = 0.67, while pitch (25-15)/7.5 = 1.33 is
		// clamped up to 1.5.
		Assert.Equal(Mathf.Clamp((car.speed - 15) / 15, 0.5f, 1), car.engineSound.volume);
		Assert.Equal(Mathf.Clamp((car.speed - 15) / 7.5f, 1.5f, 2.5f), car.engineSound.pitch);
		Assert.False(car.engineSound.mute);
		game.settings.muteFX = true;
		Frame();
		Assert.True(car.engineSound.mute);
	}

	[Fact]
	public void ThePathFindsTheNearestPointAndWraps()
	{
		SplineManager path = scene.path;
		Assert.Equal(0, path.NearestPointIdx(new Vector3(61, 0, 99)));
		Assert.Equal(5, path.NearestPointIdx(new Vector3(58, 5, 203)));
		Assert.Equal(path.splinePoints[1], path.GetNextPoint(0));
		// Stepping past the last point wraps back to the first.
		Assert.Equal(path.splinePoints[0], path.GetNextPoint(path.splinePoints.Count - 1));
	}

	[Fact]
	public void AngleDirTellsTheSideOfTheTarget()
	{
		Assert.Equal(1, GnatMisc.AngleDir(Vector3.forward, Vector3.right, Vector3.up));
		Assert.Equal(-1, GnatMisc.AngleDir(Vector3.forward, -Vector3.right, Vector3.up));
		// A target straight ahead lies on neither side and gives 0.
		Assert.Equal(0, GnatMisc.AngleDir(Vector3.forward, Vector3.forward * 2, Vector3.up));
	}

	[Fact]
	public void TheHudSitsAheadOfTheGuiCameraAndFollowsIt()
	{
		Transform hud = scene.hud.transform;
		Transform guiCamera = scene.hud.guiCamera.transform;
		Assert.Same(guiCamera, hud.parent);
		// The HUD sits 1 ahead of the GUI camera, 0.2 to its right and 0.1 below, facing back at
		// it.
		Vector3 expected = guiCamera.position + guiCamera.forward + 0.2f * guiCamera.right - 0.1f * guiCamera.up;
		Near(expected, hud.position, 0.001f);
		Assert.True(Vector3.Angle(-guiCamera.forward, hud.forward) < 0.1f);
		Near(hud.position + hud.rotation * new Vector3(0.3f, 0.2f, 0), hud.GetChild(0).position, 0.001f);
		// The HUD is parented to the GUI camera, so it moves along with it; the camera is put back
		// afterward.
		guiCamera.position += Vector3.right * 5;
		Near(expected + Vector3.right * 5, hud.position, 0.001f);
		guiCamera.position -= Vector3.right * 5;
	}

	[Fact]
	public void HeldTurnButtonsMoveTheSteeringAtTheSensitivitysRate()
	{
		Play(1);
		Wait(2.6f);
		game.settings.sensitivity = 0;
		Press("left", true);
		Assert.True(TouchSteering.instance.turnLeft);
		Wait(1);
		// At sensitivity 0, holding left for a second moves the offset by -10.
		Assert.Equal(-10, TouchSteering.instance.headingPointOffset.x, 1);
		Press("left", false);
		Assert.False(TouchSteering.instance.turnLeft);
		game.settings.sensitivity = 4;
		Press("right", true);
		Wait(0.2f);
		Press("right", false);
		Wait(0.2f);
		// From -10, holding right for 0.2 s at sensitivity 4 and then releasing for 0.2 s brings
		// the offset back to 0.
		Assert.Equal(0, TouchSteering.instance.headingPointOffset.x, 1);
	}
}
