/*
 * Drives the game's store, ads, analytics, settings, lives and cheat flows through button presses
 * in a fresh game each, and checks chips, lives, saved settings and the log lines the service
 * calls leave. Each test method only hands its body to GameHarness.InFreshGame. Tests that check a
 * restart run two bodies on one prefs file. ShownMessage reads the message popup's text, and
 * Logged collects log messages so that analytics and ad calls can be checked by prefix.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>Chips and lives, in-app purchases, ads, analytics, settings and menus, cheats.</summary>
	public class StoreTests
	{
		/// <summary>
		/// Product ids are this prefix plus the item number, e.g. Product + 4 for the fourth store
		/// item.
		/// </summary>
		const string Product = "com.belrolix.pokerpuzzle.product_";

		static string ShownMessage()
		{
			return Object.FindObjectOfType<MessagePopup>().descriptionLabel.text;
		}

		/// <summary>
		/// The handler stays attached and fills the returned list as messages arrive, so only
		/// messages logged after this call are seen; tests call it just before the step they check.
		/// </summary>
		static List<string> Logged()
		{
			var logged = new List<string>();
			Application.logMessageReceived += (message, stack, type) => logged.Add(message);
			return logged;
		}

		[Fact]
		public void UnpaidPurchaseFromTheStoreListIsReportedAndGrantsNothing()
		{
			GameHarness.InFreshGame(typeof(StoreTests), nameof(UnpaidPurchase));
		}

		static void UnpaidPurchase()
		{
			GameHarness.Start();
			GameHarness.Press("PurchaseChipsPopup ShowCoins");
			GameHarness.Run(0.5f);
			// The price label shows the store's price string for the item.
			Assert.Equal("$9.99", GameObject.Find("Product4").GetComponent<InAppPurchaseMenuItemButton>().priceLabel.text);
			// No purchase was set to succeed, so this click goes unpaid: the popup shows text for
			// key 517, chips stay at a new player's 2000 and the purchase count stays 0.
			GameHarness.Press("InAppPurchaseMenuItemButton/Product4 OnClick");
			Assert.True(GameHarness.RunUntil(() => ShownMessage() == Localization.Get("517"), 2f));
			Assert.Equal(2000, UserData.Chips);
			Assert.Equal(0, Unibiller.GetPurchaseCount(Product + 4));
		}

		/// <summary>
		/// Each case names the store tab, what the item adds on top of 2000 chips and 10 lives,
		/// whether ads end up disabled, and the analytics event it logs.
		/// </summary>
		[Theory]
		[InlineData(4, "Coins", 25000, 0, false, "Chips_Purchased")]
		[InlineData(9, "Lives", 0, 5, false, "Lives_Bought")]
		[InlineData(7, "Other", 0, 0, true, "Disable_Ads_Bought")]
		public void TestPaidPurchaseGrantsItsProductAndLogsItsServerPrice(int product, string tab, int chips, int lives, bool adsOff, string analyticsEvent)
		{
			GameHarness.InFreshGame(typeof(StoreTests), nameof(TestPaidPurchase), product, tab, chips, lives, adsOff, analyticsEvent);
		}

		static void TestPaidPurchase(int product, string tab, int chips, int lives, bool adsOff, string analyticsEvent)
		{
			GameHarness.Start();
			List<string> logged = Logged();
			GameHarness.Press("PurchaseChipsPopup ShowCoins");
			// The press name is built from the tab, e.g. "LivesTabPressed".
			GameHarness.Press("PurchaseChipsPopup " + tab + "TabPressed");
			GameHarness.Run(0.5f);
			// This must come before the click so that the purchase the click starts succeeds.
			Unibiller.SucceedNextPurchaseForTest(Product + product);
			GameHarness.Press("InAppPurchaseMenuItemButton/Product" + product + " OnClick");
			Assert.True(GameHarness.RunUntil(() => ShownMessage().StartsWith(Localization.Get("516")), 2f));
			Assert.Equal(2000 + chips, UserData.Chips);
			Assert.Equal(10 + lives, UserData.Lives);
			Assert.Equal(adsOff, UserData.DisableAllAds);
			// The price in dollars comes from the server (RetrieveProductPriceDataCommand), the shown one from the store.
			string price = Unibiller.AllPurchasableItems[product - 1].localizedPriceString;
			Assert.True(GameHarness.RunUntil(() => logged.Exists(m => m.StartsWith("Flurry: event " + analyticsEvent)
				&& m.Contains("Money_String=" + price) && m.Contains("Money_In_USD=" + price.Substring(1))), 2f));
		}

		[Fact]
		public void AdsAreAskedForButNoneShowsAndTheWaitingFlowCarriesOn()
		{
			GameHarness.InFreshGame(typeof(StoreTests), nameof(AdsCarryOn));
		}

		static void AdsCarryOn()
		{
			GameHarness.Start();
			List<string> logged = Logged();
			bool finished = false;
			// The callback only sets the flag, so the wait below shows the finish event arrives
			// even though no ad is shown.
			ChartboostManager.OnAdFinishedOneTime = () => finished = true;
			Assert.True(ChartboostManager.PlayInterstitialAd(CBLocation.Default));
			Assert.True(GameHarness.RunUntil(() => finished, 1f));
			GameHarness.Press("AdManager ShowInterstitialAd");
			GameHarness.Run(0.5f);
			Assert.Equal(Localization.Get("452"), ShownMessage());
			// The award must leave the chips at 2000, and the log must show that each ad service
			// was asked.
			KiipAdManager.GiveAward("Level 2");
			KiipAdManager.FulfillAwards();
			Assert.True(GameHarness.RunUntil(() => !KiipAdManager.IsLoadingOrDisplaying, 1f));
			Assert.Equal(2000, UserData.Chips);
			Assert.Contains(logged, m => m.StartsWith("Chartboost: show interstitial"));
			Assert.Contains(logged, m => m.StartsWith("AdColony: show rewarded video"));
			Assert.Contains(logged, m => m.StartsWith("Kiip: save moment"));
		}

		[Fact]
		public void SettingsSwitchStopsAndRestartsAnalyticsEvents()
		{
			GameHarness.InFreshGame(typeof(StoreTests), nameof(AnalyticsSwitch));
		}

		static void AnalyticsSwitch()
		{
			GameHarness.Start();
			ScreenManager.GoToScreen(GameScreenType.Settings);
			GameHarness.Run(1f);
			// Logging starts only after the settings screen is open, so events from reaching it
			// don't count.
			List<string> logged = Logged();
			// The first press stops analytics, so a restore press logs no event. The second press
			// turns it back on, so the same restore press then logs Restore_Purchases_Pressed.
			GameHarness.Press("SettingsScreen ShareButtonClicked");
			GameHarness.Press("PurchaseChipsPopup RestorePurchasesClicked");
			GameHarness.Run(0.5f);
			Assert.DoesNotContain(logged, m => m.StartsWith("Flurry: event"));
			GameHarness.Press("SettingsScreen ShareButtonClicked");
			GameHarness.Press("PurchaseChipsPopup RestorePurchasesClicked");
			GameHarness.Run(0.5f);
			Assert.Contains("Flurry: event Restore_Purchases_Pressed", logged);
		}

		[Fact]
		public void VolumeSetInSettingsIsSavedAndUsedOnTheNextStart()
		{
			string prefs = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(StoreTests), nameof(SetVolume), prefs);
			GameHarness.InFreshGame(typeof(StoreTests), nameof(VolumeKept), prefs);
		}

		static void SetVolume(string prefs)
		{
			GameHarness.Start(prefs);
			ScreenManager.GoToScreen(GameScreenType.MainMenu);
			GameHarness.Run(1f);
			GameHarness.Press("MainMenuEntry/Settings ViewButtonPressed");
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Settings, 2f));
			// The slider is set through its value setter, as a drag would set it; the sound
			// manager picks up 0.25 at once.
			GameHarness.Press("UISlider/Music set_value 0.25");
			Assert.Equal(0.25f, GameManager.SoundManager.musicVolume);
			ScreenManager.GoToScreen(GameScreenType.MainMenu);
			GameHarness.Run(1f);
		}

		static void VolumeKept(string prefs)
		{
			GameHarness.Start(prefs);
			Assert.Equal(0.25f, UserData.MusicVolume);
			Assert.Equal(0.25f, GameManager.SoundManager.musicVolume);
		}

		[Fact]
		public void LastLifeLostSchedulesTheReminderAndLivesRechargeOverTime()
		{
			GameHarness.InFreshGame(typeof(StoreTests), nameof(LivesRecharge));
		}

		static void LivesRecharge()
		{
			GameHarness.Start();
			// With the last recharge 150 minutes back, losing the last life schedules the
			// reminder, and the next frame recharges from the elapsed time to 2 lives.
			UserData.Lives = 1;
			UserData.LastRechargeTime = DateTime.UtcNow.AddMinutes(-150);
			ProgressionManager.ChargeLifeForFailure();
			Assert.Equal(0, UserData.Lives);
			Assert.Contains(ELANNotification.Scheduled, n => n.Contains("(in 61 minute, every 5 minute)"));
			GameHarness.Run(0.1f);
			Assert.Equal(2, UserData.Lives);
		}

		[Fact]
		public void FirstPressBonusIsPaidOnceAcrossRestarts()
		{
			string prefs = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(StoreTests), nameof(FirstPressBonus), prefs, 2000);
			GameHarness.InFreshGame(typeof(StoreTests), nameof(FirstPressBonus), prefs, 3000);
		}

		/// <summary>
		/// The first run starts with 2000 chips and the press makes them 3000. The second run on
		/// the same prefs starts at 3000 and pressing again still leaves 3000.
		/// </summary>
		static void FirstPressBonus(string prefs, int chipsBefore)
		{
			GameHarness.Start(prefs);
			Assert.Equal(chipsBefore, UserData.Chips);
			GameHarness.Press("FirstPressIncentiveScript OnClick");
			GameHarness.Run(2f);
			Assert.Equal(3000, UserData.Chips);
		}

		[Fact]
		public void ServerCheatReachesTheServerAndComesBackAsANote()
		{
			// "N" gives the GUID as 32 hex digits without hyphens, so each run signs in as a new
			// server user with an empty inbox.
			GameHarness.InFreshGame(typeof(StoreTests), nameof(ServerCheat), "cheat" + Guid.NewGuid().ToString("N"));
		}

		static void ServerCheat(string facebookUser)
		{
			GameHarness.Start(facebookUser: facebookUser);
			GameHarness.Press("WelcomeScreen SignIntoFacebookButtonPressed");
			Assert.True(GameHarness.RunUntil(() => UserData.IsOnlinePlayer, 10f));
			GameHarness.Run(2f);
			Assert.Equal(0, InboxScreen.UnreadMessageCount);
			// Waits for the server's DebugCheatCommand reply before the simulated push makes the
			// note appear as one unread message.
			GameHarness.PressAndAwaitServer("CheatManager SendSelfDebugCommand", "DebugCheatCommand");
			GameHarness.Run(1f);
			GameHarness.Press("CheatManager SimulatePushNotification");
			Assert.True(GameHarness.RunUntil(() => InboxScreen.UnreadMessageCount == 1, 5f));
		}
	}
}
