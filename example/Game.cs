// The start: it does the host's part, building each scene's objects in code and running frames
// from lines of input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game {
	public static void Main () {
		Begin ();
		string line;
		// Engine.quit is tested before each read, so once a frame calls Application.Quit no
		// further input line is taken; the end of input also stops the loop.
		while (!Engine.quit && (line = Console.ReadLine ()) != null)
			Run (line);
	}

	public static void Begin () {
		// Order matters: Engine.Begin loads index 0, so Menu comes first, and
		// Application.LoadLevel(string) finds scenes by these names. Each track builder is a
		// lambda, so a reload builds fresh objects from the same corner list.
		Engine.Begin (("Menu", BuildMenu), ("Menu2", BuildMenu2),
			("Track1", () => BuildTrack (new Vector3 (28f, 0f, -18f), new Vector3 (28f, 0f, 18f), new Vector3 (-28f, 0f, 18f), new Vector3 (-28f, 0f, -18f))),
			("Track2", () => BuildTrack (new Vector3 (20f, 0f, -18f), new Vector3 (32f, 0f, 0f), new Vector3 (20f, 0f, 18f), new Vector3 (-20f, 0f, 18f), new Vector3 (-32f, 0f, 0f), new Vector3 (-20f, 0f, -18f))));
	}

	public static void Run (string line) {
		// RemoveEmptyEntries turns a blank line into no words, which the null case ignores, and
		// lets extra spaces pass; rest then rejoins the words after the command, e.g. "click
		// Track1" gives "Track1".
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = string.Join (" ", words.Skip (1));
		switch (words.FirstOrDefault ()) {
			case null:
				break;
			case "click":
				// One frame with no keys held and the button down; Engine.Frame sends OnMouseDown
				// to the behaviours of the first object whose name equals rest.
				Engine.Frame (new KeyCode[0], true, rest);
				break;
			case "mouse":
				// One frame with the mouse axes set, e.g. "mouse 90 0" makes Mouse X 90 for that
				// frame only, since every other Frame call resets both axes to zero.
				Engine.Frame (new KeyCode[0], false, null, float.Parse (words[1]), float.Parse (words[2]));
				break;
			case "show":
				Show (rest);
				break;
			default:
				// Any other line is a frame count followed by KeyCode names, e.g. "40 Q E" holds Q
				// and E for 40 frames; a name outside the enum makes Enum.Parse throw.
				KeyCode[] keys = words.Skip (1).Select (Enum.Parse<KeyCode>).ToArray ();
				// The same held set goes to every frame, so GetKeyDown is true only in the first
				// frame of the run; a count of zero or less runs no frame, and the loop stops
				// early once a frame quits.
				for (int i = int.Parse (words[0]); i > 0 && !Engine.quit; i--)
					Engine.Frame (keys);
				break;
		}
	}

	static void Show (string filter) {
		Console.WriteLine ("{0}  time {1:F2}  volume {2}", Engine.scenes[Application.loadedLevel].name, Time.time, AudioListener.volume);
		foreach (GameObject g in Engine.objects.Where (g => g.name.Contains (filter))) {
			string line = g.name + " " + g.transform.position;
			if (g.transform.parent != null)
				line += " in " + g.transform.parent.gameObject.name;
			Text text = g.GetComponent<Text> ();
			if (text)
				line += string.Format (" text \"{0}\" alpha {1:F2}", text.text, text.alpha);
			RawImage image = g.GetComponent<RawImage> ();
			if (image)
				line += string.Format (" alpha {0:F2}", image.alpha);
			Camera cam = g.GetComponent<Camera> ();
			if (cam)
				line += cam.orthographic ? " orthographic size " + cam.orthographicSize : " field of view " + cam.fieldOfView;
			Console.WriteLine (line);
		}
	}

	static void BuildMenu () {
		Menu menu = new GameObject ("Menu").AddComponent<Menu> ();
		menu.click = Label ("click", "Click to start");
		menu.fade = new GameObject ("fade").AddComponent<RawImage> ();
		menu.title = new GameObject ("title").AddComponent<RawImage> ();
		new GameObject ("Music").AddComponent<Music> ();
		new GameObject ("NativeQuit").AddComponent<NativeQuit> ();
	}

	static void BuildMenu2 () {
		foreach (string track in new[] { "Track1", "Track2" })
			new GameObject (track).AddComponent<TrackButtons> ().trackName = track;
		new GameObject ("NativeQuit").AddComponent<NativeQuit> ();
	}

	/// <summary>
	/// ring lists checkpoint centres in lap order, so Checkpoint1 sits at ring[0]; both karts start
	/// past the last corner, e.g. Track1's (-28, 0, -18) plus (10, 0, ±2) gives (-18, 0, -16) and
	/// (-18, 0, -20).
	/// </summary>
	static void BuildTrack (params Vector3[] ring) {
		TrackControl track = new GameObject ("TrackControl").AddComponent<TrackControl> ();
		track.checkPoints = ring.Select ((p, i) => Box ("Checkpoint" + (i + 1), p, new Vector3 (10f, 4f, 10f), true)).ToArray ();
		track.completeText = Label ("complete", "");
		track.winnerText = Label ("winner", "");
		track.timeText = Label ("time", "");
		track.countdown = Label ("countdown", "");
		// The infield is solid rather than a trigger, so Physics.Raycast can hit it, while
		// raycasts skip the checkpoint triggers.
		Box ("Infield", Vector3.zero, new Vector3 (40f, 4f, 20f), false);
		GameObject dust = new GameObject ("Dust");
		dust.transform.position = new Vector3 (0f, -100f, 0f);
		track.preRace = new[] {
			Kart ("Kart1", KeyCode.Q, KeyCode.E, ring[ring.Length - 1] + new Vector3 (10f, 0f, 2f), dust),
			Kart ("Kart2", KeyCode.K, KeyCode.L, ring[ring.Length - 1] + new Vector3 (10f, 0f, -2f), dust)
		};
		GameObject free = new GameObject ("FreeCamera");
		free.transform.position = new Vector3 (0f, 30f, -40f);
		free.AddComponent<Camera> ();
		free.AddComponent<ScreenShotter> ();
	}

	static GameObject Box (string name, Vector3 position, Vector3 size, bool isTrigger) {
		GameObject box = new GameObject (name);
		box.transform.position = position;
		Collider collider = box.AddComponent<Collider> ();
		collider.size = size;
		collider.isTrigger = isTrigger;
		return box;
	}

	static Text Label (string name, string text) {
		Text label = new GameObject (name).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static Text Kart (string name, KeyCode left, KeyCode right, Vector3 position, GameObject dust) {
		GameObject kart = new GameObject (name);
		kart.transform.position = position;
		kart.transform.Rotate (0f, 90f, 0f);
		kart.AddComponent<Rigidbody> ();
		KartControl control = kart.AddComponent<KartControl> ();
		control.leftKey = left;
		control.rightKey = right;
		control.dust = dust;
		control.myText = Label (name + " text", "Press " + left + " or " + right + " to join");
		control.wheel1 = Part (kart, name + " wheel1", new Vector3 (-0.6f, 0f, 0.8f));
		control.wheel2 = Part (kart, name + " wheel2", new Vector3 (0.6f, 0f, 0.8f));
		control.wheel3 = Part (kart, name + " wheel3", new Vector3 (-0.6f, 0f, -0.8f));
		control.wheel4 = Part (kart, name + " wheel4", new Vector3 (0.6f, 0f, -0.8f));
		control.steering = Part (kart, name + " steering", new Vector3 (0f, 0.4f, 0.3f));
		control.helmet = Part (kart, name + " helmet", new Vector3 (0f, 0.9f, -0.3f));
		// After the kart's 90 degree turn, which points its forward from +z to +x, this local
		// offset of 3.6 up and 5.6 behind lies at world offset (-5.6, 3.6, 0).
		GameObject cam = Part (kart, name + " camera", new Vector3 (0f, 3.6f, -5.6f)).gameObject;
		cam.AddComponent<Camera> ();
		cam.AddComponent<CameraControl> ();
		return control.myText;
	}

	static Transform Part (GameObject kart, string name, Vector3 localPosition) {
		Transform part = new GameObject (name).transform;
		// parent is set before localPosition, so the offset is read in the kart's rotated frame;
		// setting parent alone would keep the new part at the world origin.
		part.parent = kart.transform;
		part.localPosition = localPosition;
		return part;
	}
}
