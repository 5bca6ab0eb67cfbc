/*
 * On click, logs the watch-ad-for-coins tap with the current screen and progress, then shows an
 * interstitial ad.
 */
using UnityEngine;

public class ShowAdColonyAd : MonoBehaviour
{
    private void OnClick()
    {
        AnalyticsManager.LogWatchAdForCoinsClicked(ScreenManager.CurrentScreen.ToString(), UserData.OverallScenarioProgress);
        AdManager.ShowInterstitialAd();
    }
}
