// A plain stand-in for the Unity engine: bodies move by their velocity and boxes answer rays and
// trigger entries; there is no gravity and no collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotationX = 1, FreezeRotationY = 2, FreezeRotationZ = 4 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public RigidbodyConstraints constraints;
		internal HashSet<Collider> inside = new HashSet<Collider> ();

		public void AddForce (Vector3 force) {
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		public Vector3 size = new Vector3 (1f, 1f, 1f);

		internal bool Contains (Vector3 point) {
			Vector3 d = point - transform.position;
			return Math.Abs (d.x) <= size.x / 2f && Math.Abs (d.y) <= size.y / 2f && Math.Abs (d.z) <= size.z / 2f;
		}

		internal float Distance (Ray ray) {
			float near = 0f, far = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++) {
				float origin = ray.origin[axis] - transform.position[axis], direction = ray.direction[axis], half = size[axis] / 2f;
				if (Math.Abs (direction) < 1e-6f) {
					if (Math.Abs (origin) > half)
						return float.PositiveInfinity;
					continue;
				}
				float t1 = (-half - origin) / direction, t2 = (half - origin) / direction;
				near = Math.Max (near, Math.Min (t1, t2));
				far = Math.Min (far, Math.Max (t1, t2));
			}
			return near <= far ? near : float.PositiveInfinity;
		}
	}

	public struct Ray {
		internal Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit {
	}

	public static class Physics {
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			// hitInfo stays empty here; Unity fills in the hit point, normal, distance and
			// collider.
			hitInfo = new RaycastHit ();
			return Object.FindObjectsOfType<Collider> ().Any (c => !c.isTrigger && !c.Contains (ray.origin) && c.Distance (ray) <= maxDistance);
		}

		internal static void Step () {
			Collider[] triggers = Object.FindObjectsOfType<Collider> ().Where (c => c.isTrigger).ToArray ();
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody> ()) {
				body.transform.position += body.velocity * Time.fixedDeltaTime;
				foreach (Collider trigger in triggers) {
					// Only the moving body's behaviours get OnTriggerEnter here; Unity also sends
					// it to the trigger's own object.
					if (!trigger.Contains (body.transform.position))
						body.inside.Remove (trigger);
					else if (body.inside.Add (trigger))
						foreach (MonoBehaviour b in body.gameObject.components.OfType<MonoBehaviour> ().ToArray ())
							Engine.Send (b, "OnTriggerEnter", trigger);
				}
			}
		}
	}
}
