using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one scene of the test run, built by play/'s own scene code (GUIController and GameManager's
/// events allow one scene per process), and what a person does to it.
/// </summary>
static class World
{
	public static readonly Scene scene = Build();
	public static GUIController gui { get { return scene.gui; } }
	public static GameManager game { get { return scene.game; } }

	static Scene Build()
	{
		Scene built = new Scene();
		PlayerLoop.Frame(0.02f);
		return built;
	}

	public static void Frame() { PlayerLoop.Frame(0.02f); }
	public static void Wait(float seconds) { PlayerLoop.Run(seconds); }

	public static void Escape()
	{
		Input.PressKey(KeyCode.Escape);
		Frame();
	}

	public static void Press(string button, bool pressed) { scene.buttons[button].SendMessage("OnPress", pressed); }

	public static void Answer(MNDialogResult result) { MobileNativeDialog.open.Answer(result); }

	/// <summary>
	/// Back to the main menu with fresh progress, default settings, the store unpaid and the
	/// vehicle at rest where the scene put it.
	/// </summary>
	public static void MainMenu()
	{
		IAP.answerPaid = false;
		PlayerLoop.Call(game, "Awake");
		game.selectedCar = 0;
		game.selectedMode = GameManager.GameModes.normal;
		game.crashProtectionsFromMode = 0;
		game.crashProtectionBought = false;
		game.carAIStart = CarLevelSetup.CarAIStart.Moving;
		game.settings = new GameManager.Settings();
		TouchSteering.instance.turnLeft = TouchSteering.instance.turnRight = false;
		foreach (CarAI car in scene.cars)
			car.enabled = true;
		VehicleManager.instance.vehicleType = VehicleManager.VehicleTypes.cars;
		scene.vehicle.transform.position = Vector3.zero;
		scene.vehicle.transform.rotation = Quaternion.identity;
		gui.LoadMainMenu();
		Time.timeScale = 1;
		Frame();
	}

	public static void SelectLevel(int level)
	{
		UICamera.selectedObject = scene.levelButtons[level];
		gui.SelectLevel();
		Frame();
	}

	/// <summary>
	/// Starts the level from fresh progress with that level unlocked.
	/// </summary>
	public static void Play(int level)
	{
		MainMenu();
		game.levelsUnlocked[0][level] = 1;
		SelectLevel(level);
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
	}

	public static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}
}
