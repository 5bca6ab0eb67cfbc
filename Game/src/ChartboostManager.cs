/*
 * Wraps the Chartboost SDK's interstitial ads for the game. PlayInterstitialAd asks the SDK to
 * show an ad and raises a loading screen. SDK callbacks then drive Showing, which pauses music and
 * swaps the loading screen for a dark input blocker, and Finished, which undoes all of that. The
 * static flag shouldPlayAd is true from the request until Finished, and it is the answer given to
 * the SDK's display query, so an ad is let through only while one was asked for. Two static
 * one-shot actions let other code react once to the next show or finish. The static entry points
 * need Awake to have run first.
 */
using UnityEngine;
using System;

public class ChartboostManager : MonoBehaviour
{
	/// <summary>
	/// One-shot listener run by Showing; it is cleared just before being invoked, so it fires at
	/// most once per assignment and a handler may assign a new one from inside itself.
	/// </summary>
	public static System.Action OnAdShowingOneTime;
	public static System.Action OnAdFinishedOneTime;

	private static ChartboostManager instance = null;
	/// <summary>
	/// Static, so it is shared across instances; set by PlayAd and Showing, cleared only by
	/// Finished.
	/// </summary>
	private static bool shouldPlayAd = false;

	void Awake()
	{
		// A second instance only logs an error; it still replaces the stored one, so the last
		// Awake wins.
		if(instance != null)
		{
			Debug.LogError("ChartboostManager::Awake - Too many instances of the ChartboostManager. Should only be 1.");
		}

		instance = this;
	}

	void OnEnable()
	{
		ChartboostSDK.Chartboost.didFailToLoadInterstitial += DidFailToLoadInterstitialEvent;
		ChartboostSDK.Chartboost.didDismissInterstitial += DidDismissInterstitialEvent;
		ChartboostSDK.Chartboost.didCloseInterstitial += DidCloseInterstitialEvent;
		ChartboostSDK.Chartboost.didClickInterstitial += DidClickInterstitialEvent;
		ChartboostSDK.Chartboost.didCacheInterstitial += DidCacheInterstitialEvent;
		ChartboostSDK.Chartboost.didDisplayInterstitial += DidShowInterstitialEvent;
		ChartboostSDK.Chartboost.didFailToLoadMoreApps += DidFailToLoadMoreAppsEvent;
		ChartboostSDK.Chartboost.didDismissMoreApps += DidDismissMoreAppsEvent;
		ChartboostSDK.Chartboost.didCloseMoreApps += DidCloseMoreAppsEvent;
		ChartboostSDK.Chartboost.didClickMoreApps += DidClickMoreAppsEvent;
		ChartboostSDK.Chartboost.didCacheMoreApps += DidCacheMoreAppsEvent;
		ChartboostSDK.Chartboost.didDisplayMoreApps += DidShowMoreAppsEvent;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial += ShouldDisplayInterstitialEvent;
	}

	void OnDisable()
	{
		ChartboostSDK.Chartboost.didFailToLoadInterstitial -= DidFailToLoadInterstitialEvent;
		ChartboostSDK.Chartboost.didDismissInterstitial -= DidDismissInterstitialEvent;
		ChartboostSDK.Chartboost.didCloseInterstitial -= DidCloseInterstitialEvent;
		ChartboostSDK.Chartboost.didClickInterstitial -= DidClickInterstitialEvent;
		ChartboostSDK.Chartboost.didCacheInterstitial -= DidCacheInterstitialEvent;
		ChartboostSDK.Chartboost.didDisplayInterstitial -= DidShowInterstitialEvent;
		ChartboostSDK.Chartboost.didFailToLoadMoreApps -= DidFailToLoadMoreAppsEvent;
		ChartboostSDK.Chartboost.didDismissMoreApps -= DidDismissMoreAppsEvent;
		ChartboostSDK.Chartboost.didCloseMoreApps -= DidCloseMoreAppsEvent;
		ChartboostSDK.Chartboost.didClickMoreApps -= DidClickMoreAppsEvent;
		ChartboostSDK.Chartboost.didCacheMoreApps -= DidCacheMoreAppsEvent;
		ChartboostSDK.Chartboost.didDisplayMoreApps -= DidShowMoreAppsEvent;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial -= ShouldDisplayInterstitialEvent;
	}

	/// <summary>
	/// Returning from the background while an ad is still requested or open ends the ad state here,
	/// even without a close callback from the SDK.
	/// </summary>
	void OnApplicationPause(bool pauseState)
	{
		if(!pauseState && shouldPlayAd)
		{
			Finished();
		}
	}

	private void CacheInterstitialAdInternal(ChartboostSDK.CBLocation location)
	{
		// In the editor nothing is cached, and PlayAd below likewise skips showing.
		if(!Application.isEditor)
		{
			ChartboostSDK.Chartboost.cacheInterstitial(location);
		}
	}

	/// <summary>
	/// Returns false in the editor without touching any state, so nothing here will later call
	/// Finished or the one-shot actions for that request.
	/// </summary>
	private bool PlayAd(ChartboostSDK.CBLocation location)
	{
		if(!Application.isEditor)
		{
			// Set before the show call so ShouldDisplayInterstitialEvent answers true when the SDK
			// asks whether to display.
			shouldPlayAd = true;
			ChartboostSDK.Chartboost.showInterstitial(location);
			UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Can run several times for one ad, since failure, dismiss, close, cancel and resume all call
	/// it; later calls redo the UI and music steps but find the one-shot action already cleared.
	/// </summary>
	private void Finished()
	{
		shouldPlayAd = false;

		GameManager.SoundManager.ResumeMusic();
		
		UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
		UIManager.ToggleUIElement(UIElement.AdInputBlockerDark, false);
		
		if(OnAdFinishedOneTime != null)
		{
			System.Action cached = OnAdFinishedOneTime;
			OnAdFinishedOneTime = null;
			cached();
		}
	}

	/// <summary>
	/// Called from the SDK's display callback; it hides the loading screen PlayAd raised and blocks
	/// input behind the ad.
	/// </summary>
	private void Showing()
	{
		shouldPlayAd = true;

		GameManager.SoundManager.PauseMusic();
		
		UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);

		UIManager.ToggleUIElement(UIElement.AdInputBlockerDark, true);

		if(OnAdShowingOneTime != null)
		{
			System.Action cached = OnAdShowingOneTime;
			OnAdShowingOneTime = null;
			cached();
		}
	}

	public static void CacheInterstitialAd(ChartboostSDK.CBLocation location)
	{
		instance.CacheInterstitialAdInternal(location);
	}

	public static bool PlayInterstitialAd(ChartboostSDK.CBLocation location)
	{
		return instance.PlayAd(location);
	}

	/// <summary>
	/// Ends the ad state at once through Finished, firing any pending finish listener, whether or
	/// not an ad is on screen.
	/// </summary>
	public static void CancelInterstitalAd()
	{
		instance.Finished();
	}

	void DidFailToLoadInterstitialEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		Debug.Log("ChartboostManager::DidFailToLoadInterstitialEvent - Interstitial failed to load");
		AnalyticsManager.LogInterstitialAdFailed();
		Finished();
	}

	void DidDismissInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidDismissInterstitialEvent - Interstitial dismissed");
		AnalyticsManager.LogInterstitialAdDismissed();
		Finished();
	}

	void DidCloseInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidCloseInterstitialEvent - Interstitial closed");
		Finished();
	}

	/// <summary>
	/// A click only logs and records analytics; the ad stays in progress until a dismiss or close
	/// callback.
	/// </summary>
	void DidClickInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidClickInterstitialEvent - Interstitial clicked");
		AnalyticsManager.LogInterstitialAdClicked();
	}

	void DidCacheInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidCacheInterstitialEvent - Interstitial cached");
	}

	void DidShowInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidShowInterstitialEvent - Interstitial shown");
		AnalyticsManager.LogInterstitialAdShown();
		Showing();
	}

	/// <summary>
	/// More-apps callbacks are subscribed but only log; they never touch shouldPlayAd or the UI.
	/// </summary>
	void DidFailToLoadMoreAppsEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		Debug.Log("ChartboostManager::DidFailToLoadMoreAppsEvent - Failed to load more apps");
	}

	void DidDismissMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidDismissMoreAppsEvent - More apps dismissed");
	}

	void DidCloseMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidCloseMoreAppsEvent - More apps closed");
	}

	void DidClickMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidClickMoreAppsEvent - User clicked more apps");
	}

	void DidCacheMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidCacheMoreAppsEvent - Cached more apps");
	}

	void DidShowMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		Debug.Log("ChartboostManager::DidShowMoreAppsEvent - More apps shown");
	}

	/// <summary>
	/// The SDK's query on whether to display an interstitial: true only between a PlayAd request
	/// and the next Finished.
	/// </summary>
	bool ShouldDisplayInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		return shouldPlayAd;
	}
}
