// A plain stand-in for the Unity engine: vectors, rotations and the maths helpers the game calls.
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3 (0f, 1f, 0f); } }
		public float magnitude { get { return (float)Math.Sqrt (Dot (this, this)); } }
		public Vector3 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }
		internal float this[int axis] { get { return axis == 0 ? x : axis == 1 ? y : z; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }

		public static float Distance (Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		public static float Dot (Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Angle (Vector3 from, Vector3 to) {
			// A zero vector gives 90 here, because normalized returns zero and the arc cosine of 0
			// is 90 degrees; Unity's Vector3.Angle returns 0 for it.
			float cos = Math.Clamp (Dot (from.normalized, to.normalized), -1f, 1f);
			return (float)(Math.Acos (cos) * 180.0 / Math.PI);
		}

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 toTarget = target - current;
			if (toTarget.magnitude <= maxDistanceDelta)
				return target;
			return current + toTarget.normalized * maxDistanceDelta;
		}

		public override string ToString () {
			return string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion {
		internal float x, y, z, w;

		internal Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		internal static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		internal static Quaternion Inverse (Quaternion q) {
			return new Quaternion (-q.x, -q.y, -q.z, q.w);
		}

		static Quaternion AxisAngle (Vector3 axis, float degrees) {
			double half = degrees * Math.PI / 360.0;
			Vector3 v = axis * (float)Math.Sin (half);
			return new Quaternion (v.x, v.y, v.z, (float)Math.Cos (half));
		}

		// Z first, then X, then Y, as the engine applies Euler angles.
		public static Quaternion Euler (Vector3 euler) {
			return AxisAngle (Vector3.up, euler.y) * AxisAngle (new Vector3 (1f, 0f, 0f), euler.x) * AxisAngle (new Vector3 (0f, 0f, 1f), euler.z);
		}

		public static Quaternion LookRotation (Vector3 forward) {
			Vector3 f = forward.normalized;
			double pitch = -Math.Asin (Math.Clamp (f.y, -1f, 1f)), yaw = Math.Atan2 (f.x, f.z);
			return Euler (new Vector3 ((float)(pitch * 180.0 / Math.PI), (float)(yaw * 180.0 / Math.PI), 0f));
		}

		static float Dot (Quaternion a, Quaternion b) {
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static float Angle (Quaternion a, Quaternion b) {
			float dot = Math.Min (Math.Abs (Dot (a, b)), 1f);
			return (float)(2.0 * Math.Acos (dot) * 180.0 / Math.PI);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Math.Clamp (t, 0f, 1f);
			float sign = Dot (a, b) < 0f ? -1f : 1f;
			Quaternion q = new Quaternion (a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float length = (float)Math.Sqrt (Dot (q, q));
			return new Quaternion (q.x / length, q.y / length, q.z / length, q.w / length);
		}
	}

	public static class Mathf {
		public static float PingPong (float t, float length) {
			// A negative t stays negative after %, so PingPong(-1, 3) gives -1 here; Unity wraps t
			// into range first and gives 1.
			t %= length * 2f;
			return length - Math.Abs (t - length);
		}

		public static float Ceil (float f) {
			return (float)Math.Ceiling (f);
		}

		public static float Abs (float f) {
			return Math.Abs (f);
		}

		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Math.Clamp (t, 0f, 1f);
		}
	}

	public static class Random {
		internal static System.Random generator;

		public static int Range (int min, int max) {
			return generator.Next (min, max);
		}

		public static float Range (float min, float max) {
			// NextDouble stays below 1, so max itself never comes back here; Unity's float Range
			// can return max.
			return min + (max - min) * value;
		}

		public static float value { get { return (float)generator.NextDouble (); } }
	}
}
