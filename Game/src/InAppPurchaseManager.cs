/*
 * Wraps the Unibill store so the game can start, grant and record in-app purchases. Initialise
 * sets a flag that enables this component, so Update can treat 5 real seconds without a
 * biller-ready callback as a critical error. PurchaseItem saves the Unibill chip balance and then
 * either credits balances locally (debug builds with the debug flag set) or asks the store to buy
 * the item. Both paths reach onPurchaseCompleted, which adds the reward to UserData, logs
 * analytics and saves. PurchaseCompleted(true) is raised only once that save succeeds. All members
 * are static, and they reach the scene object through the instance set in Awake.
 */
using System;
using System.Linq;
using JsonFx.Json;
using BradaNo.SwapDrop.Web.Contracts;
using BradaNo.SwapDrop.Web.Contracts.Responses;
using UnityEngine;
using Unibill;
using Unibill.Impl;

public class InAppPurchaseManager : MonoBehaviour
{
	public enum ItemPurchasedEnum {
		Chips = 0,
		Lives,
		DisableAds
	}

	#region Private Members
	
	/// <summary>
	/// Unibill chip balance saved at the start of each purchase; onPurchaseCompleted subtracts it
	/// from the balance after the credit to get the chips bought, e.g. 2000 before and 6000 after
	/// gives 4000.
	/// </summary>
	private static int chipsBeforePurchase = 0;

	#endregion
	
	#region Public Members
	
	public static event Action PurchaseStarted;
	public static event Action PurchaseCanceled;
	public static event Action<bool> PurchaseCompleted;
	public static event Action<bool> PurchasesRestored;
	
	public static event Action InitialiseSuccess;
	public static event Action InitialiseFailure;
	
	/// <summary>
	/// When true in a debug build, PurchaseItem credits Unibill balances itself and skips the
	/// store.
	/// </summary>
	public bool DebugAllowPurchasesWithoutAppStore = true;
	
	#endregion
	
	#region Properties
	
	public string disableAdsItemID = "com.belrolix.pokerpuzzle.product_7";
	public string buyLivesItemID = "com.belrolix.pokerpuzzle.product_9";
	
	#endregion
	
	#region Properties

	public static bool IsInitialised { get; private set; }

	public static PurchasableItem[] PurchaseableItems { get { return Unibiller.AllPurchasableItems; } }
	
	/// <summary>
	/// Reads through instance, so it needs Awake to have run first.
	/// </summary>
	public static string DisableAdsItemID { get { return instance.disableAdsItemID; } }
	public static string BuyLivesItemID { get { return instance.buyLivesItemID; } }
	
	public static PurchasableItem LastPurchasedItem { get; private set; }
	
	/// <summary>
	/// The setter turns the component on only while initialization is pending, so Update's timeout
	/// check costs nothing otherwise; setting it to true also starts the real-time clock.
	/// </summary>
	private static bool IsInitializing
	{
		get { return isInitializing; }
		set
		{
			isInitializing = value;
			instance.enabled = isInitializing;
			
			if (isInitializing)
				timeInitStarted = Time.realtimeSinceStartup;
		}
	}
	
	#endregion
	
	#region MonoBehaviour

	/// <summary>
	/// Subscribes to every Unibill callback; this has to happen before Initialise or PurchaseItem,
	/// because those rely on instance and on these handlers.
	/// </summary>
	private void Awake()
	{
		if (instance != null)
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");

		instance = this;
		
		Unibiller.onPurchaseComplete += onPurchaseCompleted;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onBillerReady += onInitailised;
		Unibiller.onPurchaseDeferred += onPurchaseDeferred;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
	}
	
	/// <summary>
	/// Uses unscaled real time, so a paused timescale does not stall the timeout; onInitailised
	/// clears the flag, which disables the component and stops this check from firing again.
	/// </summary>
	private void Update()
	{
		if(IsInitializing)
		{
			float deltaTime = Time.realtimeSinceStartup - timeInitStarted;
			if (deltaTime >= 5f) {
				onInitailised(UnibillState.CRITICAL_ERROR);
			}
		}
	}

	private void OnDestroy()
	{
		Unibiller.onPurchaseComplete -= onPurchaseCompleted;
		Unibiller.onPurchaseFailed -= onPurchaseFailed;
		Unibiller.onBillerReady -= onInitailised;
		Unibiller.onPurchaseDeferred -= onPurchaseDeferred;
		Unibiller.onTransactionsRestored -= onTransactionsRestored;

		instance = null;
		IsInitialised = false;
	}

	#endregion
	
	#region Public Methods

	/// <summary>
	/// The flag is set before Unibill starts, so the timeout clock runs from this call; the outcome
	/// arrives through onInitailised from Unibill or from the timeout.
	/// </summary>
	public static void Initialise()
	{
		IsInitializing = true;
		Unibiller.Initialise();
	}

	public static void PurchaseItem(string itemId)
	{
		if (PurchaseStarted != null)
			PurchaseStarted();

		// Taken on both paths before anything is credited, so the difference in
		// onPurchaseCompleted covers only this purchase.
		chipsBeforePurchase = (int)Unibiller.GetCurrencyBalance(goldChipsIdentifier);
		if(instance.DebugAllowPurchasesWithoutAppStore && Debug.isDebugBuild)
		{
			decimal chipsToGive = 0;
			decimal livesToGive = 0;

			switch(itemId)
			{
				case "com.belrolix.pokerpuzzle.product_1":
					chipsToGive = 1000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_2":
					chipsToGive = 4000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_3":
					chipsToGive = 10000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_4":
					chipsToGive = 25000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_5":
					chipsToGive = 75000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_6":
					chipsToGive = 300000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_8":
					chipsToGive = 10000;
					break;
					
				case "com.belrolix.pokerpuzzle.product_9":
					livesToGive = 5;
					break;
					
				case "com.belrolix.pokerpuzzle.product_10":
					livesToGive = 15;
					break;
					
				case "com.belrolix.pokerpuzzle.product_11":
					livesToGive = 50;
					break;
			}

			// The disable-ads ID is tested first. Any ID that neither matches the switch nor is
			// the disable-ads ID falls through to the last branch and credits 0 chips.
			if (itemId == DisableAdsItemID)
			{
				Unibiller.CreditBalance(disableAdsIdentifier, 1);
			}
			else if (livesToGive > 0 )
			{
				Unibiller.CreditBalance(livesIdentifier, livesToGive);
			}
			else
			{
				Unibiller.CreditBalance(goldChipsIdentifier, chipsToGive);
			}

			// Finds the item in Unibill's list by ID; if nothing matches, the null item is only
			// logged as a warning in onPurchaseCompleted, and no completion event is raised.
			onPurchaseCompleted(PurchaseableItems.FirstOrDefault(item => item.Id == itemId));
		}
		else
		{
			// Store path; the result comes back later through onPurchaseCompleted,
			// onPurchaseFailed or onPurchaseDeferred.
			Unibiller.initiatePurchase(itemId);
		}
	}
	
	#endregion
	
	#region Private Methods

	/// <summary>
	/// Any state other than CRITICAL_ERROR counts as ready.
	/// </summary>
	private static void onInitailised(UnibillState state)
	{
		IsInitializing = false;
		
		if(state != UnibillState.CRITICAL_ERROR)
		{
			IsInitialised = true;
			
			if (InitialiseSuccess != null)
				InitialiseSuccess();
		}
		else
		{
			if (InitialiseFailure != null)
				InitialiseFailure();
		}
	}

	private static void onPurchaseCompleted(PurchasableItem item)
	{
		if (item == null)
		{
			Debug.LogWarning("InAppPurchaseManager::onPurchaseCompleted - Invalid purchase item.");
			return;
		}
		
		LastPurchasedItem = item;
		Debug.Log("Purchase Complete: " + item);
		bool success = true;

		switch(item.Id)
		{
			case "com.belrolix.pokerpuzzle.product_1":
			case "com.belrolix.pokerpuzzle.product_2":
			case "com.belrolix.pokerpuzzle.product_3":
			case "com.belrolix.pokerpuzzle.product_4":
			case "com.belrolix.pokerpuzzle.product_5":
			case "com.belrolix.pokerpuzzle.product_6":
			case "com.belrolix.pokerpuzzle.product_8":
			{
				// The reward comes from the Unibill balance change, not from a fixed table. By the
				// time this runs, the debug credit or the store credit has already been applied.
				int chipsBought = (int)Unibiller.GetCurrencyBalance(goldChipsIdentifier) - chipsBeforePurchase;
				// Analytics are logged only when the store supplied a localized price.
				if (!String.IsNullOrEmpty(item.localizedPriceString))
				{
					logPurchaseOrLoadProductData(item, chipsBought, ItemPurchasedEnum.Chips);
				}
				
				// A zero or negative difference marks the purchase as failed, which skips the
				// sound and save below; the UserData counters still receive the difference.
				if (chipsBought <= 0)
				{
					Debug.LogError(string.Format("Purchasing 0 chips for some reason.\nItem: {0}, Currency Balance: {1}, ChipsBeforePurchase: {2}",
					                             item.name, Unibiller.GetCurrencyBalance(goldChipsIdentifier), chipsBeforePurchase));
					success = false;
				}

				UserData.Chips += chipsBought;
				UserData.CoinsBought += chipsBought;
				break;
			}
		
			// Ad removal sets a persistent flag, hides the banner at once and logs an amount of 1.
			case "com.belrolix.pokerpuzzle.product_7":
				UserData.DisableAllAds = true;
				AdManager.TurnOffAd("GameScreenBannerAds");
				if (!String.IsNullOrEmpty(item.localizedPriceString))
				{
					logPurchaseOrLoadProductData(item, 1, ItemPurchasedEnum.DisableAds);
				}
				break;
		
			// Life amounts are fixed here and match the debug credits in PurchaseItem.
			case "com.belrolix.pokerpuzzle.product_9":
				UserData.Lives += 5;
				if (!String.IsNullOrEmpty(item.localizedPriceString))
				{
					logPurchaseOrLoadProductData(item, 5, ItemPurchasedEnum.Lives);
				}
				break;
		
			case "com.belrolix.pokerpuzzle.product_10":
				UserData.Lives += 15;
				if (!String.IsNullOrEmpty(item.localizedPriceString))
				{
					logPurchaseOrLoadProductData(item, 15, ItemPurchasedEnum.Lives);
				}
				break;
			
			case "com.belrolix.pokerpuzzle.product_11":
				UserData.Lives += 50;
				if (!String.IsNullOrEmpty(item.localizedPriceString))
				{
					logPurchaseOrLoadProductData(item, 50, ItemPurchasedEnum.Lives);
				}
				break;
		
			default:
				success = false;
				Debug.LogError("Unknown item ID purchased: " + item.Id);
				break;
		}
		
		// Only a successful grant is saved; the success event comes later, from the save callback.
		if (success)
		{
			GameManager.SoundManager.PlaySound("BuyChips");
			SavePurchase();
			return;
		}
	}

	/// <summary>
	/// A failed purchase clears LastPurchasedItem and reports false; no reward is granted.
	/// </summary>
	private static void onPurchaseFailed(PurchaseFailedEvent purchaseFailed)
	{
		LastPurchasedItem = null;

		if (PurchaseCompleted != null)
			PurchaseCompleted(false);
	}

	/// <summary>
	/// A deferred purchase is reported to listeners as a cancellation.
	/// </summary>
	private static void onPurchaseDeferred(PurchasableItem item)
	{
		LastPurchasedItem = null;
		
		if (PurchaseCanceled != null)
			PurchaseCanceled();
	}
	
	private static void onTransactionsRestored(bool restored)
	{
		if (restored == true)
		{
			AnalyticsManager.LogRestorePurchasesSuccess();
		}
		
		if (PurchasesRestored != null)
			PurchasesRestored(restored);
	}

	/// <summary>
	/// Both save handlers are added before each save, and each handler removes both. Only one of
	/// them runs per attempt, and retries do not stack subscriptions.
	/// </summary>
	private static void SavePurchase()
	{
		UserData.UserDataSaveSuccess += UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure += UserDataSaveFailureHandler;
		
		UserData.SaveUserData();
	}

	private static void UserDataSaveSuccessHandler()
	{
		UserData.UserDataSaveSuccess -= UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;

		if (PurchaseCompleted != null)
			PurchaseCompleted(true);
	}

	/// <summary>
	/// Reports failure and then shows a retry popup; choosing Ok in RepromptCB runs SavePurchase
	/// again.
	/// </summary>
	private static void UserDataSaveFailureHandler()
	{
		UserData.UserDataSaveSuccess -= UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;
		LastPurchasedItem = null;

		if (PurchaseCompleted != null)
			PurchaseCompleted(false);

		uint DefaultButtonIndex = 3;
		MessagePopup.Activate(
			Localization.Get("288"), Localization.Get("347"), DefaultButtonIndex,
			RepromptCB,
			Localization.Get("348"),
			Localization.Get("349"));
	}

	private static void RepromptCB(MessagePopup.Responses response)
	{
		if(response == MessagePopup.Responses.Ok)
		{
			SavePurchase();
		}
	}

	public static void RestorePurchases()
	{
		Unibiller.restoreTransactions();
	}
	
	/// <summary>
	/// Price data is fetched from the web service on the first logged purchase and cached in
	/// productPriceData; later purchases log at once.
	/// </summary>
	private static void logPurchaseOrLoadProductData(PurchasableItem item, int amountPurchased, ItemPurchasedEnum itemPurchased)
	{
		if (productPriceData != null)
		{
			logPurchase(item, amountPurchased, itemPurchased);
		}
		else
		{
			RetrieveProductPriceDataCommand priceData = new RetrieveProductPriceDataCommand();
			WebServiceManager.ExecuteUncheckedCommand<RetrieveProductPriceDataResponse>(priceData, (response) =>
          	{
				productPriceData = response;
				logPurchase(item, amountPurchased, itemPurchased);
			});
		}
	}
	
	private static void logPurchase(PurchasableItem item, int amountPurchased, ItemPurchasedEnum itemPurchased)
	{
		// Matches the server product Code to the Unibill item Id to get the USD price.
		ProductPriceDataResponse priceInfo = productPriceData.Products.FirstOrDefault(product => product.Code == item.Id);
		
		switch (itemPurchased)
		{
			case ItemPurchasedEnum.Chips:
				AnalyticsManager.LogChipPurchase(UserData.Chips, amountPurchased, priceInfo.PriceInUSD, item.localizedPriceString, UserData.OverallScenarioProgress);
				break;
			
			case ItemPurchasedEnum.Lives:
				AnalyticsManager.LogLivesBought(amountPurchased, priceInfo.PriceInUSD, item.localizedPriceString, UserData.OverallScenarioProgress);
				break;
			
			case ItemPurchasedEnum.DisableAds:
				AnalyticsManager.LogDisableAdsBought(priceInfo.PriceInUSD, item.localizedPriceString, UserData.OverallScenarioProgress);
				break;
		}
	}
	
	#endregion

	#region Private Members

	private static InAppPurchaseManager instance = null;
	
	// Identifiers
	private static string goldChipsIdentifier = "Chips";
	/// <summary>
	/// Unibill currency names: the debug path credits them, and the chip name is also read for the
	/// before/after difference.
	/// </summary>
	private static string disableAdsIdentifier = "Disable Ads";
	private static string livesIdentifier = "Lives";
	
	private static RetrieveProductPriceDataResponse productPriceData = null;

	/// <summary>
	/// Real-time start of the pending initialization, compared in Update against the 5-second
	/// limit.
	/// </summary>
	private static float timeInitStarted = 0f;
	private static bool isInitializing = false;

	#endregion
}
