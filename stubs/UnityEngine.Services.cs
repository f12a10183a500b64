// Stand-in for the Unity engine's services and built-in components (not a rebuild, no rendering):
// time, input, application, screen, log, gizmos, saved preferences, camera, rigidbody, colliders
// as spheres for the physics queries, renderer, materials, mesh bounds and audio source.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// The value is never smoothed in this stub, unlike Unity, which averages the frame time
		/// over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>The host's part: the key is down for the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
	}

	public static class Application
	{
		/// <summary>Set by Quit; the host stops when it sees it.</summary>
		public static bool quitRequested { get; private set; }
		public static void Quit() { quitRequested = true; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Both draw calls do nothing in this stub, unlike Unity, which draws in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	/// <summary>Kept in memory for the life of the process.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteKey(string key) { ints.Remove(key); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		/// <summary>The camera tagged "MainCamera".</summary>
		public static Camera main
		{
			// A disabled Camera component still counts in this stub, unlike Unity, which takes
			// only an enabled camera.
			get { return GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>Moves the body in this physics step; its velocity is the move over the step.</summary>
		public void MovePosition(Vector3 to)
		{
			if (Time.deltaTime > 0) velocity = (to - position) / Time.deltaTime;
			position = to;
		}

		public void MoveRotation(Quaternion to) { rotation = to; }
	}

	/// <summary>A sphere of the given radius around the object's position.</summary>
	public class Collider : Component
	{
		public float radius = 0.5f;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return GameObject.all.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();
		}

		/// <summary>Sweeps the capsule from point1-point2 along direction for maxDistance.</summary>
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				Vector3 center = c.transform.position;
				float best = float.MaxValue;
				foreach (Vector3 start in new[] { point1, point2 })
				{
					float t = Mathf.Clamp(Vector3.Dot(center - start, dir), 0, maxDistance);
					float d = Vector3.Distance(center, start + dir * t);
					best = Math.Min(best, d);
				}
				if (best <= radius + c.radius) hits.Add(new RaycastHit { collider = c });
			}
			return hits.ToArray();
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string shaderName)
		{
			Shader s;
			// An unknown name gives a new shader in this stub, unlike Unity, which returns null.
			if (!shaders.TryGetValue(shaderName, out s)) shaders[shaderName] = s = new Shader { name = shaderName };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[0];
		public Material material
		{
			get { return materials.FirstOrDefault(); }
			set { materials = new[] { value }; }
		}
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public float pitch = 1;
		public bool mute;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Nothing is heard in this stub, and mute is never read, unlike Unity, which plays the
		/// clip.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
