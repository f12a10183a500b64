/*
 * Builds the game's objects in one constructor: a GameManager object carrying several singletons,
 * a closed path, the player vehicle and its follow camera, an obstacle, two traffic cars, a HUD,
 * and a UI root whose GUIController receives each panel and widget. Panel puts a panel under the
 * UI root with a Content child, and Label, Button and Stars hang widgets under that child. The
 * public readonly fields give Program the objects it drives and inspects, and buttons maps the
 * short names used by press and release to their objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part of a scene load: builds the game's objects and components in code and sets
/// their inspector values; the player loop wakes them on the first frame.
/// </summary>
public class Scene
{
	/// <summary>
	/// These shader objects go both to CamSmoothFollow and to the obstacle's two materials, whose
	/// shader names Program.Look prints.
	/// </summary>
	public readonly Shader defaultShader = Shader.Find("Diffuse");
	public readonly Shader transparentShader = Shader.Find("Transparent/Diffuse");
	public readonly GameObject guiRoot;
	public readonly GUIController gui;
	public readonly GameManager game;
	public readonly Camera mainCamera;
	public readonly CamSmoothFollow cameraFollow;
	public readonly Vehicle vehicle;
	public readonly SplineManager path;
	public readonly List<CarAI> cars = new List<CarAI>();
	public readonly Renderer obstacle;
	public readonly List<GameObject> levelButtons = new List<GameObject>();
	public readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
	public readonly GUIPositionController hud;

	/// <summary>
	/// Position is local to the parent. With a null parent it is a world position, and it defaults
	/// to zero.
	/// </summary>
	static GameObject Node(string name, Transform parent, Vector3 position = default(Vector3))
	{
		GameObject node = new GameObject(name);
		node.transform.parent = parent;
		node.transform.localPosition = position;
		return node;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	GameObject Panel(string name, PanelAnimation.AnimationDirections direction = PanelAnimation.AnimationDirections.right)
	{
		// Panel parents under guiRoot, so guiRoot must be assigned before the first call, as the
		// constructor does.
		GameObject panel = Node("Panel - " + name, guiRoot.transform);
		panel.AddComponent<PanelAnimation>().animationDirection = direction;
		Node("Content", panel.transform);
		return panel;
	}

	static Transform Content(GameObject panel)
	{
		// This is the direct child that Panel created, found by its name.
		return panel.transform.FindChild("Content");
	}

	static UILabel Label(string name, GameObject panel)
	{
		return Add<UILabel>("Label - " + name, Content(panel));
	}

	static UISprite[] Stars(Transform parent)
	{
		return Enumerable.Range(1, 3).Select(i => Add<UISprite>("Star " + i, parent)).ToArray();
	}

	T Button<T>(string key, string name, GameObject panel) where T : Component
	{
		T button = Add<T>("Button - " + name, Content(panel));
		// The key is how Program's press and release reach the button. A repeated key replaces the
		// earlier entry.
		buttons[key] = button.gameObject;
		return button;
	}

	public Scene()
	{
		GameObject manager = new GameObject("GameManager");
		game = manager.AddComponent<GameManager>();
		// Timer indexes targetTimes by current level, so it needs one entry per level.
		// GameManager.Awake sizes its progress arrays from levels and cars.
		game.levels = 4;
		game.cars = 2;
		game.targetTimes = new float[] { 60, 45, 50, 55 };
		manager.AddComponent<Timer>();
		manager.AddComponent<ShopController>();
		manager.AddComponent<AdsManager>();
		// These singletons share one object, and each instance lookup finds its component by type
		// in the scene.
		manager.AddComponent<TouchSteering>();

		path = new GameObject("Path").AddComponent<SplineManager>();
		// A closed stadium: two straights 200 long joined by half circles of radius 60.
		for (int side = 0; side < 2; side++)
		{
			// Side 0 runs along x=60 from z=100 to z=280, and side 1 runs along x=-60 from z=300
			// down to z=120. With 6 arc points per side, the path has 32 points.
			for (int i = 0; i < 10; i++)
				path.splinePoints.Add(new Vector3(side == 0 ? 60 : -60, 0, side == 0 ? 100 + 20 * i : 300 - 20 * i));
			for (int i = 0; i < 6; i++)
			{
				// For side 1 with i=3 the angle is 270°, giving (0, 0, 40), the low end of the
				// lower bend. The steps stop at 330°, and GetNextPoint wraps back to (60, 0, 100).
				float angle = (side * 6 + i) * 30 * Mathf.Deg2Rad;
				path.splinePoints.Add(new Vector3(60 * (float)System.Math.Cos(angle), 0, (side == 0 ? 300 : 100) + 60 * (float)System.Math.Sin(angle)));
			}
		}

		GameObject player = new GameObject("Player");
		player.AddComponent<Rigidbody>();
		player.AddComponent<CarCameras>();
		vehicle = player.AddComponent<Vehicle>();
		vehicle.engineSound = player.AddComponent<AudioSource>();
		// Front sits 1 above and 2 ahead of the player's origin and becomes the camera follow's
		// vehicleFront.
		Transform front = Node("Front", player.transform, new Vector3(0, 1, 2)).transform;
		VehicleManager vehicles = new GameObject("VehicleManager").AddComponent<VehicleManager>();
		// This must be set before the first frame, because VehicleManager.Start reads CarCameras
		// from this vehicle to configure the main camera.
		vehicles.currentVehicle = vehicle;

		GameObject cameraObject = Node("Main Camera", null, new Vector3(0, 8, -17));
		// Camera.main, which VehicleManager.Start uses, finds this camera by this tag.
		cameraObject.tag = "MainCamera";
		mainCamera = cameraObject.AddComponent<Camera>();
		cameraFollow = cameraObject.AddComponent<CamSmoothFollow>();
		cameraFollow.defaultShader = defaultShader;
		cameraFollow.transparentShader = transparentShader;
		cameraFollow.vehicleFront = front;

		// The obstacle sits between the camera at z=-17 and the player at the origin.
		GameObject wall = Node("Obstacle", null, new Vector3(0, 2, -8));
		wall.layer = TagManager.obstacleLayer;
		wall.AddComponent<Collider>().radius = 1.5f;
		obstacle = wall.AddComponent<Renderer>();
		obstacle.materials = new[] { new Material(defaultShader), new Material(defaultShader) };

		// Car 1 starts at point 0, (60, 0, 100), and Car 2 at point 5, (60, 0, 200).
		AddCar("Car 1", 0, 29);
		AddCar("Car 2", 5, 31);

		GameObject guiCamera = Node("GUI Camera", null, new Vector3(0, 50, 0));
		hud = Add<GUIPositionController>("HUD", null);
		hud.guiCamera = guiCamera.AddComponent<Camera>();
		hud.PositionOffset = new Vector3(0.2f, -0.1f, 0);
		// UpdateElement climbs the speedometer's parents to the HUD and places it at the HUD's
		// position plus the HUD's rotation applied to (0.3, 0.2, 0).
		Add<HudElementController>("Speedometer", hud.transform).offset = new Vector3(0.3f, 0.2f, 0);

		guiRoot = new GameObject("UI Root");
		guiRoot.AddComponent<UIRoot>();
		gui = guiRoot.AddComponent<GUIController>();
		gui.panelChooseRide = Panel("Choose Ride");
		gui.panelChooseMode = Panel("Choose Mode", PanelAnimation.AnimationDirections.left);
		gui.panelLevels = Panel("Levels", PanelAnimation.AnimationDirections.top);
		gui.panelSettings = Panel("Settings", PanelAnimation.AnimationDirections.down);
		gui.panelPause = Panel("Pause");
		gui.panelSummary = Panel("Summary");
		gui.panelSummaryFailed = Panel("Summary Failed");
		gui.panelGame = Panel("Game");
		gui.panelShop = Panel("Shop");
		gui.panelUnlockLevel = Panel("Unlock Level");
		gui.panelAdNotAvailable = Panel("Ad Not Available");
		gui.panelContinue = Panel("Continue");
		gui.panelBuyContinue = Panel("Buy Continue");
		gui.panelsHelp = Enumerable.Range(1, 3).Select(i => Panel("Help " + i)).ToArray();
		gui.panelMoreGames = Panel("More Games");
		gui.panelTutorial = Panel("Tutorial");
		gui.panelFirstSteering = Panel("First Steering");
		// The help and More Games panels start inactive, so Program.Panels leaves them out until
		// something activates them.
		foreach (GameObject help in gui.panelsHelp)
			help.SetActive(false);
		gui.panelMoreGames.SetActive(false);

		gui.levelGrid = Node("Grid", Content(gui.panelLevels).transform).transform;
		for (int i = 0; i < game.levels; i++)
		{
			// The buttons are named 'Level Select 00' to '03'. Button 0 gets only its number
			// label, and levels 1 and up also get an Info node with score, lock and three stars.
			GameObject button = Node("Button - Level Select " + i.ToString("00"), gui.levelGrid);
			Add<UILabel>("Label - level", button.transform).text = i.ToString();
			if (i > 0)
			{
				Transform info = Node("Info", button.transform).transform;
				Add<UILabel>("Label - score", info);
				Add<UISprite>("Lock", info);
				Stars(Node("Stars", info).transform);
			}
			// A button's list index equals its level number, which 'tap SelectLevel n' relies on.
			levelButtons.Add(button);
		}

		gui.smallLevel = Label("Level", gui.panelGame);
		gui.bigLevel = Add<UILabel>("Label - Big Level", Node("Banner", Content(gui.panelGame)).transform);
		gui.progressBar = Node("Progress Bar", Content(gui.panelGame));
		gui.progressBarValue = Add<UISprite>("Fill", gui.progressBar.transform);
		gui.parkingSpeedLabel = Add<UILabel>("Label - Speed", gui.progressBar.transform);
		gui.parkingEngineWarning = Add<UILabel>("Label - Engine Warning", gui.progressBar.transform);
		gui.parkingEngineWarning.text = "ENGINE ON";
		gui.parkingAcc = Add<UILabel>("Label - Accuracy", gui.progressBar.transform);
		// These keys are what 'press left' and 'press right' name.
		Button<TurnButtons>("left", "Left", gui.panelGame).turnDirection = TurnButtons.TurnDirections.left;
		Button<TurnButtons>("right", "Right", gui.panelGame).turnDirection = TurnButtons.TurnDirections.right;

		gui.summaryBestTime = Label("Best Time", gui.panelSummary);
		gui.summaryTime = Label("Time", gui.panelSummary);
		gui.summaryTargetTime = Label("Target Time", gui.panelSummary);
		gui.summaryScore = Label("Score", gui.panelSummary);
		gui.summaryLevel = Label("Mission", gui.panelSummary);
		gui.summaryStars = Stars(Content(gui.panelSummary));
		gui.summaryFailedBestTime = Label("Best Time", gui.panelSummaryFailed);
		gui.summaryFailedTargetTime = Label("Target Time", gui.panelSummaryFailed);
		gui.summaryFailedLevel = Label("Mission", gui.panelSummaryFailed);
		gui.protectionsFromGameModeLabel = Label("Protections", gui.panelContinue);
		// Both labels are named 'Label - Rank' but sit on different panels.
		gui.worldRanks = new[] { Label("Rank", gui.panelChooseRide), Label("Rank", gui.panelSummary) };

		// The 'unlock' and 'protection' keys reach these shop buttons, each tied to its ShopItems
		// product.
		Button<ShopButtons>("unlock", "Unlock Levels", gui.panelShop).product = PluginsConfiguration.ShopItems.unlockLevel;
		Button<ShopButtons>("protection", "Protection", gui.panelShop).product = PluginsConfiguration.ShopItems.protection;
		Button<WatchVideo>("video", "Watch Video", gui.panelUnlockLevel);
	}

	/// <summary>
	/// A traffic car on the path at the given point, facing the next one.
	/// </summary>
	void AddCar(string name, int point, int layer)
	{
		// With no parent the point is a world position. Car 1 at (60, 0, 100) faces (60, 0, 120),
		// along +z.
		GameObject car = Node(name, null, path.splinePoints[point]);
		car.transform.LookAt(path.GetNextPoint(point));
		car.layer = layer;
		car.AddComponent<Rigidbody>();
		car.AddComponent<Collider>().radius = 1.5f;
		CarAI ai = car.AddComponent<CarAI>();
		ai.engineSound = car.AddComponent<AudioSource>();
		ai.body = Add<MeshFilter>("Body", car.transform);
		ai.body.mesh.bounds.size = new Vector3(2, 1.5f, 4.5f);
		// The front wheels hang under their own pivot nodes, and the rear wheels hang directly
		// under the car, each 1 to the side and 1.5 fore or aft.
		ai.WheelFLPivot = Node("Wheel FL Pivot", car.transform, new Vector3(-1, 0, 1.5f)).transform;
		ai.WheelFL = Node("Wheel FL", ai.WheelFLPivot).transform;
		ai.WheelFRPivot = Node("Wheel FR Pivot", car.transform, new Vector3(1, 0, 1.5f)).transform;
		ai.WheelFR = Node("Wheel FR", ai.WheelFRPivot).transform;
		ai.WheelRL = Node("Wheel RL", car.transform, new Vector3(-1, 0, -1.5f)).transform;
		ai.WheelRR = Node("Wheel RR", car.transform, new Vector3(1, 0, -1.5f)).transform;
		cars.Add(ai);
	}
}
