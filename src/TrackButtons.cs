/*
 * Loads the scene named by trackName when this object's collider is clicked.
 */
using UnityEngine;

public class TrackButtons : MonoBehaviour {
	public string trackName;

	void OnMouseDown(){
		Application.LoadLevel (trackName);
	}
}
