/*
 * Holds split-test settings for starting coins, a popup auto-pause flag and three ad toggles;
 * Initialize restores the same values the field initializers give, and GetDebugInfo formats only
 * the ad flags into one line.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class SplitTestData
{
  public int StartCoins = 2000;
  public bool AutoPauseChalPopup = true;
  public bool AllowInterstitialAdsDuringTutorials;
  public bool EnableBannerAds = true;
  public bool EnableInterstitialAds = true;

  public SplitTestData() { }

  public void Initialize()
  {
    StartCoins = 2000;
    AutoPauseChalPopup = true;
    AllowInterstitialAdsDuringTutorials = false;
    EnableBannerAds = true;
    EnableInterstitialAds = true;
  }

  public string GetDebugInfo()
  {
    string debugText = "\nSplit Testing: ";
    debugText += "AllowInterstitialAdsDuringTutorials = " + AllowInterstitialAdsDuringTutorials;
    debugText += ", EnableBannerAds = " + EnableBannerAds;
    debugText += ", EnableInterstitialAds = " + EnableInterstitialAds;
    return debugText;
  }
}
