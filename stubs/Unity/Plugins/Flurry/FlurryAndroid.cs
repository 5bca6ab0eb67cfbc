// Stand-in for the Flurry Android analytics and ads plug-in (FlurryAndroid, FlurryAndroidManager, FlurryAdPlacement): logs calls, never has an ad.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum FlurryAdPlacement { DEFAULT, CARD_TOP }

public static class FlurryAndroid
{
	/// <summary>
	/// The apiKey is ignored and no session starts, unlike Flurry, which opens an analytics session
	/// for that key.
	/// </summary>
	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		Debug.Log("Flurry: start session (ads " + initializeAds + ", test ads " + enableTestAds + ")");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: end session");
	}

	public static void setLogEnabled(bool enable)
	{
		Debug.Log("Flurry: log enabled " + enable);
	}

	/// <summary>
	/// Only errorId is logged. Message and errorClass are dropped, where Flurry reports all three.
	/// </summary>
	public static void onError(string errorId, string message, string errorClass)
	{
		Debug.Log("Flurry: error '" + errorId + "'");
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEvent(eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string values = parameters == null ? string.Empty : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		Debug.Log("Flurry: event " + eventName + values + (isTimed ? " (timed)" : string.Empty));
	}

	/// <summary>No ad is ever received: the space reports a failure a frame later.</summary>
	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement placement)
	{
		Debug.Log("Flurry: fetch ads for " + adSpace + " (" + placement + ") - no ad available");
		PluginCallbacks.Post(() => FlurryAndroidManager.RaiseSpaceDidFailToReceiveAd(adSpace));
	}

	public static void displayAd(string adSpace, FlurryAdPlacement placement, long timeoutMilliseconds)
	{
		Debug.Log("Flurry: display ad in " + adSpace + " (" + placement + ") - no ad available");
		PluginCallbacks.Post(() => FlurryAndroidManager.RaiseSpaceDidFailToReceiveAd(adSpace));
	}

	public static void removeAd(string adSpace)
	{
		Debug.Log("Flurry: remove ad from " + adSpace);
	}
}

public static class FlurryAndroidManager
{
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> onAdOpenedEvent;
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onVideoCompletedEvent;
	public static event Action<string> onRenderFailedEvent;

	internal static void RaiseSpaceDidFailToReceiveAd(string adSpace)
	{
		if (spaceDidFailToReceiveAdEvent != null)
			spaceDidFailToReceiveAdEvent(adSpace);
	}
}
