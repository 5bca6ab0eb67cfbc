/*
 * Routes rewarded video, interstitial video and banner ad requests between the Flurry and AdColony
 * SDKs, using a single scene object. Awake registers the instance and subscribes to Flurry events.
 * Start subscribes to AdColony events and configures AdColony when it is allowed. OnDestroy
 * removes the Flurry subscriptions and clears the instance, so static members that read it need a
 * live object. A full-screen Flurry request starts with a fetch, and then the receive or fail
 * events either display it, hand over to AdColony, or show an unavailable popup, depending on
 * UseFlurryAdsFirst. The static flags isBannerAdVisible and DidWatchVideo carry state between
 * these callbacks.
 */
using UnityEngine;
using System;

public sealed class AdManager : MonoBehaviour
{
	public AdColonyPlatformIDs adColonyAndroidIDs;
	public AdColonyPlatformIDs adColonyiOSIDs;
	public AdColonyPlatformIDs adColonyInterstitialAndroidIDs;
	public AdColonyPlatformIDs adColonyInterstitialiOSIDs;

	public AdColonyZone adColonyZone;

	[Serializable]
	public class AdColonyPlatformIDs
	{
		public string appID;
		// Zone ID used for AdColonyZone.Development.
		public string devZoneID;
		// Zone ID used for AdColonyZone.Default.
		public string defaultZoneID;

		/// <summary>
		/// Maps a zone to its configured ID. An enum value with no case here logs a message and
		/// returns null, and that null then reaches AdColony.Configure or ShowV4VC as the zone
		/// identifier.
		/// </summary>
		public string this[AdColonyZone zone] {
			get {
				switch (zone) {
				case AdColonyZone.Development:
					return devZoneID;
				case AdColonyZone.Default:
					return defaultZoneID;
				default:
					Debug.Log("AdColonyPlatformIDs is not set up properly. AdColonyZones were added to the enum, but not to the class.");
					return null;
				}
			}

		}
	}

	public enum AdColonyZone { Development, Default }

	// Ignore for now. The ability to turn ColonyAds on/off may be a feature at a later date.
	public bool allowAdColonyAds = false;

	/// <summary>
	/// Assigned from the Android fields in Awake, and static so the static show methods can reach
	/// them.
	/// </summary>
	private static AdColonyPlatformIDs adColonyIDs;
	private static AdColonyPlatformIDs adInterstitialColonyIDs;
	/// <summary>
	/// Callbacks for the current interstitial request. ShowInterstitialAdColonyAd sets them,
	/// ShowAdColonyAd clears them, and each AdColony start or finish clears them, so they fire for
	/// one video only.
	/// </summary>
	private static Action<bool> videoEndedCallback;
	private static Action videoStartedCallback;

	/// <summary>
	/// Set when a Flurry full-screen video completes, then read and cleared in AdClosedEvent, so a
	/// reward needs completion to arrive before the close.
	/// </summary>
	private static bool DidWatchVideo = false;

	public string versionString = "1.0";

	public string AndroidFullscreenAdSpace = "SDPFull";
	public string iOSFullscreenAdSpace = "SDPFulliOS";

	public bool UseFlurryAdsFirst = true;

	public int RewardAmount = 25;
	public bool enableTestAds = true;
	/// <summary>
	/// Valid only while an AdManager exists: before Awake or after OnDestroy, instance is null and
	/// this throws a NullReferenceException.
	/// </summary>
	public static bool EnableTestAds { get { return instance.enableTestAds; } }

	public static bool IsAdColonyAdReady { get { return AdColony.IsV4VCAvailable(); } }

	/// <summary>
	/// Timeout passed to FlurryAndroid.displayAd for banners and the full-screen space; 5000 is
	/// five seconds.
	/// </summary>
	public long maxAdLoadTimeInMilliSec = 5000;

	private static Action videoEnded;

	public static Action onAdAppear;
	public static Action onAdRemoved;
	/// <summary>
	/// Records whether a banner has been requested. TurnOnAd and TurnOffAd use it to ignore
	/// repeated calls, and SpaceDidReceiveAdEvent uses it to decide between announcing and removing
	/// a banner that arrives.
	/// </summary>
	private static bool isBannerAdVisible;

	private static AdManager instance = null;
	/// <summary>
	/// Always false in the editor whatever the field says, so Start never configures AdColony
	/// there.
	/// </summary>
	public static bool AllowAdColonyAds { get { return instance.allowAdColonyAds && !Application.isEditor; } }

	// Use this for initialization
	void Awake()
	{
		// A second instance only logs an error and then replaces the first as the static instance.
		if (instance != null)
		{
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		}
		instance = this;

		adColonyIDs = adColonyAndroidIDs;
		adInterstitialColonyIDs = adColonyInterstitialAndroidIDs;

		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += SpaceDidFailToReceiveAdEvent;
		FlurryAndroidManager.spaceDidReceiveAdEvent += SpaceDidReceiveAdEvent;
		FlurryAndroidManager.onAdOpenedEvent += AdOpenedEvent;
		FlurryAndroidManager.onAdClosedEvent += AdClosedEvent;
		FlurryAndroidManager.onVideoCompletedEvent += VideoDidFinishEvent;
		FlurryAndroidManager.onRenderFailedEvent += SpaceDidFailToRenderEvent;
	}


	void Start()
	{
		AdColony.OnVideoStarted   += OnVideoStartedHandler;
		AdColony.OnVideoFinished  += OnVideoFinishedHandler;
		AdColony.OnV4VCResult     += OnV4VCResultHandler;
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChangeHandler;

		// Configure is called once for the rewarded zone and once for the interstitial zone, both
		// with the app ID from adColonyIDs.
		if (AllowAdColonyAds)
		{
			AdColony.Configure(versionString, adColonyIDs.appID, new string[] {adColonyIDs[adColonyZone]});
			AdColony.Configure(versionString, adColonyIDs.appID, new string[] { adInterstitialColonyIDs[adColonyZone]});
		}

		DidWatchVideo = false;
		
	}

	void OnDestroy()
	{
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= SpaceDidFailToReceiveAdEvent;
		FlurryAndroidManager.spaceDidReceiveAdEvent -= SpaceDidReceiveAdEvent;
		FlurryAndroidManager.onRenderFailedEvent -= SpaceDidFailToRenderEvent;
		FlurryAndroidManager.onAdOpenedEvent -= AdOpenedEvent;
		FlurryAndroidManager.onAdClosedEvent -= AdClosedEvent;
		FlurryAndroidManager.onVideoCompletedEvent -= VideoDidFinishEvent;

		// After this, every static member that dereferences instance throws until another
		// AdManager wakes.
		instance = null;
	}

	//Tell AdColony to show a video Ad. Called within events if Flurry has no Video Ad
	static bool ShowAdColonyAd()
	{
		Debug.Log("AdManager - ShowAdColonyAd");
		// Clears interstitial callbacks so this rewarded video does not trigger ones left by an
		// earlier request; its chips arrive through OnV4VCResultHandler instead.
		videoStartedCallback = null;
		videoEndedCallback = null;
		return AdColony.ShowV4VC(showPrePopup: false, identifier: adColonyIDs[instance.adColonyZone]);
	}

	//Tell AdColony to show a interstitial video Ad.
	public static bool ShowInterstitialAdColonyAd(Action onStart, Action<bool> onEnd)
	{
		Debug.Log("AdManager - ShowInterstitialAdColonyAd");
		videoStartedCallback = onStart;
		videoEndedCallback = onEnd;
		return AdColony.ShowVideoAd();
	}

	public static void ShowInterstitialAd()
	{
		Debug.Log("AdManager - ShowInterstitialAd");
		AdColonyAd();
	}



	//Fetched a Flurry Fullscreen video. If not render or retrieve video occurs will start fetching an Adcolony video.
	static void FlurryInterstitial()
	{
		Debug.Log("AdManager - FlurryIntersitial");
		// The loading screen stays up until SpaceDidReceiveAdEvent, SpaceDidFailToReceiveAdEvent
		// or SpaceDidFailToRenderEvent hides it for this space.
		UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);
		FlurryAndroid.fetchAdsForSpace(instance.AndroidFullscreenAdSpace, FlurryAdPlacement.CARD_TOP);
	}

	//Used to activate AdColony ad.
	static void AdColonyAd()
	{
		Debug.Log("AdManager - AdColonyAd");

		// A false return means no video started, so the player gets the localized unavailable
		// popup at once.
		if (!ShowAdColonyAd())
		{
			MessagePopup.Activate(Localization.Get("451"), Localization.Get("452"), 1);
		}
	}

	//Fetch an Ad from Flurry
	public static void CacheAd(string adSpace)
	{
		Debug.Log("AdManager::CacheAd - " + adSpace);
		FlurryAndroid.fetchAdsForSpace(adSpace, FlurryAdPlacement.DEFAULT);
	}

	//Show Flurry Banner Ads
	public static void TurnOnAd(string adSpace)
	{
		// Makes repeated calls harmless. On device the flag is set before the banner loads, so
		// onAdAppear fires later from SpaceDidReceiveAdEvent.
		if (isBannerAdVisible)
			return;

		Debug.Log("AdManager::TurnOnAd - " + adSpace);
		// The editor path shows a placeholder and fires onAdAppear immediately, since no SDK event
		// will follow.
		if (Application.isEditor && GameManager.TestAdsInEditor)
		{
			FakeAd.ShowAd();
			isBannerAdVisible = true;
			if (onAdAppear != null)
				onAdAppear.Invoke();
			return;
		}

		FlurryAndroid.displayAd(adSpace, FlurryAdPlacement.DEFAULT, instance.maxAdLoadTimeInMilliSec);
		isBannerAdVisible = true;
	}

	//Hide Flurry Banner Ads
	public static void TurnOffAd(string adSpace)
	{
		if (!isBannerAdVisible)
			return;

		Debug.Log("AdManager::TurnOffAd - " + adSpace);
		// onAdRemoved fires before hiding, on both the editor and device paths.
		if (onAdRemoved != null)
			onAdRemoved.Invoke();

		if (Application.isEditor && GameManager.TestAdsInEditor)
		{
			FakeAd.HideAd();
			isBannerAdVisible = false;
			return;
		}

		FlurryAndroid.removeAd(adSpace);
		isBannerAdVisible = false;


	}

	public static void DebugToggleAds(string adSpace)
	{
		if (isBannerAdVisible)
			TurnOffAd(adSpace);
		else
			TurnOnAd(adSpace);
	}

	//Removed Flurry Banner Ads was closed by user.
	static void SpaceDidDismissEvent(string adSpace)
	{
		Debug.Log("AdManager::SpaceDidDismissEvent - Ad Dismissed - " + adSpace);
		// Full-screen spaces are treated as a close so the reward logic runs; only banner
		// dismissals touch the banner flag.
		if (adSpace == instance.iOSFullscreenAdSpace || adSpace == instance.AndroidFullscreenAdSpace)
		{
			AdClosedEvent(adSpace);
			return;
		}

		if (!isBannerAdVisible)
			return;

		if (onAdRemoved != null)
			onAdRemoved.Invoke();

		isBannerAdVisible = false;
	}

	public static void SpaceWillLeaveApplicationEvent(string adSpace)
	{
		Debug.Log("AdManager::SpaceWillLeaveApplicationEvent - " + adSpace);
	}


	//Used if Flurry Atom Ad Space fails to render. Shows an ad-unavailable message.
	public static void SpaceDidFailToRenderEvent(string adSpace)
	{
		Debug.Log("AdManager::SpaceDidFailToRenderEvent - " + adSpace);
		// Only the Android full-screen space gives the player feedback; banner render failures are
		// just logged.
		if (adSpace == instance.AndroidFullscreenAdSpace)
		{
			UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
			AnalyticsManager.LogFlurryVideoAdNotAvailable();
			MessagePopup.Activate(Localization.Get("451"), Localization.Get("452"), 1);
		}
	}


	//Used if Flurry Atom Ad Space does not have any ads to show. Shows AdColony Ad as backup.
	public static void SpaceDidFailToReceiveAdEvent(string adSpace)
	{
		Debug.Log("AdManager::SpaceDidFailToReceiveAdEvent - " + adSpace);
		if (adSpace == instance.AndroidFullscreenAdSpace)
		{
			UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
			AnalyticsManager.LogFlurryVideoAdNotAvailable();
			// With Flurry preferred, a Flurry failure hands over to AdColony. Otherwise Flurry was
			// already the fallback reached from OnVideoFinishedHandler, so nothing is left to try.
			if (instance.UseFlurryAdsFirst)
			{
				AdColonyAd();
			}
			else
			{
				MessagePopup.Activate(Localization.Get("451"), Localization.Get("452"), 1);
			}
		}
	}

	//Used to see if an Flurry Ad is available
	public static void SpaceDidReceiveAdEvent(string adSpace)
	{
		Debug.Log("AdManager::SpaceDidReceiveAdEvent - " + adSpace);

		// Three cases: the full-screen space is displayed now, a banner that is still wanted fires
		// onAdAppear, and a banner turned off while loading is removed.
		if (adSpace == instance.AndroidFullscreenAdSpace)
		{
			//Show the Flurry Ad if it is found
			UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
			FlurryAndroid.displayAd(adSpace, FlurryAdPlacement.CARD_TOP, instance.maxAdLoadTimeInMilliSec);
		}

		else if (isBannerAdVisible && onAdAppear != null)
		{
			onAdAppear.Invoke();
		}

		else if (!isBannerAdVisible)
		{
			FlurryAndroid.removeAd(adSpace);
		}
	}

	//Used when a video finishes without an error
	public static void VideoDidFinishEvent(string adSpace)
	{
		Debug.Log("AdManager::VideoDidFinishEvent - " + adSpace);

		// Only the full-screen space counts toward the chip reward.
		if (adSpace == instance.AndroidFullscreenAdSpace)
		{
			DidWatchVideo = true;
		}
	}

	//User tapped on the Advertisement
	static void AdOpenedEvent(string adSpace)
	{
		Debug.Log("AdManager::AdOpenedEvent - Ad opened by the user: " + adSpace);
	}

	//the Ad was closed by the user
	public static void AdClosedEvent(string adSpace)
	{
		Debug.Log("AdManager::AdClosedEvent - Ad closed by the user: " + adSpace);
		// Logged for every close, including banners and videos that were not finished.
		AnalyticsManager.LogFlurryVideoAdCompleted(ScreenManager.CurrentScreen.ToString(), UserData.OverallScenarioProgress);

		// For example, a completed video sets DidWatchVideo, and the close then scores
		// RewardAmount (25 by default); closing early scores nothing. The flag is cleared either
		// way.
		if (adSpace == instance.AndroidFullscreenAdSpace && DidWatchVideo)
		{
			GameManager.ChipManager.Score(instance.RewardAmount);
		}

		DidWatchVideo = false;
	}

	static void OnAdAvailabilityChangeHandler(bool available, string zone_id)
	{
	}

	static void OnVideoStartedHandler()
	{
		// Music pauses here and resumes in OnVideoFinishedHandler.
		GameManager.SoundManager.PauseMusic();
		if (videoStartedCallback != null)
			videoStartedCallback();

		videoStartedCallback = null;

	}

	static void OnVideoFinishedHandler(bool wasVideoPlayed)
	{
		Debug.Log("AdColony - OnVideoFinishedHandler");

		// If the video did not play, fall back to Flurry or tell the player no ad is available.
		if (wasVideoPlayed == false)
		{
			AnalyticsManager.LogAdColonyAdNotAvailable(UserData.OverallScenarioProgress);
			if (instance.UseFlurryAdsFirst == false)
			{
				FlurryInterstitial();
			}
			else
			{
				MessagePopup.Activate(Localization.Get("451"), Localization.Get("452"), 1);
			}
		}

		// The callback receives false when nothing played and is cleared afterwards; music resumes
		// in every case.
		if (videoEndedCallback != null)
			videoEndedCallback(wasVideoPlayed);

		videoEndedCallback = null;

		GameManager.SoundManager.ResumeMusic();

	}

	static void OnV4VCResultHandler(bool success, string name, int amount)
	{
		if (success == true)
		{
			AnalyticsManager.LogAdColonyAdCompleted(ScreenManager.CurrentScreen.ToString(), UserData.OverallScenarioProgress);
			// Scores the amount AdColony reports, not RewardAmount.
			GameManager.ChipManager.Score(amount);
		}
		else
		{
			Debug.LogWarning("An AdColony V4VC ad has failed to award Chips. Why?");
		}
	}
}
