/*
 * Keeps one music object alive across scene loads; any later copy destroys itself at Start, and M
 * flips the global volume.
 */
using UnityEngine;

public class Music : MonoBehaviour {
	private static Music instance;
	
	private void Start () {
		if (instance) {
			DestroyImmediate (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (this.gameObject);
	}

	private void Update () {
		if (Input.GetKeyDown (KeyCode.M))
			AudioListener.volume = 1f - AudioListener.volume;
	}
}
