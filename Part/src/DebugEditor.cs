using System.Diagnostics;
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// None of the methods here do anything unless called from within the editor, rendering them useless for debugging within builds.
/// <para>The use of these methods mean that your messages will only appear in the editor, saving the need to enclose your debug statements within macros or conditionals.</para>
/// </summary>
public static class DebugEditor
{
	/// <summary>
	/// DebuggerHidden keeps the debugger from stepping into these wrappers.
	/// </summary>
	[DebuggerHidden]
	public static void Log(object message, Object context = null)
	{
		// Application.isEditor is false in players, so builds still make the call but log nothing.
		if (Application.isEditor)
		{
			Debug.Log(message, context);
		}
	}

	[DebuggerHidden]
	public static void LogWarning(object message, Object context = null)
	{
		if (Application.isEditor)
		{
			Debug.LogWarning(message, context);
		}
	}

	[DebuggerHidden]
	public static void LogError(object message, Object context = null)
	{
		if (Application.isEditor)
		{
			Debug.LogError(message, context);
		}
	}
}
