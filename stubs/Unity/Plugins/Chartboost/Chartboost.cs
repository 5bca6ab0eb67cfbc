// Stand-in for the Chartboost interstitial ads plug-in (ChartboostSDK: Chartboost, CBLocation, CBImpressionError): logs calls, never has an ad.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	public enum CBImpressionError { NoAdFound }

	public static class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;

		/// <summary>
		/// Nothing is cached and no event follows, unlike the Chartboost SDK, which raises
		/// didCacheInterstitial or didFailToLoadInterstitial when caching ends.
		/// </summary>
		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: cache interstitial at " + location + " - no ad available");
		}

		/// <summary>No ad is ever found: the load fails a frame later.</summary>
		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: show interstitial at " + location + " - no ad available");
			PluginCallbacks.Post(() =>
			{
				if (didFailToLoadInterstitial != null)
					didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			});
		}
	}
}
