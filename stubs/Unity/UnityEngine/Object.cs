// Stand-in for Unity's engine runtime (UnityEngine): Object (lifetime, null rule, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		static int nextId;
		int instanceId = ++nextId;
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }

		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		/// <summary>Unity's rule: a destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>Destroys at the end of the current (or next) frame, or after t seconds.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Component c) c.DestroyComponent();
			else obj.destroyed = true;
		}
		/// <summary>
		/// Marks the root of the given object's hierarchy at any depth; Unity accepts only a root
		/// GameObject or a component on one, and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>Objects of the type on active GameObjects (as Unity, inactive ones are skipped).</summary>
		public static Object[] FindObjectsOfType(Type type) { return Engine.Find(type, false).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find(typeof(T), false).Cast<T>().ToArray(); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// This is a shallow memberwise copy that shares referenced objects with the
				// original, where Unity copies such an object through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextId;
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = source.CloneTree(map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			Transform t = clone.transform;
			if (parent != null) t.SetParentRaw(parent, worldStays);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			// A placeholder prefab is kept inactive; its copies come alive as a real prefab's would.
			if (source.isPlaceholder && source.transform.parent == null) clone.activeSelfRaw = true;
			clone.RefreshActive(true);
			return original is GameObject ? clone : map[original];
		}

		// ---- field copying (Instantiate) ----
		internal static bool IsEngineBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object); }

		internal static IEnumerable<FieldInfo> InstanceFields(Type t)
		{
			for (; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledRaw = b.enabledRaw;
			CopyObjectFields(from, to, from.GetType(), map, 0);
		}

		static void CopyObjectFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in InstanceFields(type))
			{
				// Every instance field is copied, private ones included, unless it is
				// [NonSerialized]; Unity copies only serialized fields (public or
				// [SerializeField]) and leaves other private fields at their initial values.
				if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				object v = f.GetValue(from);
				if (Copyable(f.FieldType, v)) f.SetValue(to, CopyValue(v, map, depth));
			}
		}

		/// <summary>Values, strings, Unity objects, arrays, lists and [Serializable] classes are copied (a delegate inside these
		/// is bound to the copy of its target when that is in the tree); delegate fields, other
		/// containers and [NonSerialized] fields stay as the new component's constructor made them (Unity does not serialize them).</summary>
		static bool Copyable(Type ft, object v)
		{
			if (v == null) return !typeof(Delegate).IsAssignableFrom(ft) && (ft.IsClass || ft.IsInterface) && !IsOtherContainer(ft);
			Type t = v.GetType();
			if (t.IsValueType || t == typeof(string) || v is Object || t.IsArray || IsList(t)) return true;
			if (v is Delegate || IsOtherContainer(t)) return false;
			return true;
		}
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsOtherContainer(Type t) { return typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !IsList(t); }

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Delegate d)
				return d.Target is Object target && map.TryGetValue(target, out Object mt) && d.GetInvocationList().Length == 1
					? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d;
			Type t = v.GetType();
			// Past depth 7 the value is shared with the original; Unity's serializer instead stops
			// at a depth limit of 10.
			if (t.IsValueType || t == typeof(string) || depth > 7) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (IsList(t))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				// Every field of a [Serializable] object is copied, [NonSerialized] and private
				// ones included, unlike Unity, which copies only its serialized fields.
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}
}
