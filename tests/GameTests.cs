/*
 * Plays the game without a window through Game.Begin and Game.Run, the same text commands Main
 * reads, and checks scenes, UI values and transforms after set numbers of frames. Each test starts
 * from Game.Begin, which destroys all objects, zeroes time and reseeds the random generator with
 * 1, so runs are repeatable; since all of this is static engine state, the assembly attribute
 * keeps tests from running in parallel. Each frame is 0.02 s, so "50" is one second of game time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
	static GameObject Find (string name) {
		return Engine.objects.Find (g => g.name == name);
	}

	static T Get<T> (string name) {
		return Find (name).GetComponent<T> ();
	}

	static string Scene () {
		return Engine.scenes[Application.loadedLevel].name;
	}

	static void Near (Vector3 expected, Vector3 actual) {
		Assert.True (Vector3.Distance (expected, actual) < 0.01f, expected + " != " + actual);
	}

	/// <summary>
	/// The first click leaves the title menu for Menu2, and that scene loads at the end of the
	/// frame, so the track buttons exist before the second click names one.
	/// </summary>
	static void Play (string track, params string[] lines) {
		Game.Begin ();
		Game.Run ("click");
		Game.Run ("click " + track);
		foreach (string line in lines)
			Game.Run (line);
	}

	/// <summary>
	/// Waits at most 5000 frames, 100 s of game time, and never fails by itself; the assertions
	/// after it catch a condition that was never met.
	/// </summary>
	static void RunUntil (Func<bool> done) {
		for (int i = 0; i < 5000 && !done (); i++)
			Game.Run ("1");
	}

	[Fact]
	public void TheTitleFadesInAndAClickLoadsTheTrackChoice () {
		Game.Begin ();
		Game.Run ("1");
		float pulse = Get<Text> ("click").alpha;
		Game.Run ("90");
		Assert.Equal (0f, Get<RawImage> ("fade").alpha);
		Assert.Equal (0f, Get<RawImage> ("title").alpha);
		Assert.InRange (Get<Text> ("click").alpha, 0.5f, 1f);
		Assert.NotEqual (pulse, Get<Text> ("click").alpha);
		Game.Run ("10");
		Assert.Equal (0.35f, Get<RawImage> ("fade").alpha);
		Assert.Equal (1f, Get<RawImage> ("title").alpha);
		Game.Run ("click");
		Assert.Equal ("Menu2", Scene ());
	}

	[Fact]
	public void ATrackButtonLoadsItsTrack () {
		Play ("Track2");
		Assert.Equal ("Track2", Scene ());
		Assert.Equal (6, UnityEngine.Object.FindObjectOfType<TrackControl> ().checkPoints.Length);
	}

	[Fact]
	public void OneMusicLivesOnAndMTogglesTheVolume () {
		Game.Begin ();
		Game.Run ("1");
		Music music = Get<Music> ("Music");
		Game.Run ("click");
		Game.Run ("click Track1");
		Game.Run ("1 Escape");
		Game.Run ("1");
		Assert.Equal ("Menu", Scene ());
		// BuildMenu adds a new Music on every load of Menu, yet only the first instance may
		// remain.
		Assert.Same (music, Assert.Single (UnityEngine.Object.FindObjectsOfType<Music> ()));
		Game.Run ("1 M");
		Assert.Equal (0f, AudioListener.volume);
		// This empty frame releases M, because GetKeyDown needs the key up in the frame before;
		// two "1 M" lines in a row would count as one press.
		Game.Run ("1");
		Game.Run ("1 M");
		Assert.Equal (1f, AudioListener.volume);
	}

	[Fact]
	public void EscapeInTheMenusQuits () {
		Game.Begin ();
		Game.Run ("click");
		float time = Time.time;
		// Run stops its loop once a frame quits, so only one of the five frames runs and time
		// grows by a single deltaTime.
		Game.Run ("5 Escape");
		Assert.True (Engine.quit);
		Assert.Equal (time + Time.deltaTime, Time.time);
	}

	[Fact]
	public void TheFreeCameraTakesScreenshotsTurnsAndMoves () {
		foreach (string old in Directory.GetFiles (".", "screen_*.png"))
			File.Delete (old);
		Play ("Track1", "1 S");
		Assert.Equal (CursorLockMode.Locked, Cursor.lockState);
		string shot = Assert.Single (Directory.GetFiles (".", "screen_*.png"));
		Assert.Matches (@"screen_\d{4}(-\d\d){2}_\d\d(-\d\d){2}\.png$", shot);
		File.Delete (shot);
		Transform cam = Find ("FreeCamera").transform;
		Game.Run ("mouse 0 30");
		Game.Run ("mouse 90 0");
		// The test expects Mouse Y 30 then Mouse X 90 to leave the camera pitched 30 degrees up
		// and turned to +x: (cos 30, sin 30, 0) is (0.866, 0.5, 0).
		Near (new Vector3 (0.866f, 0.5f, 0f), cam.forward);
		Assert.Equal (0f, cam.right.y, 3);
		Vector3 start = cam.position;
		Game.Run ("50 D");
		// 50 frames are 1 s, so holding D must move the camera 10 units per second along its
		// right.
		Near (start + cam.right * 10f, cam.position);
	}

	[Fact]
	public void AKeyJoinsAKartTheAITakesAnIdleOneAndTheCountdownWaits () {
		Play ("Track1", "1 Q", "140");
		KartControl kart1 = Get<KartControl> ("Kart1"), kart2 = Get<KartControl> ("Kart2");
		TrackControl track = UnityEngine.Object.FindObjectOfType<TrackControl> ();
		Assert.Equal ("Press again to change view", kart1.myText.text);
		Assert.False (kart1.AI);
		Assert.False (kart2.Ready ());
		// After 141 frames on the track with only Kart1 joined, the race clock still reads -3, the
		// countdown not begun; 20 frames later the AI must have taken idle Kart2.
		Assert.Equal (-3f, track.getRaceTime (), 1);
		Game.Run ("20");
		Assert.True (kart2.AI);
		Game.Run ("60");
		Assert.Equal ("2", track.countdown.text);
		Game.Run ("1 Q");
		Assert.Equal (CameraControl.View.Pers, Get<CameraControl> ("Kart1 camera").currentView);
	}

	[Fact]
	public void APlayersKartSpeedsUpTurnsSlidesAndBacksUp () {
		Play ("Track1", "1 Q K", "400");
		KartControl kart = Get<KartControl> ("Kart1");
		Rigidbody body = kart.GetComponent<Rigidbody> ();
		Quaternion wheel = kart.wheel1.localRotation;
		Game.Run ("200");
		Assert.InRange (body.velocity.magnitude, 17.9f, 18f);
		Assert.True (Quaternion.Angle (wheel, kart.wheel1.localRotation) > 0f);
		Game.Run ("30 Q");
		Assert.True (kart.transform.forward.z > 0.5f);
		Assert.True (Quaternion.Angle (kart.transform.rotation, kart.steering.rotation) > 10f);
		Assert.True (Quaternion.Angle (kart.transform.rotation, kart.helmet.rotation) > 0f);
		Assert.Contains (Engine.objects, g => g.name == "Dust(Clone)");
		Game.Run ("100");
		Assert.True (Mathf.Abs (Vector3.Dot (body.velocity, kart.transform.right)) < 0.1f);
		Assert.DoesNotContain (Engine.objects, g => g.name == "Dust(Clone)");
		Game.Run ("50 Q E");
		Assert.True (Vector3.Dot (body.velocity, kart.transform.forward) < 0f);
	}

	[Fact]
	public void TheAIAimsAroundTheInfieldBacksUpWhenBlockedAndSwitchesViews () {
		Play ("Track1", "310");
		Transform kart = Find ("Kart1").transform, other = Find ("Kart2").transform;
		Rigidbody body = kart.GetComponent<Rigidbody> ();
		// (-40, 0, -6) lies west of the 40 by 20 infield, which spans x -20 to 20 and z -10 to 10,
		// so the AI must head toward +x to go around it.
		kart.position = new Vector3 (-40f, 0f, -6f);
		body.velocity = Vector3.zero;
		Game.Run ("1");
		Assert.True (body.velocity.x > 0f);
		// Facing +z at z -11 puts the kart one unit from the infield's z = -10 face, so the
		// blocked AI must reverse.
		kart.position = new Vector3 (0f, 0f, -11f);
		kart.rotation = Quaternion.LookRotation (new Vector3 (0f, 0f, 1f));
		body.velocity = Vector3.zero;
		Game.Run ("1");
		Assert.True (body.velocity.z < 0f);
		HashSet<CameraControl.View> views = new HashSet<CameraControl.View> ();
		for (int i = 0; i < 500; i++) {
			Game.Run ("1");
			Assert.False (Mathf.Abs (other.position.x) < 20f && Mathf.Abs (other.position.z) < 10f);
			views.Add (Get<CameraControl> ("Kart2 camera").currentView);
		}
		Assert.True (views.Count > 1);
	}

	[Fact]
	public void OnlyTheNextCheckpointCountsAndLapsStopAtTheRaceLength () {
		Play ("Track1", "1 Q", "310");
		KartControl kart = Get<KartControl> ("Kart1");
		GameObject[] points = UnityEngine.Object.FindObjectOfType<TrackControl> ().checkPoints;
		void Lap (params int[] order) {
			foreach (int i in order) {
				kart.transform.position = points[i].transform.position;
				Game.Run ("1");
			}
		}
		// Each step teleports the kart onto a checkpoint centre, and its one frame lets
		// Physics.Step see it inside and fire OnTriggerEnter.
		Lap (3, 0, 1, 2);
		Assert.Equal (0f, kart.getLapTimes ()[0]);
		Lap (3);
		Assert.True (kart.getLapTimes ()[0] > 0f);
		Lap (0, 1, 2, 3, 0, 1, 2);
		Assert.False (kart.Complete ());
		Lap (3, 0, 1, 2, 3);
		Assert.True (kart.Complete ());
		// lapTimes[1] is the second lap, closed by the 3 in the Lap call at 930 after four
		// one-frame steps: 4 × 0.02 = 0.08 s.
		Assert.Equal (0.08f, kart.getLapTimes ()[1], 3);
	}

	[Fact]
	public void TheResultsShowTheWinnersTimeAndLapsThenTheTrackReloads () {
		Play ("Track1");
		TrackControl track = UnityEngine.Object.FindObjectOfType<TrackControl> ();
		RunUntil (() => track.completeText.text != "");
		Assert.Equal ("Race complete!", track.completeText.text);
		Assert.StartsWith ("Winner: Kart", track.winnerText.text);
		Assert.Matches (@"^\d\d:\d\d:\d\d\n(\nLap \d:   \d\d:\d\d:\d\d){3}$", track.timeText.text);
		Game.Run ("501");
		Assert.Equal ("Track1", Scene ());
		Assert.NotSame (track, UnityEngine.Object.FindObjectOfType<TrackControl> ());
	}

	[Fact]
	public void TheResultsComeFiveSecondsAfterTheWinnerWhenAKartIsLeftBehind () {
		// Kart1 joins but is never driven, so Kart2's AI wins and Kart1 is left behind.
		Play ("Track1", "1 Q");
		TrackControl track = UnityEngine.Object.FindObjectOfType<TrackControl> ();
		Text winner = Get<KartControl> ("Kart2").myText;
		RunUntil (() => winner.text == "Winner!");
		// 245 frames after the win are 4.9 s and must show no results yet; 10 more frames reach
		// 5.1 s, by which time the results appear.
		Game.Run ("245");
		Assert.Equal ("", track.completeText.text);
		Game.Run ("10");
		Assert.Equal ("Winner: Kart2", track.winnerText.text);
	}

	[Fact]
	public void CameraViewsRideOnOrFollowTheKartInOrder () {
		Play ("Track1", "1");
		Transform kart = Find ("Kart1").transform;
		CameraControl control = Get<CameraControl> ("Kart1 camera");
		Transform cam = control.transform;
		Camera lens = control.GetComponent<Camera> ();
		Assert.Null (cam.parent);
		Near (kart.position + new Vector3 (9.8f, 15f, 26f), cam.position);
		Near ((kart.position - cam.position).normalized, cam.forward);
		Assert.True (lens.orthographic);
		Assert.Equal (5f, lens.orthographicSize);
		// currentView changes at once, but the camera is moved in the next frame, so each position
		// is checked after one frame; the fifth switch returns to Iso, a cycle of five views.
		control.nextView ();
		Game.Run ("1");
		Near (kart.position + new Vector3 (8.5f, 11.8f, -10f), cam.position);
		Assert.False (lens.orthographic);
		Assert.Equal (30f, lens.fieldOfView);
		control.nextView ();
		Game.Run ("1");
		Near (kart.position + new Vector3 (14.3f, 19.7f, -16.1f), cam.position);
		Assert.Equal (8f, lens.orthographicSize);
		control.nextView ();
		Game.Run ("1");
		Assert.Same (kart, cam.parent);
		Near (new Vector3 (0f, 3.6f, -5.6f), cam.localPosition);
		control.nextView ();
		Game.Run ("1");
		Assert.Same (kart, cam.parent);
		Near (new Vector3 (0f, 0.55f, -0.3f), cam.localPosition);
		control.nextView ();
		Assert.Equal (CameraControl.View.Iso, control.currentView);
	}
}
