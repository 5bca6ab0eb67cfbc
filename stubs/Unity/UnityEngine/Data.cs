// Stand-in for Unity's engine runtime (UnityEngine): PlayerPrefs (a JSON file), Resources (a folder), TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>Key/value store kept as JSON in the file SWAPDROP_PLAYERPREFS (default ./PlayerPrefs.json): read on first use, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JToken> values;

		static string FilePath { get { return Path.GetFullPath(Application.Setting("SWAPDROP_PLAYERPREFS", "PlayerPrefs.json")); } }

		static Dictionary<string, JToken> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, JToken>();
				string path = FilePath;
				if (File.Exists(path))
				{
					try
					{
						foreach (var p in JObject.Parse(File.ReadAllText(path))) values[p.Key] = p.Value;
					}
					catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable file " + path + ": " + e.Message); }
				}
				return values;
			}
		}

		/// <summary>
		/// Each Set writes the whole file at once. Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, JToken value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T fallback)
		{
			if (!Values.TryGetValue(key, out JToken v)) return fallback;
			try { return v.ToObject<T>(); } catch (Exception) { return fallback; }
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			string path = FilePath;
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			var o = new JObject();
			foreach (var p in Values) o[p.Key] = p.Value;
			File.WriteAllText(path, o.ToString(Formatting.Indented));
		}

		/// <summary>Forgets the cache so the file is read again (Engine.Reset).</summary>
		internal static void Reset() { values = null; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			o.Awake();
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			return null;
		}

		/// <summary>Runs the subclass's own Awake and OnEnable, if it has them.</summary>
		internal void Awake()
		{
			foreach (string m in new[] { "Awake", "OnEnable" })
				for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
				{
					MethodInfo mi = t.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (mi != null) { mi.Invoke(this, null); break; }
				}
		}
	}

	/// <summary>Loads from the folder SWAPDROP_RESOURCES (default ./Resources): a TextAsset from path.txt/.json/.bytes (or the bare name);
	/// a ScriptableObject type from path.json (its public and [SerializeField] fields). Missing gives null.</summary>
	public static class Resources
	{
		static string Folder { get { return Path.GetFullPath(Application.Setting("SWAPDROP_RESOURCES", "Resources")); } }

		static string FindFile(string path, params string[] extensions)
		{
			foreach (string ext in extensions)
			{
				string f = Path.Combine(Folder, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Only ScriptableObject and TextAsset types are loaded here, and any other type gives
		/// null. Unity's Resources.Load also loads other assets, such as prefabs, textures and
		/// audio clips.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
			{
				string json = FindFile(path, ".json", ".asset");
				if (json == null) return null;
				var so = (ScriptableObject)Activator.CreateInstance(systemTypeInstance, true);
				JsonConvert.PopulateObject(File.ReadAllText(json), so, new JsonSerializerSettings { ContractResolver = new FieldResolver() });
				so.name = Path.GetFileName(path);
				so.Awake();
				return so;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path, ".txt", ".json", ".bytes", ".xml", ".csv", "");
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		/// <summary>
		/// This stub unloads nothing and returns an operation that is already complete. Unity's
		/// call frees unreferenced assets and finishes asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

		/// <summary>Serialized fields as Unity sees them: public or [SerializeField], not [NonSerialized].</summary>
		sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				foreach (FieldInfo f in Object.InstanceFields(objectType))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}
	}
}
