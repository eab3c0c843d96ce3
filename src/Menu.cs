/*
 * Title screen that hides a tint and a title image, fades them in, pulses a prompt and loads
 * "Menu2" on a left click. FadeTitle counts a timer down from 2 seconds before starting the fades.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
	public Text click;
	public RawImage fade;
	public RawImage title;

	private void Start(){
		fade.CrossFadeAlpha (0f, 0f, true);
		title.CrossFadeAlpha (0f, 0f, true);
		StartCoroutine ("FadeTitle");
	}

	private void Update () {
		click.CrossFadeAlpha (Mathf.PingPong(Time.time, 0.5f)+0.5f, 0f, true);
		if (Input.GetMouseButtonDown (0)) {
			Application.LoadLevel ("Menu2");
		}
	}

	private IEnumerator FadeTitle () {
		float counter = 2f;
		while (counter > 0.1f) {
			counter -= Time.deltaTime;
			yield return null;
		}
		fade.CrossFadeAlpha (0.35f, 0.5f, true);
		// The counter is already at most 0.1 here, so this wait ends at once and the title starts
		// fading in the same frame as the tint.
		while (counter > 1f) {
			counter -= Time.deltaTime;
			yield return null;
		}
		title.CrossFadeAlpha (1f, 0.5f, true);
	}
}
