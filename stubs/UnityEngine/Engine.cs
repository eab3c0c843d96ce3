// A plain stand-in for the Unity engine: the frame loop, scenes, time, input and the application.
// Nothing is drawn or heard; a screenshot is a blank placeholder PNG.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject> ();
		public static (string name, Action build)[] scenes;
		public static bool quit { get; internal set; }
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		public static void Begin (params (string name, Action build)[] levels) {
			foreach (GameObject g in objects.ToArray ())
				Object.Destroy (g);
			scenes = levels;
			quit = false;
			Time.time = 0f;
			AudioListener.volume = 1f;
			Cursor.lockState = CursorLockMode.None;
			Random.generator = new System.Random (1);
			Input.held = new HashSet<KeyCode> ();
			Application.LoadLevel (0);
			Load ();
		}

		public static void Frame (KeyCode[] keys, bool mouseDown = false, string over = null, float mouseX = 0f, float mouseY = 0f) {
			Input.before = Input.held;
			Input.held = new HashSet<KeyCode> (keys);
			Input.mouseDown = mouseDown;
			Input.mouseX = mouseX;
			Input.mouseY = mouseY;
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ())
				if (!b.started) {
					b.started = true;
					Send (b, "Start");
				}
			// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
			// frame to hold a fixed timestep.
			Send ("FixedUpdate");
			Physics.Step ();
			GameObject clicked = objects.Find (g => g.name == over);
			if (clicked)
				foreach (MonoBehaviour b in clicked.components.OfType<MonoBehaviour> ().ToArray ())
					Send (b, "OnMouseDown");
			Send ("Update");
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ())
				foreach (IEnumerator routine in b.routines.ToArray ())
					if (b && !quit && !routine.MoveNext ())
						b.routines.Remove (routine);
			Send ("LateUpdate");
			Time.time += Time.deltaTime;
			if (Application.pendingLevel >= 0 && !quit)
				Load ();
		}

		static void Send (string message) {
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ())
				Send (b, message);
		}

		internal static void Send (MonoBehaviour b, string message, params object[] args) {
			MethodInfo method = Method (b.GetType (), message);
			if (method != null && b && !quit)
				method.Invoke (b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static MethodInfo Method (Type type, string name) {
			if (!methods.TryGetValue ((type, name), out MethodInfo method))
				methods[(type, name)] = method = type.GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method;
		}

		static void Load () {
			foreach (GameObject g in objects.ToArray ())
				if (!g.kept && g.transform.parent == null)
					Object.Destroy (g);
			Application.loadedLevel = Application.pendingLevel;
			Application.pendingLevel = -1;
			scenes[Application.loadedLevel].build ();
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// deltaTime is a constant 0.02 seconds here, while Unity's varies with each frame's real
		/// length.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode { A, D, E, K, L, M, Q, S, W, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

	public static class Input {
		internal static HashSet<KeyCode> held = new HashSet<KeyCode> (), before = new HashSet<KeyCode> ();
		internal static bool mouseDown;
		internal static float mouseX, mouseY;

		public static bool GetKey (KeyCode key) {
			return held.Contains (key);
		}

		public static bool GetKeyDown (KeyCode key) {
			return held.Contains (key) && !before.Contains (key);
		}

		public static bool GetMouseButtonDown (int button) {
			return button == 0 && mouseDown;
		}

		public static float GetAxis (string axisName) {
			// GetAxis returns the raw value with no smoothing here, unlike Unity, whose GetAxis
			// smooths keyboard axes.
			return GetAxisRaw (axisName);
		}

		public static float GetAxisRaw (string axisName) {
			switch (axisName) {
				case "Horizontal":
					return Held (KeyCode.D, KeyCode.RightArrow) - Held (KeyCode.A, KeyCode.LeftArrow);
				case "Vertical":
					return Held (KeyCode.W, KeyCode.UpArrow) - Held (KeyCode.S, KeyCode.DownArrow);
				case "Mouse X":
					return mouseX;
				case "Mouse Y":
					return mouseY;
			}
			throw new ArgumentException ("Input axis " + axisName + " is not set up");
		}

		static float Held (KeyCode key, KeyCode other) {
			return GetKey (key) || GetKey (other) ? 1f : 0f;
		}
	}

	public static class Application {
		internal static int pendingLevel = -1;
		public static int loadedLevel { get; internal set; }

		public static void LoadLevel (int index) {
			pendingLevel = index;
		}

		public static void LoadLevel (string name) {
			pendingLevel = Array.FindIndex (Engine.scenes, s => s.name == name);
		}

		public static void Quit () {
			Engine.quit = true;
		}

		public static void CaptureScreenshot (string filename) {
			File.WriteAllBytes (filename, Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor {
		public static CursorLockMode lockState;
	}

	public class Camera : Component {
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
	}
}
