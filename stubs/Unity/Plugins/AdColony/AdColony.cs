// Stand-in for the AdColony video ads plug-in (AdColony): logs calls, never has a video.
using System;
using UnityEngine;

public static class AdColony
{
	public static event Action OnVideoStarted;
	public static event Action<bool> OnVideoFinished;
	public static event Action<bool, string, int> OnV4VCResult;
	public static event Action<bool, string> OnAdAvailabilityChange;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log("AdColony: configure app " + appId + " zones " + string.Join(", ", zoneIds));
	}

	public static bool IsV4VCAvailable()
	{
		return false;
	}

	/// <summary>No rewarded video is available: nothing is shown and false is returned.</summary>
	public static bool ShowV4VC(bool showPrePopup, string identifier)
	{
		Debug.Log("AdColony: show rewarded video (" + identifier + ") - no video available");
		return false;
	}

	/// <summary>No video is available: false is returned and the video reports finished unplayed a frame later.</summary>
	public static bool ShowVideoAd()
	{
		Debug.Log("AdColony: show video - no video available");
		PluginCallbacks.Post(() =>
		{
			if (OnVideoFinished != null)
				OnVideoFinished(false);
		});
		return false;
	}
}
