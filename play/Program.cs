/*
 * Runs a console loop over the built scene. Each input line loses everything from '#' on and is
 * split on spaces for Run, and when Run returns true one 0.02-second frame is stepped and the
 * active panel names are printed. Run reaches game code by reflection: Component finds a scene
 * instance from a type name, Invoke picks a public method by argument count, and Parse converts
 * each word to the parameter or field type. Main sets the static scene field once, before any
 * command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then turns typed commands into what a person does and what the
/// level's own scripts would call, and prints what the screen shows.
/// </summary>
public static class Program
{
	const string Usage = @"commands:
  tap <GUIController method> [args]   a GUI button; tap SelectLevel <n> presses level button n
  press|release <unlock|protection|left|right|video>
  escape                              the back key
  answer yes|no                       answers the open dialog
  wait <seconds>
  call <Component>.<method> [args]    e.g. call GameManager.GameOver true
  set <Component>.<field> <value>     e.g. set VehicleManager.vehicleType planes
  look                                panels and labels, camera, cars, shaders, dialog";

	static Scene scene;

	public static void Main()
	{
		scene = new Scene();
		// This frame runs before the first prompt, so the components the Scene constructor added
		// are woken before the first panel list is printed.
		PlayerLoop.Frame(0.02f);
		Console.WriteLine(Usage);
		Console.WriteLine(Panels());
		string line;
		// The quitRequested check comes before each read, so a quit caused by the previous command
		// ends the loop without reading another line.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			// The line 'wait 2 # let cars move' runs as 'wait 2', and a line holding only a
			// comment is skipped.
			line = line.Split('#')[0].Trim();
			if (line.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			try
			{
				if (Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
				{
					PlayerLoop.Frame(0.02f);
					Console.WriteLine(Panels());
				}
			}
			catch (Exception e)
			{
				// An exception thrown inside an invoked game method arrives wrapped in
				// TargetInvocationException, and its inner exception carries the game's own
				// message. After any failure the loop moves to the next line, and no frame is
				// stepped.
				Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
			}
		}
		if (Application.quitRequested)
			Console.WriteLine("The game quit.");
	}

	/// <summary>
	/// Carries out one command; true when a frame should follow it.
	/// </summary>
	static bool Run(string[] words)
	{
		// Arguments are the words after the command and its target, so 'call GameManager.GameOver
		// true' gives ['true'].
		string[] args = words.Skip(2).ToArray();
		switch (words[0])
		{
			case "tap":
				if (words[1] == "SelectLevel")
				{
					// The level is passed as the selected object and not as an argument. 'tap
					// SelectLevel 2' selects levelButtons[2] and invokes SelectLevel with no
					// arguments.
					UICamera.selectedObject = scene.levelButtons[int.Parse(words[2])];
					args = new string[0];
				}
				Invoke(scene.gui, words[1], args);
				return true;
			case "press":
			case "release":
				// Each OnPress handler on the button's object gets true for press and false for
				// release. A key missing from scene.buttons throws KeyNotFoundException.
				scene.buttons[words[1]].SendMessage("OnPress", words[0] == "press");
				return true;
			case "escape":
				Input.PressKey(KeyCode.Escape);
				return true;
			case "answer":
				if (MobileNativeDialog.open == null)
					throw new InvalidOperationException("no dialog is open");
				// Any word other than "yes" answers NO.
				MobileNativeDialog.open.Answer(words[1] == "yes" ? MNDialogResult.YES : MNDialogResult.NO);
				return true;
			case "wait":
				// The invariant culture makes '0.5' parse the same in every machine locale.
				PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				return true;
			case "call":
			case "set":
				string[] target = words[1].Split('.');
				Component component = Component(target[0]);
				if (words[0] == "call")
					Invoke(component, target[1], args);
				else
				{
					// GetField finds only public fields. Parse converts the value word to the
					// field's type, so 'planes' becomes VehicleTypes.planes.
					FieldInfo field = component.GetType().GetField(target[1]);
					field.SetValue(component, Parse(words[2], field.FieldType));
				}
				return true;
			case "look":
				Look();
				// look only reads state, so no frame follows it.
				return false;
			default:
				throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static Component Component(string typeName)
	{
		// The type name is looked up without a namespace in the assembly that holds GUIController,
		// so only top-level types there are found.
		Type type = typeof(GUIController).Assembly.GetType(typeName);
		if (type == null)
			throw new ArgumentException("no component " + typeName);
		// The type is known only as a string, so FindObjectOfType<T> is closed over it by
		// reflection and returns an object of that type from the scene.
		return (Component)typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
	}

	static object Parse(string text, Type type)
	{
		// Enum names are matched ignoring case, so 'Planes' works. Other types go through
		// Convert.ChangeType, e.g. "true" becomes a bool and "3" an int.
		if (type.IsEnum)
			return Enum.Parse(type, text, true);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static void Invoke(Component target, string method, string[] args)
	{
		// The first public method with this name is chosen if it has at least as many parameters
		// as words and every extra parameter has a default. Among overloads, GetMethods' order
		// decides.
		MethodInfo m = target.GetType().GetMethods().FirstOrDefault(i => i.Name == method && i.GetParameters().Length >= args.Length
			&& i.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
		if (m == null)
			throw new ArgumentException("no public method " + target.GetType().Name + "." + method + " taking " + args.Length + " argument(s)");
		ParameterInfo[] parameters = m.GetParameters();
		// Missing trailing arguments take their defaults, so M(int a, bool b = false) with the
		// single word '3' is called as M(3, false).
		m.Invoke(target, parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray());
	}

	static string Panels()
	{
		// Only direct children of the UI root that are active themselves are listed. The 'Panel -
		// ' prefix is cut, so 'Panel - Choose Ride' prints as 'Choose Ride'.
		string panels = string.Join(", ", scene.guiRoot.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name.Replace("Panel - ", "")));
		string dialog = MobileNativeDialog.open == null ? "" : " | dialog: " + MobileNativeDialog.open.title;
		return "[" + panels + "]" + dialog;
	}

	static void Look()
	{
		foreach (Transform panel in scene.guiRoot.transform)
		{
			if (!panel.gameObject.activeSelf)
				continue;
			Console.WriteLine(panel.name);
			foreach (Component widget in panel.GetComponentsInChildren<MonoBehaviour>().Where(w => w is UILabel || w is UISprite))
			{
				string path = widget.name;
				// The path climbs parents until a node named 'Content', which gives entries like
				// 'Progress Bar/Label - Speed'.
				for (Transform t = widget.transform.parent; t.name != "Content"; t = t.parent)
					path = t.name + "/" + path;
				UILabel label = widget as UILabel;
				UISprite sprite = widget as UISprite;
				if (label != null)
					Console.WriteLine("  " + path + ": \"" + label.text + "\"" + (label.enabled ? "" : " (hidden)"));
				else
					Console.WriteLine("  " + path + (sprite.enabled ? "" : " (hidden)") + (sprite.fillAmount < 1 ? " fill " + sprite.fillAmount.ToString("0.00") : ""));
			}
		}
		Transform cam = scene.mainCamera.transform;
		Console.WriteLine("camera: at " + cam.position + " euler " + cam.eulerAngles + " fov " + scene.mainCamera.fieldOfView.ToString("0.0") + (scene.mainCamera.enabled ? "" : " (off)"));
		Console.WriteLine("vehicle: at " + scene.vehicle.transform.position + " euler " + scene.vehicle.transform.eulerAngles + " steering " + TouchSteering.instance.headingPointOffset.x.ToString("0.0"));
		foreach (CarAI car in scene.cars)
			Console.WriteLine(car.name + ": at " + car.transform.position + " speed " + car.speed.ToString("0.0") + " engine " + (car.engineSound.isPlaying ? "on" : "off")
				+ " volume " + car.engineSound.volume.ToString("0.00") + " pitch " + car.engineSound.pitch.ToString("0.00") + (car.engineSound.mute ? " muted" : ""));
		Console.WriteLine("obstacle shaders: " + string.Join(", ", scene.obstacle.materials.Select(m => m.shader.name)));
		Console.WriteLine("time scale " + Time.timeScale + (MobileNativeDialog.open == null ? "" : "; dialog: " + MobileNativeDialog.open.title + ": " + MobileNativeDialog.open.message));
	}
}
