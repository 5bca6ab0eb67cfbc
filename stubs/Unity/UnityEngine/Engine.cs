// Stand-in for Unity's engine runtime (UnityEngine): the frame loop, scenes, placeholders (Engine) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: the Player (or a test) drives frames, scenes and application events through here.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<KeyValuePair<AsyncOperation, int>> pendingLoads = new List<KeyValuePair<AsyncOperation, int>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Maximum depth of placeholder chains that FillReferences builds.</summary>
		internal const int PlaceholderDepth = 3;

		/// <summary>True once the game called Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs that many frames of dt seconds each: Start, FixedUpdate, Update, coroutines, Invoke, animation events, LateUpdate, end-of-frame coroutines, pending Destroy.</summary>
		public static void RunFrames(int frames, float dt)
		{
			for (int i = 0; i < frames; i++) Frame(dt);
		}

		/// <summary>Registers the builder that Application.LoadLevel(index) runs to create the scene's objects.</summary>
		public static void RegisterScene(int index, Action builder) { scenes[index] = builder; }

		/// <summary>Loads a registered scene now (destroys what is not DontDestroyOnLoad, then runs the builder).</summary>
		public static void LoadScene(int index)
		{
			if (!scenes.TryGetValue(index, out Action builder))
			{
				Debug.LogError("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad && !g.isAsset) Object.DestroyImmediate(g);
			Application.loadedLevel = index;
			Time.timeSinceLevelLoad = 0f;
			builder();
			foreach (MonoBehaviour mb in live.ToArray())
				if (mb.enabledActive) Call(mb, "OnLevelWasLoaded", index);
		}

		/// <summary>OnApplicationQuit to every active behaviour.</summary>
		public static void Quit() { Broadcast("OnApplicationQuit"); }

		/// <summary>OnApplicationPause(paused) to every active behaviour.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		/// <summary>Destroys every object and forgets scenes, coroutines, invokes, time and the engine's other statics (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null) Object.DestroyImmediate(g);
			objects.Clear(); live.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			scenes.Clear(); pendingLoads.Clear();
			QuitRequested = false;
			Time.Reset();
			Application.Reset();
			Input.mousePosition = Vector3.zero;
			PlayerPrefs.Reset();
		}

		// ---- placeholders ----

		/// <summary>Fills every null serialized field of c (public or [SerializeField], through base classes) as a scene would have set it:
		/// a component reference takes that type on c's own GameObject, else the scene's one object of that type (an exact type match
		/// before a subtype, on each step), else a new inactive GameObject (isPlaceholder) carrying it, filled the same way up to
		/// PlaceholderDepth; a tween (TweenScale for the abstract UITweener) is added disabled to c's own GameObject, one per field, as
		/// a scene tween waiting to be played; a Transform or GameObject gets a blank inactive placeholder; an AnimationClip a blank 1 s clip named as the field, a Material a blank one; a string gets "";
		/// a [Serializable] class gets a new instance, filled the same way; a null array or List becomes empty.</summary>
		public static void FillReferences(Component c) { FillReferences(c, 0); }

		internal static void FillReferences(Component c, int depth)
		{
			if (c != null) FillFields(c, c, depth, 0);
		}

		static void FillFields(object target, Component owner, int depth, int nesting)
		{
			foreach (FieldInfo f in Object.InstanceFields(target.GetType()))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t == typeof(AnimationClip)) value = new AnimationClip { name = f.Name };
				else if (t == typeof(Material)) value = new Material((Shader)null) { name = f.Name };
				else if (t == typeof(GameObject)) value = NewPlaceholder(f.Name, depth);
				else if (t == typeof(Transform)) value = NewPlaceholder(f.Name, depth).transform;
				else if (typeof(UITweener).IsAssignableFrom(t))
				{
					var tween = (UITweener)owner.gameObject.AddComponent(t.IsAbstract ? typeof(TweenScale) : t);
					tween.enabled = false;
					value = tween;
				}
				else if (typeof(Component).IsAssignableFrom(t))
				{
					value = Pick(owner.gameObject.components.Where(x => x != owner && !x.destroyed && t.IsInstanceOfType(x)), t, false)
						?? Pick(Find(t, true).Cast<Component>().Where(x => !x.gameObject.isPlaceholder), t, true);
					if (value == null && depth < PlaceholderDepth && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters)
					{
						GameObject g = NewPlaceholder(f.Name, depth);
						value = g.AddComponent(t);
						FillReferences((Component)value, depth + 1);
					}
				}
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (nesting < 7 && t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
					&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.ContainsGenericParameters && !(t.Namespace ?? "").StartsWith("System"))
				{
					value = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
						? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
					FillFields(value, owner, depth, nesting + 1);
				}
				if (value != null) f.SetValue(target, value);
			}
		}
		static GameObject NewPlaceholder(string name, int depth)
		{
			return new GameObject(name, false) { activeSelfRaw = false, isPlaceholder = true, isAsset = true, placeholderDepth = depth + 1 };
		}
		/// <summary>Of these components of type t, the exact-type ones if any, else all: the first, or (single) only when there is exactly one.</summary>
		static Component Pick(IEnumerable<Component> found, Type t, bool single)
		{
			Component[] all = found.ToArray(), exact = all.Where(x => x.GetType() == t).ToArray();
			if (exact.Length > 0) all = exact;
			return all.Length == 1 || (!single && all.Length > 0) ? all[0] : null;
		}

		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			GameObject[] gos = objects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchyRaw)).ToArray();
			IEnumerable<Object> comps = gos.SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			return type.IsAssignableFrom(typeof(GameObject)) ? gos.Concat(comps).ToArray() : comps.ToArray();
		}

		// ---- frame ----
		static void Frame(float dt)
		{
			Time.Advance(dt);
			for (int i = 0; i < pendingLoads.Count; i++)
			{
				AsyncOperation op = pendingLoads[i].Key;
				if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
				int level = pendingLoads[i].Value;
				pendingLoads.RemoveAt(i--);
				LoadScene(level);
				op.Complete();
			}
			live.RemoveAll(m => { bool keep = !m.destroyed && m.enabledActive; m.inLive = keep; return !keep; });
			MonoBehaviour[] batch = live.ToArray();
			foreach (MonoBehaviour mb in batch)
				if (mb.enabledActive && !mb.started) { mb.started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in batch) if (mb.enabledActive && mb.started) Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in batch) if (mb.enabledActive && mb.started) Call(mb, "Update");
			RunCoroutines(false);
			RunInvokes();
			Animation.SendEvents();
			foreach (MonoBehaviour mb in batch) if (mb.enabledActive && mb.started) Call(mb, "LateUpdate");
			RunCoroutines(true);
			for (int i = 0; i < pendingDestroy.Count; i++)
				if (pendingDestroy[i].Value <= Time.time)
				{
					Object o = pendingDestroy[i].Key;
					pendingDestroy.RemoveAt(i--);
					Object.DestroyImmediate(o);
				}
		}

		internal static void ScheduleDestroy(Object o, float delay) { pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		internal static void QueueLevelLoad(AsyncOperation op, int index) { pendingLoads.Add(new KeyValuePair<AsyncOperation, int>(op, index)); }

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchyRaw)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, name);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.finished) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchyRaw) { c.finished = true; continue; }
				if (c.Ready(endOfFrame)) c.Step();
			}
			coroutines.RemoveAll(c => c.finished);
		}

		internal static void StopCoroutines(GameObject g)
		{
			foreach (Coroutine c in coroutines) if (c.owner.gameObject == g) c.finished = true;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which = null)
		{
			foreach (Coroutine c in coroutines) if (c.owner == mb && (which == null || which(c))) c.finished = true;
		}

		// ---- Invoke ----
		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.due > Time.time) continue;
				if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
				Invoke(i.owner, i.method, null, false);
			}
		}

		// ---- reflection calls ----
		static MethodInfo Lookup(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == args);
			methods[(type, name, args)] = m;
			return m;
		}

		/// <summary>Calls a lifecycle method (any visibility, anywhere in the class chain) if the class has it; IEnumerator results run as coroutines.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Lookup(mb.GetType(), name, 0);
			object[] args = null;
			if (m == null && arg != null) { m = Lookup(mb.GetType(), name, 1); args = new[] { arg }; }
			if (m != null) Run(mb, m, args);
		}

		/// <summary>Calls a method by name with 0 or 1 argument (SendMessage, Invoke, StartCoroutine(string)); answers what it returned.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object value, bool returnResult)
		{
			MethodInfo m = value != null ? Lookup(mb.GetType(), name, 1) ?? Lookup(mb.GetType(), name, 0) : Lookup(mb.GetType(), name, 0) ?? Lookup(mb.GetType(), name, 1);
			if (m == null) return null;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			if (returnResult)
			{
				try { return m.Invoke(mb, args); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			}
			Run(mb, m, args);
			return null;
		}

		/// <summary>SendMessage to one behaviour; true when it has the method.</summary>
		internal static bool Message(MonoBehaviour mb, string name, object value)
		{
			if (Lookup(mb.GetType(), name, 0) == null && Lookup(mb.GetType(), name, 1) == null) return false;
			Invoke(mb, name, value, false);
			return true;
		}

		static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator e) StartCoroutine(mb, e, m.Name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		static void Broadcast(string name, object arg = null)
		{
			foreach (MonoBehaviour mb in Find(typeof(MonoBehaviour), false).Cast<MonoBehaviour>().ToArray())
				if (!mb.destroyed) Call(mb, name, arg);
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
