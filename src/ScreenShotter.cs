/*
 * A free-flying camera. Mouse X yaws around the world up axis so the horizon stays level, Mouse Y
 * pitches locally, the move axes travel at 10 units/s, and S saves a timestamped PNG.
 */
using UnityEngine;

public class ScreenShotter : MonoBehaviour {
	void Start(){
		Cursor.lockState = CursorLockMode.Locked;
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.S)) {
			string fileName = string.Format("screen_{0}.png", System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
            Application.CaptureScreenshot (fileName);
		}

		transform.Rotate (0f, Input.GetAxisRaw ("Mouse X"), 0f, Space.World);
		transform.Rotate (-Input.GetAxisRaw ("Mouse Y"), 0f, 0f);
		transform.Translate (Input.GetAxis ("Horizontal") * Time.deltaTime * 10f, 0f, Input.GetAxis ("Vertical") * Time.deltaTime * 10f);
	}
}
