// Stand-in for the Kiip rewards plug-in (Kiip): logs calls, never has a reward.
using System;
using UnityEngine;

public static class Kiip
{
	public static event Action onSaveMomentFinishedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;

	/// <summary>No reward is available: the save fails a frame later.</summary>
	public static void saveMoment(string momentId, double value)
	{
		Debug.Log("Kiip: save moment '" + momentId + "' (" + value + ") - no reward available");
		PluginCallbacks.Post(() =>
		{
			if (onSaveMomentFailedEvent != null)
				onSaveMomentFailedEvent("No reward available");
		});
	}
}
