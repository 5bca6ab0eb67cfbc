using UnityEngine;

/// <summary>
/// A MonoBehaviour which auto-references its instance, and is extremely useful for managing singletons.
/// Be very careful if inheriting from this class with another class; make sure you know what you're doing.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Manager<T> : MonoBehaviour where T : Manager<T>
{
	private const string singletonError = "Multiple instances of {0} created. There can be only one. This instance will be destroyed.";

	private static T instance;
	/// <summary>
	/// Outside play mode the cached instance is looked up in the scene when empty, so editor code
	/// can reach it before Awake has run.
	/// </summary>
	public static T Instance { get { if (!Application.isPlaying && instance == null) { instance = GameObject.FindObjectOfType<T>(); } return instance; } private set { instance = value; } }

	protected virtual void Awake()
	{
		// A second instance removes only its own component; the GameObject it sits on stays alive.
		if (Instance != null && Instance != this)
		{
			Debug.LogError(string.Format(singletonError, GetType()), gameObject);

			DestroyImmediate(this);
			return;
		}

		Instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		// Only the registered instance clears the static, so a rejected duplicate being destroyed
		// leaves the real one in place.
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
