// Stand-in helper shared by the plug-in stand-ins: runs their callbacks on a later frame, as the native SDKs answered asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hidden object whose Update runs the callbacks posted before it, so a plug-in answer never
/// arrives inside the call that asked for it.
/// </summary>
internal sealed class PluginCallbacks : MonoBehaviour
{
	static readonly Queue<Action> pending = new Queue<Action>();
	static PluginCallbacks runner;

	public static void Post(Action callback)
	{
		pending.Enqueue(callback);
		if (runner == null)
		{
			var go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
	}

	void Update()
	{
		for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
			pending.Dequeue()();
	}

	void OnDestroy()
	{
		// The engine was reset: answers meant for the old objects are dropped.
		pending.Clear();
		runner = null;
	}
}
