// Stand-in for Unity's engine runtime (UnityEngine): GameObject and Component.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true;
		internal bool activeInHierarchyRaw;
		internal bool dontDestroyOnLoad;
		/// <summary>Set on the blank placeholder roots that Engine.FillReferences makes (they survive level loads).</summary>
		internal bool isAsset;
		internal int placeholderDepth;

		/// <summary>A blank stand-in for a scene object or prefab that was not built: GetComponent on it adds the component asked for.</summary>
		public bool isPlaceholder;
		/// <summary>
		/// Any string can be stored in this public field. Unity's tag setter throws when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
			RefreshActive(true);
		}
		internal GameObject(string name, bool activate)
		{
			this.name = name;
			var t = new Transform();
			t.Attach(this);
			components.Add(t);
			Engine.objects.Add(this);
			if (activate) RefreshActive(true);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeSelfRaw; } }
		public bool activeInHierarchy { get { return activeInHierarchyRaw; } }

		public void SetActive(bool value)
		{
			// A destroyed object ignores the call here. In Unity, calling a method on a destroyed
			// GameObject throws MissingReferenceException.
			if (destroyed || activeSelfRaw == value) return;
			activeSelfRaw = value;
			RefreshActive(false);
		}

		/// <summary>Recomputes activeInHierarchy for this subtree, then runs Awake/OnEnable/OnDisable as it changed
		/// (as Unity, the whole subtree counts as active before the first Awake runs).</summary>
		internal void RefreshActive(bool force)
		{
			var changed = new List<GameObject>();
			MarkActive(force, changed);
			foreach (GameObject g in changed)
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour b && !b.destroyed && b.gameObject == g) b.RefreshState();
		}

		void MarkActive(bool force, List<GameObject> changed)
		{
			Transform p = transform.parent;
			bool now = activeSelfRaw && !destroyed && (p == null || p.gameObject.activeInHierarchyRaw);
			if (now == activeInHierarchyRaw && !force) return;
			activeInHierarchyRaw = now;
			if (!now) Engine.StopCoroutines(this);
			changed.Add(this);
			foreach (Transform child in transform.children.ToArray())
				if (!child.destroyed) child.gameObject.MarkActive(force, changed);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return AddComponent(componentType, -1); }
		/// <summary>With fillDepth >= 0 the new component's references are filled (Engine.FillReferences) before its Awake, as a prefab's are.</summary>
		Component AddComponent(Type componentType, int fillDepth)
		{
			if (componentType == typeof(Transform)) return transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponentRaw(req) == null && !req.IsAbstract) AddComponent(req, fillDepth);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			if (fillDepth >= 0) Engine.FillReferences(c, fillDepth);
			if (c is Behaviour b) b.RefreshState();
			return c;
		}

		internal Component GetComponentRaw(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>On a placeholder, a missing concrete component is added blank (and filled) rather than answered null.</summary>
		internal Component PlaceholderComponent(Type type)
		{
			if (!isPlaceholder || destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
				return null;
			return AddComponent(type, placeholderDepth + 1);
		}

		public Component GetComponent(Type type) { return GetComponentRaw(type) ?? PlaceholderComponent(type); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }

		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (destroyed || (!includeInactive && !activeInHierarchyRaw)) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			// On a placeholder, inactive children are searched as well. If nothing is found, the
			// component is added to the placeholder itself, where Unity would return null.
			foreach (GameObject g in Tree(includeInactive || isPlaceholder))
			{
				Component c = g.GetComponentRaw(type);
				if (c != null) return c;
			}
			return PlaceholderComponent(type);
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		internal IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchyRaw) yield return t.gameObject;
		}
		public Component GetComponentInParent(Type type) { return Ancestors(false).Select(g => g.GetComponentRaw(type)).FirstOrDefault(c => c != null); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) received |= Engine.Message(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			// The options argument is ignored, and each object is sent DontRequireReceiver, so no
			// error is logged. In Unity, RequireReceiver logs an error when no behaviour in the
			// tree has the method.
			foreach (GameObject g in Tree(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			// As in BroadcastMessage, options are ignored and a missing receiver is never
			// reported. Unity logs an error under RequireReceiver.
			foreach (GameObject g in Ancestors(false).ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// This is a plain string comparison. Unity's CompareTag logs an error when the tag is not
		/// defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// ---- find ----
		/// <summary>An active GameObject by name, or by path "a/b/c" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/', 2);
				foreach (GameObject root in Engine.objects.ToArray())
					if (root.activeInHierarchyRaw && root.transform.parent == null && root.name == parts[0])
					{
						Transform t = root.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchyRaw) return t.gameObject;
					}
				return null;
			}
			return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchyRaw && g.name == name);
		}

		// ---- engine internals ----
		/// <summary>Mirrors this tree (objects and blank components) without running any callback; map gets original -> copy.</summary>
		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var copy = new GameObject(name, false) { activeSelfRaw = activeSelfRaw, isPlaceholder = isPlaceholder, placeholderDepth = placeholderDepth, tag = tag, layer = layer, hideFlags = hideFlags };
			map[this] = copy;
			Transform t = transform, ct = copy.transform;
			map[t] = ct;
			ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Attach(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in t.children)
			{
				if (child.destroyed) continue;
				GameObject cg = child.gameObject.CloneTree(map);
				cg.transform.parentRaw = ct;
				ct.children.Add(cg.transform);
			}
			return copy;
		}

		internal void DestroyTree()
		{
			if (destroyed) return;
			bool wasActive = activeInHierarchyRaw;
			// OnDisable for the whole tree first, then OnDestroy.
			foreach (GameObject g in Tree(true).ToArray()) { g.activeInHierarchyRaw = false; }
			if (wasActive)
				foreach (GameObject g in Tree(true).ToArray())
				{
					Engine.StopCoroutines(g);
					foreach (Component c in g.components.ToArray()) if (c is Behaviour b) b.RefreshState();
				}
			foreach (GameObject g in Tree(true).ToArray())
			{
				foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Engine.Call(mb, "OnDestroy");
			}
			foreach (GameObject g in Tree(true).ToArray())
			{
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				Engine.RemoveRef(Engine.objects, g);
				Engine.StopCoroutines(g);
			}
			Transform p = transform.parent;
			if (p != null) Engine.RemoveRef(p.children, transform);
		}
	}

	public class Component : Object
	{
		GameObject owner;
		internal void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return owner.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return owner.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return owner.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }

		internal void DestroyComponent()
		{
			// Destroying a Transform is silently ignored here. Unity logs an error that tells the
			// caller to destroy the GameObject instead.
			if (destroyed || this is Transform) return;
			if (this is Behaviour b)
			{
				destroyed = true;
				b.RefreshState();
				if (b is MonoBehaviour mb)
				{
					Engine.StopCoroutines(mb);
					if (mb.awoken) Engine.Call(mb, "OnDestroy");
				}
			}
			destroyed = true;
			Engine.RemoveRef(owner.components, this);
		}
	}
}
