// Stand-in for the native Parse push plug-in that AndroidParseInterface wraps (ParsePlugin): an installation id and the held push payloads.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ParsePlugin
{
	static readonly Queue<string> payloads = new Queue<string>();

	/// <summary>Raised by Deliver with the payload, as the plug-in did when a push arrived while the app ran.</summary>
	public static event Action<string> NotificationReceived;

	/// <summary>The installation's object id; null until Initialize.</summary>
	public static string ObjectId { get; private set; }

	public static void Initialize()
	{
		if (ObjectId == null)
			ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
		Debug.Log("Parse: initialized, installation " + ObjectId);
	}

	/// <summary>A push arrives (for the start or a test to simulate one): it is held and NotificationReceived is raised.</summary>
	public static void Deliver(string payload)
	{
		payloads.Enqueue(payload);
		Debug.Log("Parse: push received - " + payload);
		if (NotificationReceived != null)
			NotificationReceived(payload);
	}

	/// <summary>The oldest held payload, removed; null when none is held.</summary>
	public static string TakePayload()
	{
		return payloads.Count > 0 ? payloads.Dequeue() : null;
	}

	public static void Clear()
	{
		payloads.Clear();
	}
}
