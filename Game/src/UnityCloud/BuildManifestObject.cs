namespace UnityCloud
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;

	/// Utility class for working with the Unity Cloud Build 'scriptable' object.
	public class BuildManifestObject : ScriptableObject
	{
		private const string MANIFEST_PATH = "UnityCloudBuildManifest.scriptable";

		/// <summary>
		/// Keys and values are parallel lists that Unity serializes; entry i of one pairs with
		/// entry i of the other.
		/// </summary>
		[SerializeField]
		private List<string> keys = new List<string>();

		[SerializeField]
		private List<string> values = new List<string>();

		/// Used to look up manifest values- not meant to be serialized.
		private Dictionary <string, string> manifestDict = new Dictionary <string, string>();

		/// <summary>
		/// Rebuilds the serialized lists from the dictionary; every setter and clear calls this so
		/// both views agree.
		/// </summary>
		private void RefreshLists()
		{
			this.keys.Clear();
			this.values.Clear();
			foreach (var kv in this.manifestDict)
			{
				this.keys.Add(kv.Key);
				this.values.Add(kv.Value);
			}
		}
		
		private void Awake()
		{
			this.manifestDict.Clear();

			// Lists of different lengths cannot be paired, so loading fails outright.
			if (keys.Count != values.Count)
			{
				throw new System.Exception("Key/Value pair size mismatch.");
			}
			
			for (int i = 0; i < keys.Count; i++)
			{
				// Add throws on a duplicate key, unlike the indexer the setters use.
				this.manifestDict.Add(keys[i], values[i]);
			}
		}

		/// <summary>
		/// Loads the cloud build manifest object during runtime from Resources.
		/// </summary>
		/// <returns>The cloud build manifest.</returns>
		public static BuildManifestObject LoadCloudBuildManifest()
		{
			return LoadFromResourcesOrCreateNew(MANIFEST_PATH);
		}

		/// <summary>
		/// Loads a BuildManifestObject from the <c>Assets/Resources</c> path, 
		/// or creates a new test object on the fly (to facilitate testing.)
		/// </summary>
		public static BuildManifestObject LoadFromResourcesOrCreateNew(string resourcesPath)
		{
			BuildManifestObject manifestObj = (BuildManifestObject)Resources.Load(resourcesPath, typeof(BuildManifestObject));
			if (manifestObj == null)
			{
				Debug.Log(string.Format("WARNING: Manifest not found at {0}, returning empty manifest object", resourcesPath));
				// The new object starts empty, so every lookup falls back to its default.
				manifestObj = BuildManifestObject.CreateInstance<BuildManifestObject>();
			}
			return manifestObj;
		}

		/// <summary>
		/// Sets a manifest value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetValue(string key, string value)
		{
			this.manifestDict[key] = value;
			RefreshLists();
		}
		
		/// <summary>
		/// Sets the manifest values.
		/// </summary>
		/// <param name="sourceDict">Source dict.</param>
		public void SetValues(Dictionary <string, object> sourceDict)
		{
			foreach (var kv in sourceDict)
			{
				// Existing keys are overwritten, and a null value is stored as an empty string.
				var value = kv.Value != null ? kv.Value.ToString() : string.Empty;
				this.manifestDict[kv.Key] = value;
			}
			RefreshLists();
		}
		
		/// <summary>
		/// Gets the value for the specified key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">If the lookup key isn't found in the manifest, the supplied default value will be returned instead.</param>
		public string GetValue(string key, string defaultValue)
		{
			var str = defaultValue;
			if (this.manifestDict.ContainsKey(key))
			{
				str = this.manifestDict[key];
			}
			return str;
		}

		/// <summary>
		/// Gets the value for the specified key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <exception cref="KeyNotFoundException">Will be thrown if specified key not found.</exception>
		public string GetValue(string key)
		{
			// A key stored with a null value is also reported as not found.
			var val = this.GetValue(key, (string)null);
			
			// If no value supplied as a default we want to throw a KeyNotFound style exception instead
			if (val == null)
			{
				throw new KeyNotFoundException(string.Format("'{0}' not found.", key));
			}
			return val;
		}
		
		/// <summary> 
		/// Clears the values.
		/// </summary>
		public void ClearValues()
		{
			this.manifestDict.Clear();
			RefreshLists();
		}
		
		/// <summary>
		/// To the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		public Dictionary <string, string> ToDictionary()
		{
			// Returns the live dictionary; edits through it reach the serialized lists only at the
			// next set or clear.
			return this.manifestDict;
		}
		
		/// <summary>
		/// Generates a JSON string.
		/// </summary>
		public string ToJson()
		{
			var elements = new List <string>(this.manifestDict.Keys.Count);
			
			foreach (var kv in this.manifestDict)
			{
				elements.Add(string.Format("\"{0}\":\"{1}\"", kv.Key, kv.Value));
			}
			
			// Doubled braces are literal; entries a=1 and b=2 give {"a":"1","b":"2"}, and an empty
			// manifest gives {}.
			return string.Format("{{{0}}}", string.Join(",", elements.ToArray()));
		}
			
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BuildManifestObject"/>.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder("[BuildManifestObject]\n");
			foreach (var kv in this.manifestDict)
			{
				sb.AppendFormat("{0}={1}\n", kv.Key, kv.Value);
			}
			
			return sb.ToString();
		}
	}
}
