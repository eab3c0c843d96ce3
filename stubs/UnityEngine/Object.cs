// A plain stand-in for the Unity engine: objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public string name { get; set; }

		public static implicit operator bool (Object o) {
			return o is not null && !o.destroyed;
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject (source.name + "(Clone)");
			// Only the root's components are copied, field by field with MemberwiseClone, and
			// children are left behind; Unity's Instantiate also clones every child object.
			foreach (Component c in source.components.Skip (1)) {
				Component clone = (Component)c.MemberwiseClone ();
				if (clone is MonoBehaviour b) {
					b.started = false;
					b.routines = new List<IEnumerator> ();
				}
				clone.gameObject = copy;
				copy.components.Add (clone);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			return copy;
		}

		/// <summary>
		/// Destroy takes effect at once here, removing the object from Engine.objects; Unity delays
		/// destruction until after the current Update loop.
		/// </summary>
		public static void Destroy (Object obj) {
			if (obj is GameObject g) {
				foreach (Transform child in g.transform.children)
					Destroy (child.gameObject);
				foreach (Component c in g.components)
					c.destroyed = true;
				Engine.objects.Remove (g);
			}
			obj.destroyed = true;
		}

		public static void DestroyImmediate (Object obj) {
			Destroy (obj);
		}

		public static void DontDestroyOnLoad (Object target) {
			((GameObject)target).kept = true;
		}

		public static T FindObjectOfType<T> () where T : Object {
			return FindObjectsOfType<T> ().FirstOrDefault ();
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			return Engine.objects.SelectMany (g => g.components).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool kept;
		public Transform transform { get; }

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new () {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> () {
			T found = GetComponent<T> ();
			foreach (Transform child in transform.children)
				if (found == null)
					found = child.GetComponentInChildren<T> ();
			return found;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
		internal List<IEnumerator> routines = new List<IEnumerator> ();

		public void StartCoroutine (string methodName) {
			IEnumerator routine = (IEnumerator)Engine.Method (GetType (), methodName).Invoke (this, null);
			if (routine.MoveNext ())
				routines.Add (routine);
		}

		public static void print (object message) {
			Console.WriteLine (message);
		}
	}

	public class RequireComponent : Attribute {
		/// <summary>
		/// The attribute does nothing here; Unity adds the required component when the marked one
		/// is added.
		/// </summary>
		public RequireComponent (Type requiredComponent) {
		}
	}

	public enum Space { World, Self }

	public class Transform : Component {
		private Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);

		internal Transform[] children {
			get { return Engine.objects.Select (g => g.transform).Where (t => t.parentTransform == this).ToArray (); }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform = value;
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * new Vector3 (0f, 0f, 1f); } }
		public Vector3 right { get { return rotation * new Vector3 (1f, 0f, 0f); } }

		public void Rotate (Vector3 eulers, Space relativeTo) {
			if (relativeTo == Space.Self)
				localRotation = localRotation * Quaternion.Euler (eulers);
			else
				rotation = Quaternion.Euler (eulers) * rotation;
		}

		public void Rotate (float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) {
			Rotate (new Vector3 (xAngle, yAngle, zAngle), relativeTo);
		}

		public void Translate (float x, float y, float z) {
			position += rotation * new Vector3 (x, y, z);
		}

		public void LookAt (Transform target) {
			rotation = Quaternion.LookRotation (target.position - position);
		}
	}
}
