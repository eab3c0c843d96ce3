/*
 * Places the camera every frame in one of five view modes, relative to the transform that was its
 * parent at Start. LateUpdate dispatches on currentView to a placement method. The two chase views
 * reparent the camera under the target and set local offsets, while the three overhead views
 * detach it, set a world offset and LookAt the target. nextView cycles the modes in enum order and
 * randomView picks any of them; either change takes effect on the next LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraControl : MonoBehaviour {
	public enum View{Shoulder, FirstPerson, Iso, Pers, Far}
	private Transform target;
	private Camera cam;
	public View currentView = View.Iso;
	private View[] list = {View.Shoulder, View.FirstPerson, View.Iso, View.Pers, View.Far};

	// Use this for initialization
	private void Start () {
		cam = GetComponent<Camera> ();
		// The target is captured once here because the overhead views set the parent to null, and
		// the chase views rely on this cached reference to reattach.
		target = this.transform.parent;
	}
	
	// Update is called once per frame
	private void LateUpdate () {
		switch (currentView) {
			case View.Shoulder:
				doShoulder();
				break;
			case View.FirstPerson:
				doFirstPerson();
				break;
			case View.Iso:
				doIso();
				break;
			case View.Pers:
				doPers();
				break;
			case View.Far:
				doFar();
				break;
			default:
				break;
		}
	}

	public void nextView(){
		switch (currentView) {
			case View.Shoulder:
				currentView = View.FirstPerson;
			break;
			case View.FirstPerson:
				currentView = View.Iso;
			break;
			case View.Iso:
				currentView = View.Pers;
			break;
			case View.Pers:
				currentView = View.Far;
			break;
			case View.Far:
				currentView = View.Shoulder;
			break;
			default:
			break;
		}
	}

	public void randomView(){
		// Random.Range with int arguments excludes the upper bound, so indices 0 to 4 are all
		// reachable and each mode is equally likely.
		currentView = list[Random.Range(0, list.Length)];
	}

	private void doIso() {
		this.transform.parent = null;
		this.transform.position = target.position + new Vector3 (9.8f, 15f, 26f);
		this.transform.LookAt (target);
		cam.orthographic = true;
		cam.orthographicSize = 5f;
	}

	private void doFar() {
		this.transform.parent = null;
		this.transform.position = target.position + new Vector3 (14.3f, 19.7f, -16.1f);
		this.transform.LookAt (target);
		cam.orthographic = true;
		cam.orthographicSize = 8f;
	}

	private void doPers() {
		this.transform.parent = null;
		this.transform.position = target.position + new Vector3 (8.5f, 11.8f, -10f);
		this.transform.LookAt (target);
		cam.orthographic = false;
		cam.fieldOfView = 30f;
	}

	private void doShoulder() {
		this.transform.parent = target;
		this.transform.localPosition = new Vector3 (0f, 3.6f, -5.6f);
		this.transform.localRotation = Quaternion.Euler (new Vector3 (30f, 0f, 0f));
		cam.orthographic = false;
		cam.fieldOfView = 60f;
	}

	private void doFirstPerson() {
		this.transform.parent = target;
		this.transform.localPosition = new Vector3 (0f, 0.55f, -0.3f);
		this.transform.localRotation = Quaternion.Euler (new Vector3 (5f, 0f, 0f));
		cam.orthographic = false;
		cam.fieldOfView = 60f;
	}
}
