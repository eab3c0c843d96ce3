/*
 * Runs the race clock, the start countdown and the finish for all KartControl objects found at
 * Start. time begins at -3 and climbs past zero only while every kart reports Ready; karts read it
 * through raceStarted and getRaceTime. After the start, each frame counts finished karts, hands
 * them to the AI and takes the first one found as winner. Results appear when all karts finish or
 * 5 seconds after the winner, and the scene reloads 10 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackControl : MonoBehaviour {
	public GameObject[] checkPoints;
	public Text completeText;
	public Text winnerText;
	public Text timeText;
	public Text countdown;
	public Text[] preRace;
	public int laps = 3;

	private float time = -3f;
	private float winTime;
	private float completeTime = 1f;
	private GameObject winner;
	private bool complete = false;
	private KartControl[] karts;

	private void Start () {
		karts = FindObjectsOfType<KartControl>();
	}

	void Update () {
//		Back to menu
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.LoadLevel ("Menu");
		}
		
		if (!raceStarted ()) {
			if (!ReadyCheck ()) {
				// Any kart that is not ready holds the clock at -3, so the countdown restarts from
				// the beginning once everyone is ready.
				time = -3f;
			} else {
				// Shows 3, 2, 1: at time -2.4 the display reads ceil(2.4) = 3.
				countdown.text = "" + Mathf.Ceil (Mathf.Abs (time));
				if (time > -1) {
					// In the last second the fade duration equals the time remaining, so the texts
					// reach zero as the race starts.
					countdown.CrossFadeAlpha(0f, -time, true);
					foreach (Text txt in preRace)
						txt.CrossFadeAlpha(0f, -time, true);
				}
			}
		} else {
			if (!complete) {
				if (winner)
					completeTime -= Time.deltaTime;
				int finishedKarts = 0;
				foreach (KartControl kart in karts) {
					if (kart.Complete ()) {
						finishedKarts++;
						//				karts that complete the race are handed to the AI
						kart.AI = true;
						if (!winner) {
							winner = kart.gameObject;
							kart.myText.text = "Winner!";
							kart.myText.CrossFadeAlpha(1f, 1f, false);
							winTime = time;
							completeTime = 5f;
						}
					}
				}
				if (finishedKarts == karts.Length || completeTime <= 0f) {
					complete = true;
					completeTime = 10f;
					
					// Splits seconds into minutes, seconds and hundredths: 75.5 gives 01:15:50.
					int mins = (int)winTime / 60;
					int secs = (int)winTime % 60;
					int msecs = (int)(winTime * 100) % 100;
					timeText.text = DoubleZero (mins) + ":" + DoubleZero (secs) + ":" + DoubleZero (msecs) + "\n";
					for (int i = 0; i < winner.GetComponent<KartControl> ().getLapTimes ().Length; i++) {
						float lapTime = winner.GetComponent<KartControl>().getLapTimes()[i];
						mins = (int)lapTime / 60;
						secs = (int)lapTime % 60;
						msecs = (int)(lapTime * 100) % 100;
						timeText.text += "\nLap " + (i + 1) + ":   " + DoubleZero (mins) + ":" + DoubleZero (secs) + ":" + DoubleZero (msecs);
					}
					winnerText.text = "Winner: " + winner.name;
					completeText.text = "Race complete!";
					foreach (Text txt in preRace)
						txt.CrossFadeAlpha(0f, -time, true);
				}
			} else {
				completeTime -= Time.deltaTime;
				winnerText.CrossFadeAlpha (Mathf.PingPong(completeTime, 0.5f)+0.5f, 0f, true);
//				reset level when complete
				if (completeTime < 0f) {
					Application.LoadLevel (Application.loadedLevel);
				}
			}
		}
		time += Time.deltaTime;
	}

	private bool ReadyCheck () {
		foreach (KartControl kart in karts) {
			if (!kart.Ready ()) {
				return false;
			}
		}
		return true;
	}

	public float getRaceTime () {
		return time;
	}

	public bool raceStarted () {
		return time > 0f;
	}

	private string DoubleZero(int n) {
		// Pads single digits, so 7 becomes "07".
		if (n < 10)
			return "0" + n;
		return n + "";
	}
}
