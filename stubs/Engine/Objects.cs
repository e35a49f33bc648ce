// Stand-in for the Unity engine (UnityEngine): objects, components, messages and coroutines,
// run by StandIn.Player in place of the Unity player. Only the members the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Only a GameObject is destroyed here, and at once. Passing a component does nothing in
		/// this stub, whereas Unity removes the component and destroys things at the end of the
		/// frame.
		/// </summary>
		public static void Destroy(Object o) {
			var go = o as GameObject;
			if (Alive(go)) go.DestroyTree();
		}

		public static void DontDestroyOnLoad(Object o) {
			var go = o as GameObject ?? ((Component)o).gameObject;
			go.keep = true;
		}

		public static Object FindObjectOfType(Type type) {
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// This stub searches only components. Asking for GameObject gives an empty array, where
		/// Unity returns the active GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Component>();
			foreach (var go in Player.objects)
				if (go.activeInHierarchy) found.AddRange(go.components.FindAll(type.IsInstanceOfType));
			var result = Array.CreateInstance(type, found.Count);
			((ICollection)found).CopyTo(result, 0);
			return (Object[])result;
		}

		/// Copies the object's whole GameObject tree; references inside the tree point at the copies.
		public static Object Instantiate(Object original) {
			var go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = Copy(go, map);
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			copy.name = go.name + "(Clone)";
			copy.SetActive(go.activeSelf);
			return map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<Object, Object> map) {
			var dst = new GameObject(src.name, false);
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = dst.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in src.transform) {
				var copy = Copy(child.gameObject, map);
				copy.transform.parent = dst.transform;
				copy.active = child.gameObject.activeSelf;
			}
			return dst;
		}

		// Unity copies the serialized fields: public and not [NonSerialized].
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			foreach (var f in src.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.IsNotSerialized || f.IsInitOnly) continue;
				object v = f.GetValue(src);
				// An array whose elements are not engine objects, like any other reference that is
				// not an engine object, is shared with the original in this stub, while Unity
				// gives the clone its own copy.
				var array = v as Array;
				if (v is Object) {
					v = Remap((Object)v, map);
				} else if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) {
					array = (Array)array.Clone();
					for (int i = 0; i < array.Length; i++) array.SetValue(Remap((Object)array.GetValue(i), map), i);
					v = array;
				}
				f.SetValue(dst, v);
			}
			if (src is Behaviour) ((Behaviour)dst).isEnabled = ((Behaviour)src).isEnabled;
		}

		static Object Remap(Object o, Dictionary<Object, Object> map) {
			Object copy;
			return !ReferenceEquals(o, null) && map.TryGetValue(o, out copy) ? copy : o;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep;
		readonly bool asset;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool active) {
			this.name = name;
			this.active = active;
			// Objects built for Resources are prefabs: outside the scene, never run.
			asset = Player.loadingAsset;
			if (!asset) Player.objects.Add(this);
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Switch(!was);
		}

		// Awake and OnEnable on switching on; OnDisable and the end of coroutines on switching off.
		void Switch(bool on) {
			foreach (var c in components.ToArray()) {
				if (on) c.Wake();
				var b = c as Behaviour;
				if (b != null && b.enabled) Player.Call(b, on ? "OnEnable" : "OnDisable");
				if (!on) Player.StopAll(c);
			}
			foreach (Transform child in transform)
				if (child.gameObject.active) child.gameObject.Switch(on);
		}

		internal void DestroyTree() {
			if (activeInHierarchy) Switch(false);
			destroyed = true;
			foreach (var c in components) c.destroyed = true;
			Player.objects.Remove(this);
			if (transform.parent != null) transform.parent.children.Remove(transform);
			foreach (Transform child in transform) child.gameObject.DestroyTree();
		}

		public T AddComponent<T>() where T : Component {
			return (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
		}

		internal Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) {
				c.Wake();
				if (c is Behaviour && ((Behaviour)c).enabled) Player.Call(c, "OnEnable");
			}
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)components.Find(c => c is T);
		}

		public Component GetComponent(string type) {
			return components.Find(c => c.GetType().Name == type);
		}

		public T GetComponentInChildren<T>() where T : Component {
			var all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component {
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components)
				if (c is T) found.Add((T)c);
			foreach (Transform child in transform) child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string method) {
			foreach (var c in components.ToArray()) Player.Call(c, method);
		}
	}

	public class Component : Object {
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		internal void Wake() {
			if (awoken) return;
			awoken = true;
			Player.Call(this, "Awake");
		}
	}

	public class Transform : Component, IEnumerable {
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;

		// Rotation and scale are left out of world positions.
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// As in Unity, a new parent keeps the world position.
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 world = position;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject.activeInHierarchy) Player.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public static void print(object message) { Console.WriteLine(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value) {
			var m = Player.Find(GetType(), method);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Player.StartCoroutine(this, routine, method);
		}
		public void StopCoroutine(string method) { Player.StopCoroutines(this, method); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator routine;
		internal bool done;
		internal Coroutine child;
		internal int resumeFrame;
		internal double resumeTime;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		/// <summary>
		/// The menu name is ignored here. Unity files the script under that name in the Add
		/// Component menu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}
}
