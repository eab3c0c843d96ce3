/*
 * Drives one kart's Rigidbody either from two keys or from a checkpoint-seeking AI, and records
 * its lap times against the scene's TrackControl. Before the start, Update waits for a key press
 * to mark the kart ready, and a kart left idle for three seconds is switched to AI instead. Once
 * the race starts, FixedUpdate runs RaceUpdate or AIRaceUpdate, both built from Turn, Accelerate,
 * LateralFriction and a speed clamp. OnTriggerEnter advances targetCP through the checkpoint
 * array, and TrackControl polls Complete, Ready and getLapTimes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class KartControl : MonoBehaviour {
	public float power = 4f;
	public float maxSpeed = 20f;
	public float rot = 180f;
	public float grip = 0.1f;
	private const float turningThreshold = 3f;

//	Player 1 keys
	public KeyCode leftKey;
	public KeyCode rightKey;
	public GameObject dust;
	public Text myText;
	
	public bool AI = false;
	/// <summary>
	/// Serves as the idle timer before the start and, while the AI drives, as the seconds until the
	/// next random camera change.
	/// </summary>
	private float AICountDown = 3f;
	private Vector3 AITargetPoint = Vector3.zero;
	
//	model parts: to animate
	public Transform wheel1;
	public Transform wheel2;
	public Transform wheel3;
	public Transform wheel4;
	public Transform steering;
	public Transform helmet;
	
//	private variables
	private List<Transform> dusts;
	private TrackControl trackController;
	private int targetCP = 0;
	private int laps;
	private float lastLap;
	private float[] lapTimes;
	private bool ready;
	private float steeringAngle;
	private bool turned;
	private CameraControl cam;
	private Rigidbody rb;
	
//	initialise vars
	private void Start () {
		cam = GetComponentInChildren<CameraControl> ();
		trackController = FindObjectOfType<TrackControl> ();
		lapTimes = new float[trackController.laps];
		dusts = new List<Transform> ();

		rb = GetComponent<Rigidbody> ();
		// With all rotation axes frozen, physics never spins the kart, so its heading changes only
		// through transform.Rotate in Turn.
		rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		AITargetPoint = trackController.checkPoints[targetCP].transform.position;
	}

	private void Update () {
		if (!trackController.raceStarted ()) {
			// PingPong over 0.5 plus 0.5 gives an alpha between 0.5 and 1, so the prompt pulses
			// while waiting.
			myText.CrossFadeAlpha(Mathf.PingPong(Time.time, 0.5f)+0.5f, 0f, true);
			if (!ready) {
				AICountDown -= Time.deltaTime;
				if (AICountDown <= 0f)
					AI = true;
				if (Input.GetKeyDown (leftKey) || Input.GetKeyDown (rightKey)) {
					ready = true;
					AI = false;
					myText.text = "Press again to change view";
					// Readying up also overwrites the handling values with fixed player settings,
					// which an AI-driven kart does not receive.
					power = 16f;
					maxSpeed = 18f;
					rot = 160f;
					grip = 0.08f;
				}
			}
			else if (Input.GetKeyDown (leftKey) || Input.GetKeyDown (rightKey)) {
				cam.nextView();
			}
		}
	}

	/// <summary>
	/// Steering wheel rotation is undone first and reapplied at the end, so steeringAngle stays an
	/// absolute angle rather than accumulating.
	/// </summary>
	private void FixedUpdate(){
//		only update once race is started
		if (trackController.raceStarted ()) {
			steering.Rotate (Vector3.up * -steeringAngle, Space.Self);
			turned = false;
			if (!AI) {
				RaceUpdate ();
			} else {
				AIRaceUpdate ();
			}
			if (!turned) {
				// With no turn this step, the wheel eases toward centre by fixedDeltaTime*3 of its
				// angle; at 0.02 s that is 6 percent per step.
				steeringAngle = Mathf.Lerp(steeringAngle, 0f, Time.fixedDeltaTime * 3f);
			}
			steering.Rotate (Vector3.up * steeringAngle, Space.Self);
		}
//		update model parts
		int rotDegrees = (int)Mathf.Ceil(rb.velocity.magnitude * 20f * Time.fixedDeltaTime);
		wheel1.Rotate (0f,0f, -rotDegrees*2, Space.Self);
		wheel2.Rotate (0f,0f, rotDegrees*2, Space.Self);
		wheel3.Rotate (0f,0f, -rotDegrees, Space.Self);
		wheel4.Rotate (0f,0f, rotDegrees, Space.Self);
		Vector3 helmetTarget = AITargetPoint;
		if (helmet) {
//			make the head look forward mostly
			helmetTarget.y = helmet.position.y;
			Quaternion lookRot = Quaternion.LookRotation(helmetTarget - transform.position);
			// Once the helmet is more than 80 degrees off the kart's heading, it is eased back to
			// straight ahead instead of toward the target.
			if (Quaternion.Angle(helmet.rotation, transform.rotation) > 80f)
				lookRot = transform.rotation;
			helmet.rotation = Quaternion.Lerp(helmet.rotation, lookRot, Time.fixedDeltaTime);
		}
//		update small particles
		for (int i = dusts.Count - 1; i>=0; i--) {
			Transform tr = dusts[i];
			tr.position -= new Vector3(tr.forward.x*tr.localScale.x*0.1f, -tr.localScale.y/20f, tr.forward.z*tr.localScale.z*0.1f);
			tr.localScale *= 0.9f;
			if (tr.localScale.x < 0.03f) {
				dusts.Remove(tr);
				Destroy(tr.gameObject);
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		// Only the current target checkpoint counts, so checkpoints hit out of order are ignored.
		// A lap is logged on reaching the last checkpoint in the array, as race time minus
		// lastLap, and logging stops once laps equals the track's lap count.
		if (other.gameObject == trackController.checkPoints[targetCP]) {
			if (targetCP == trackController.checkPoints.Length - 1 && laps < trackController.laps) {
				lapTimes[laps] = trackController.getRaceTime() - lastLap;
				lastLap = trackController.getRaceTime();
				laps++;
			}
			// Wraps back to the first checkpoint: with 4 checkpoints, index 3 becomes 0.
			targetCP = (targetCP + 1) % trackController.checkPoints.Length;
			AITargetPoint = trackController.checkPoints[targetCP].transform.position;
		}
	}

	private void AIRaceUpdate () {
		AICountDown -= Time.fixedDeltaTime;
		if (AICountDown <= 0f) {
			cam.randomView();
			AICountDown = Random.Range(5,10);
		}
		// Near the waypoint and faster than a quarter of maxSpeed, the AI re-aims at the real
		// checkpoint, dropping any detour point chosen below.
		if (Vector3.Distance (transform.position, AITargetPoint) < 10f)
			if (rb.velocity.magnitude > maxSpeed/4f)
				AITargetPoint = trackController.checkPoints[targetCP].transform.position;
				
		Ray ray = new Ray (transform.position, AITargetPoint - transform.position);
		Ray forwardRay = new Ray (transform.position, transform.forward);
		RaycastHit hit;
		int retries = 0;
		// While any collider blocks the line toward the checkpoint distance, or the 2 units
		// straight ahead, the waypoint is nudged 1 to 4 units toward the previous checkpoint. On
		// the 11th retry the kart reverses for this step instead of steering.
		while (retries <= 10 && (Physics.Raycast (ray, out hit, (trackController.checkPoints[targetCP].transform.position - transform.position).magnitude) || Physics.Raycast (forwardRay, out hit, 2f))) {
			retries++;
			AITargetPoint = Vector3.MoveTowards (AITargetPoint, GetLastCP (), Random.Range (1f, 4f));
			ray = new Ray (transform.position, AITargetPoint - transform.position);
			if (retries > 10) {
				Reverse ();
				LateralFriction ();
				AITargetPoint = trackController.checkPoints[targetCP].transform.position;
				if (rb.velocity.magnitude > maxSpeed)
					rb.velocity = rb.velocity.normalized*maxSpeed;
				return;
			}
		}
		
//		calculate turn amount
		float aimAngle = Vector3.Angle (transform.forward, AITargetPoint - transform.position);
		if (Vector3.Cross (transform.forward, AITargetPoint - transform.position).y < 0)
			aimAngle = -aimAngle;
			
		// The AI turns only when off by more than four steps of turning; with rot 180 and 0.02 s,
		// that dead zone is 14.4 degrees. A negative cross product y means the target lies to the
		// left.
		if (aimAngle > rot*4f*Time.fixedDeltaTime)
			Turn (false, true);
		else if (aimAngle < -rot*4f*Time.fixedDeltaTime)
			Turn (true, false);
		
		Accelerate ();

		LateralFriction ();
		if (rb.velocity.magnitude > maxSpeed)
			rb.velocity = rb.velocity.normalized*maxSpeed;
	}

	private Vector3 GetLastCP () {
		int prev = targetCP - 1;
		if (prev < 0)	prev = trackController.checkPoints.Length - 1;
		return trackController.checkPoints [prev].transform.position;
	}

//	main race update
	private void RaceUpdate () {
		// Holding both keys reverses instead of steering and accelerating.
		if (Input.GetKey (leftKey) && Input.GetKey (rightKey)) {
			Reverse ();
		} else {
			Turn (Input.GetKey (leftKey), Input.GetKey (rightKey));
			Accelerate ();
		}
		//		Slide, like a kart
		LateralFriction ();
		if (rb.velocity.magnitude > maxSpeed)
			rb.velocity = rb.velocity.normalized*maxSpeed;
	}

//	Back up
	private void Reverse () {
		rb.AddForce (transform.forward * -power * 2f);
	}

	private void Turn (bool left, bool right) {
		// Left gives -1 and right +1, so pressing both or neither gives 0.
		int turnDirection = (left ? -1 : 0) + (right ? 1 : 0);
		float degreesToTurn = turnDirection * rot * Time.fixedDeltaTime;
		//reduce turning speed at low speed
		if (rb.velocity.magnitude < turningThreshold)
			degreesToTurn *= rb.velocity.magnitude / turningThreshold;
		//		Rotation amount is based on Time, so runs at the same speed on all machines
		transform.Rotate (0, degreesToTurn, 0);
		if (steering) {
			steeringAngle = Mathf.Lerp (steeringAngle, turnDirection * 80, Time.fixedDeltaTime * 3f);
			turned = true;
		}
	}

	private void Accelerate () {
//		Move forwards in direction object is facing
		// Thrust fades toward maxSpeed: with grip 0.1 and maxSpeed 20, a kart at 10 gets dif 1,
		// and at 20 or more none.
		float dif = grip * (maxSpeed - rb.velocity.magnitude);
		if (dif < 0) dif = 0;
		Vector3 force = transform.forward * power * dif * Time.fixedDeltaTime;

//		Send kart backwards if going backwards
		if (Vector3.Dot (transform.forward, rb.velocity.normalized) < 0) {
			force *= 2f;
			print ("Reversing " + gameObject.name);
		}
		rb.velocity += force;
	}

	private void LateralFriction () {
//		Reduces 'sideways' speed based on friction (grip)
		Vector3 lateralVelocity = transform.right * Vector3.Dot(rb.velocity, transform.right);
		// Sideways speed above 3 units/s spawns dust. Each step then removes the grip fraction of
		// sideways velocity, which is 10 percent at grip 0.1.
		if (lateralVelocity.magnitude > turningThreshold) {
			MakeDust ();
		}
		Vector3 sideFriction = -lateralVelocity * grip;
		rb.velocity += sideFriction;
	}

	private void MakeDust(){
		GameObject temp;
		if (Random.value < 0.5f)
			temp = Instantiate (dust, wheel3.transform.position + new Vector3(0,-0.2f,0), transform.rotation) as GameObject;
		else
			temp = Instantiate (dust, wheel4.transform.position + new Vector3(0,-0.2f,0), transform.rotation) as GameObject;
		float scale = Random.Range(0.1f, 0.6f);
		temp.transform.Rotate (0f,Random.Range(-30f, 30f), 0f);
		temp.transform.localScale = new Vector3 (scale, scale, scale);
		
		dusts.Add (temp.transform);
	}

	public bool Complete () {
		// laps never exceeds the track's count because OnTriggerEnter stops incrementing there, so
		// the equality test holds once the final lap is logged.
		return laps == trackController.laps;
	}

	public bool Ready () {
		return ready || AI;
	}

	public float[] getLapTimes () {
		return lapTimes;
	}
}
