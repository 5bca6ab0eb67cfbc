/*
 * Forwards every Unity log message to LogCallback subscribers. For exceptions and asserts, it also
 * passes the message and stack trace, joined by a newline, to one exception callback. Awake
 * registers HandleLog with both the threaded and the main-thread Unity log hooks.
 */
using UnityEngine;
using System;

/// <summary>
/// Provides events to allow third party libraries
/// </summary>
public class LogManager : MonoBehaviour
{
	#region Public Static Events
	
	public static event Application.LogCallback LogCallback;
	
	#endregion
	
	#region MonoBehaviour
	
	private void Awake()
	{
		if (instance != null)
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		
		instance = this;
		
		Application.RegisterLogCallbackThreaded(HandleLog);
		Application.RegisterLogCallback(HandleLog);
	}
	
	#endregion
	
	#region Private Methods
	
	private void HandleLog(string message, string stackTrace, LogType type)
	{
		if (LogCallback != null)
			LogCallback(message, stackTrace, type);
		
		if (type == LogType.Exception || type == LogType.Assert)
		{
			if (exceptionRaisedCB != null)
			{
				exceptionRaisedCB(message + "\n" + stackTrace);
			}
		}
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Keeps only the first callback; later callers get a warning and are ignored.
	/// </summary>
	public static void RegisteredExceptionCallback(Action<string> onExceptionRaised)
	{
		if (exceptionRaisedCB == null)
		{
			exceptionRaisedCB = onExceptionRaised;
		}
		else
		{
			Debug.LogWarning("Multiple parties are attempting to listen for exceptions being thrown. This is not safe. Only the initial registrant will receive the callback.");
		}
	}
	
	#endregion
	
	#region Private Members
	
	private static LogManager instance = null;
	
	private static Action<string> exceptionRaisedCB = null;
	
	#endregion
}
