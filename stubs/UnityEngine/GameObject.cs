// Stand-in for Unity's GameObject (no engine here): components, the active state along the
// Transform hierarchy (Awake, OnEnable and OnDisable sent as Unity sends them), Find and SendMessage.
// A placeholder (an object the editor would have wired, or a prefab) answers GetComponent<T>() with a
// blank T added to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		internal bool dontDestroyOnLoad;
		internal bool isPlaceholder;
		/// <summary>A prefab asset (Resources, asset bundles): outside the scene, never active in it.</summary>
		internal bool isAsset;
		internal int placeholderDepth;
		Transform trans;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			trans = new Transform();
			trans.Attach(this);
			components.Add(trans);
			Engine.Register(this);
			if (componentTypes != null) foreach (Type t in componentTypes) AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws when a tag that is
		/// not defined in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer in this stub, while Unity accepts only 0 to 31 and
		/// reports an error for other values.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !isAsset && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// A tag that is not defined simply compares unequal in this stub, whereas Unity reports
		/// that the tag is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, before);
		}

		internal void SetActiveSilently(bool value) { active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, null); }
		internal Component AddComponent(Type type, Action<Component> beforeAwake)
		{
			if (type == typeof(Transform)) return trans;
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			beforeAwake?.Invoke(c);
			Engine.ComponentAdded(c);
			return c;
		}

		internal int IndexOfComponent(Component c) { return components.IndexOf(c); }
		internal Component GetComponentAt(int i) { return i >= 0 && i < components.Count ? components[i] : null; }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			// On a placeholder, a missing component is created blank and returned in this stub,
			// where Unity would return null; an ordinary object gives null, as in Unity.
			return isPlaceholder ? Engine.AddBlank(this, type) : null;
		}
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component found = Descendants(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
			// A placeholder follows the same rule here: it gives a blank component where Unity
			// would return null.
			return found ?? (isPlaceholder ? Engine.AddBlank(this, type) : null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = trans; t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return isPlaceholder ? Engine.AddBlank(this, type) : null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = trans; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
			return list.ToArray();
		}

		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in trans.children.ToArray())
				foreach (GameObject g in child.gameObject.Descendants(includeInactive)) yield return g;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed) received |= Engine.CallMessage(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored, so this stub never reports a missing receiver,
			// while Unity with RequireReceiver reports an error when no object in the hierarchy
			// receives the message.
			foreach (GameObject g in Descendants(false).ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.Live.ToArray()) {
				if (!go.activeInHierarchy || go.destroyed) continue;
				if (!name.Contains("/") ? go.name == name : name.StartsWith("/") ? go.transform.GetPath() == name.Substring(1) : ("/" + go.transform.GetPath()).EndsWith("/" + name)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return Engine.Live.FirstOrDefault(g => g.activeInHierarchy && !g.destroyed && g.tag == tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
