// Stand-in for the Unity engine (see README): objects, game objects, components, transforms and
// the cloning of prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		/// <summary>
		/// A destroyed object equals null.
		/// </summary>
		public static bool operator ==(Object a, Object b) {
			if (!a || !b)
				return !a && !b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		/// <summary>
		/// Takes effect at the end of the frame; a game object goes with its children.
		/// </summary>
		public static void Destroy(Object o) {
			if (o)
				Engine.destroyQueue.Add(o);
		}

		public static Object FindObjectOfType(Type type) {
			return Engine.All<Component>().Find(c => type.IsInstanceOfType(c));
		}

		/// <summary>
		/// Clones the original's whole game object into the scene, pointing references inside its
		/// hierarchy at the clone's counterparts, and returns the counterpart of original.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			GameObject clone = source.Clone(null, clones);
			foreach (KeyValuePair<Object, Object> pair in clones)
				if (pair.Key is Component)
					CopyFields((Component)pair.Key, (Component)pair.Value, clones);
			foreach (KeyValuePair<Object, Object> pair in clones)
				if (pair.Value is Component)
					Engine.Attach((Component)pair.Value);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clones[original];
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> clones) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				// The scripts' private state starts fresh, as deserialised objects do.
				BindingFlags which = BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public;
				if (t.Assembly == typeof(Object).Assembly)
					which |= BindingFlags.NonPublic;
				foreach (FieldInfo f in t.GetFields(which))
					if (!f.IsNotSerialized)
						f.SetValue(to, Remap(f.GetValue(from), clones));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> clones) {
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
				return clones.ContainsKey(o) ? clones[o] : o;
			Array array = value as Array;
			if (array == null)
				return value;
			array = (Array)array.Clone();
			for (int i = 0; i < array.Length; i++)
				array.SetValue(Remap(array.GetValue(i), clones), i);
			return array;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		/// <summary>
		/// Host side: a prefab and its children take no part in frames; only their clones do.
		/// </summary>
		public bool prefab;
		public Transform transform;
		internal bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) : this(name, true) {
		}

		GameObject(string name, bool withTransform) {
			this.name = name;
			Engine.objects.Add(this);
			if (withTransform)
				transform = AddComponent<Transform>();
		}

		internal bool InScene {
			get { return !destroyed && !prefab && (transform.parent == null || transform.parent.gameObject.InScene); }
		}

		public bool active {
			get { return activeSelf; }
			set { activeSelf = value; }
		}

		public void SetActiveRecursively(bool state) {
			activeSelf = state;
			foreach (Transform child in transform.children)
				child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Engine.Attach(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// Any tag string is accepted here, and an unknown one gives an empty array, unlike
			// Unity, which throws for a tag that is not defined.
			return Engine.objects.FindAll(g => g.tag == tag && g.InScene && g.active).ToArray();
		}

		/// <summary>
		/// Calls the named method, with arg, on each of this object's behaviours that has it.
		/// </summary>
		public void SendMessage(string method, object arg) {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					Engine.Call((MonoBehaviour)c, method, arg);
		}

		internal GameObject Clone(Transform parent, Dictionary<Object, Object> clones) {
			GameObject g = new GameObject(name, false);
			g.tag = tag;
			g.activeSelf = activeSelf;
			clones[this] = g;
			foreach (Component c in components) {
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObject = g;
				g.components.Add(copy);
				clones[c] = copy;
			}
			g.transform = (Transform)clones[transform];
			g.transform.parent = parent;
			foreach (Transform child in transform.children)
				g.transform.children.Add(child.gameObject.Clone(g.transform, clones).transform);
			return g;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return gameObject.GetComponent(type);
		}

		public Component GetComponentInChildren(Type type) {
			Component c = GetComponent(type);
			foreach (Transform child in transform.children)
				if (c == null)
					c = child.GetComponentInChildren(type);
			return c;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) {
			Engine.StartCoroutine(this, routine);
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}

	/// <summary>
	/// A world position and rotation; a parent links a child without moving it.
	/// </summary>
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// Host side.
		/// </summary>
		public Transform parent {
			get { return parentLink; }
			set {
				// Setting a new parent leaves this transform in the old parent's children list,
				// unlike Unity, where a transform is a child of its current parent only.
				parentLink = value;
				if (value != null && !value.children.Contains(this))
					value.children.Add(this);
			}
		}
		[NonSerialized] Transform parentLink;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Gets and sets the same world angles as eulerAngles, unlike Unity, where local angles are
		/// relative to the parent.
		/// </summary>
		public Vector3 localEulerAngles {
			get { return eulerAngles; }
			set { eulerAngles = value; }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix {
			get { return new Matrix4x4 { rotation = rotation, position = position }; }
		}

		public void Rotate(float x, float y, float z) {
			rotation = rotation * Quaternion.Euler(x, y, z);
		}

		public void LookAt(Vector3 target) {
			if ((target - position).sqrMagnitude > 0)
				rotation = Quaternion.LookRotation(target - position);
		}
	}
}
