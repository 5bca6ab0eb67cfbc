/*
 * Shows a discounted chip offer popup once per session after enough games have been played.
 * Completed games add to a saved counter, and InducePopup checks it against a static threshold
 * copied from the scene in Awake. If the purchase manager is not initialised, InducePopup starts
 * initialisation, and the success handler then calls Show. Show picks the offer, fills in the
 * labels and subscribes to purchase events, which Hide removes again; both paths raise
 * popupClosing so the caller can move on.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class ChipPromoPopUp : ScalingPopup
{
    /// <summary>
    /// Set by the first Awake only, so the static methods act on that first popup.
    /// </summary>
    private static ChipPromoPopUp instance = null;

    private string unibillID	    =		string.Empty;
    public UILabel numOfChips;
    public UILabel oldPrice;
    public UILabel newPrice;
    public GameObject root;

    public int AppearAfterXGames;

    [SerializeField] private UILabel percentDiscount;

    public static System.Action popupClosing;

    private static bool shownThisSession;

    /// <summary>
    /// Static copy of AppearAfterXGames, so the static InducePopup can read it.
    /// </summary>
    private static int afterXGames;

    Regex filter;

    public void Awake()
    {
        // Matches every non-digit character, so prices can be reduced to bare digits for the
        // discount sum.
        filter = new Regex("[^0-9]");
        afterXGames = AppearAfterXGames;
        GameplayScreen.GameCompleted += HandleGameCompleted;

		if (instance == null) {
			instance = this;
		}

        shownThisSession = false;
    }


    public static bool IsActive()
    {
        // Throws if no popup has run Awake yet, because instance is still null.
        return instance.root.activeInHierarchy;
    }

    public override void Show()
    {
        Tweener.ResetToBeginning();

        DecideWhichOffer();

        // With no offer chosen, the popup is never shown, but popupClosing still fires so the
        // caller is not left waiting.
        if (unibillID == string.Empty)
        {
            if (popupClosing != null)
            {
                popupClosing();
            }
            return;
        }
        ChangeDisplay();
        // These handlers stay subscribed until Hide removes them.
        InAppPurchaseManager.PurchaseCompleted += HandlePurchaseCompleted;
        InAppPurchaseManager.PurchaseCanceled += HandlePurchaseCanceled;

        shownThisSession = true;

        AnalyticsManager.LogChipDiscountShown();

        base.Show();
    }

    public override void Hide()
    {
        // A null last purchase is read as the player leaving without buying.
        if (InAppPurchaseManager.LastPurchasedItem == null)
        {
            AnalyticsManager.LogChipDiscountDismissed();
        }

        InAppPurchaseManager.PurchaseCompleted -= HandlePurchaseCompleted;
        InAppPurchaseManager.PurchaseCanceled -= HandlePurchaseCanceled;
        if (popupClosing != null)
        {
            popupClosing();
        }
        base.Hide();
    }

    void HandleGameCompleted(int arg1, int arg2, PowerupType[] arg3)
    {
        // Counts games only when no scenario is set or the scenario number is above 1.
        if (ScenarioManager.CurrentScenarioNumber > 1 || ScenarioManager.CurrentScenario == null)
        {
            UserData.NumGamesForPopup += 1;
        }
    }

    void HandlePurchaseCanceled()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
    }


    public static bool InducePopup()
    {
        if (UserData.NumGamesForPopup >= afterXGames && !shownThisSession)
        {
            // The counter is cleared before Show or initialisation runs, so a failed
            // initialisation still uses up this trigger.
            UserData.NumGamesForPopup = 0;

            if (!InAppPurchaseManager.IsInitialised)
            {
                instance.InitializeIAP();
            }
            else
            {
                instance.Show();
            }
            // Returns true whenever the threshold is met, even though the popup may only appear
            // after initialisation finishes.
            return true;
        }

        return false;
    }


    public void DecideWhichOffer()
    {
        int[] numOfPurchases = new int[InAppPurchaseManager.PurchaseableItems.Length];
        int counter = 0;
        foreach (PurchasableItem item in InAppPurchaseManager.PurchaseableItems)
        {
            numOfPurchases[counter] = Unibiller.GetPurchaseCount(item.Id);
            counter += 1;
        }

        int purchasedChips = 0;

        // Stops at the first item bought at least once, so purchasedChips ends up as either 0 or
        // 1.
        for (int i = 0; i < numOfPurchases.Length; i++)
        {
            if (numOfPurchases[i] > 0)
            {
                purchasedChips += 1;
                break;
            }
        }

        // Both branches assign the same product ID.
        if (purchasedChips > 0)
        {
            unibillID = "com.belrolix.pokerpuzzle.product_8";
        }
        else
        {
            unibillID = "com.belrolix.pokerpuzzle.product_8";
        }
    }

    public void ChangeDisplay()
    {
        // If no item matches unibillID, this empty item stays as the one compared against in the
        // next loop.
        PurchasableItem discountedItem = new PurchasableItem();
        foreach (PurchasableItem item in InAppPurchaseManager.PurchaseableItems)
        {
            if (item.Id == unibillID)
            {
                // Removes a fixed suffix from the store name before it is put into the localized
                // text.
                numOfChips.text = string.Format(Localization.Get("588"), (item.name.Replace("(Swap Drop Poker)", string.Empty)));
                newPrice.text = item.localizedPriceString + "!";

                discountedItem = item;
                break;
            }
        }

        foreach (PurchasableItem item in InAppPurchaseManager.PurchaseableItems)
        {
            // The old price comes from a different product with the same description; if there are
            // several, the last match wins.
            if (item.Id != discountedItem.Id && item.description == discountedItem.description)
            {
                oldPrice.text = item.localizedPriceString;
            }
        }

        // Example: a new price of "$2.99!" becomes 299 and an old price of "$4.99" becomes 499;
        // 100 minus 299/499 times 100 gives 40.08, and the first two characters, "40", are shown.
        percentDiscount.text = string.Format(Localization.Get("334"), (100f - (float.Parse(filter.Replace(newPrice.text, string.Empty)) / float.Parse(filter.Replace(oldPrice.text, string.Empty)) * 100f)).ToString().Substring(0, 2));
    }

    #region IAP Specific Stuff

    public void InitializeIAP()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);
        InAppPurchaseManager.InitialiseFailure += HandleInitialiseFailure;
        // Both handlers unsubscribe themselves, so repeated initialisation does not pile up
        // subscriptions.
        InAppPurchaseManager.InitialiseSuccess += HandleInitialiseSuccess;

        InAppPurchaseManager.Initialise();
    }

    void HandleInitialiseSuccess()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
        InAppPurchaseManager.InitialiseFailure -= HandleInitialiseFailure;
        InAppPurchaseManager.InitialiseSuccess -= HandleInitialiseSuccess;

        Show();
    }

    void HandleInitialiseFailure()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
        InAppPurchaseManager.InitialiseFailure -= HandleInitialiseFailure;
        InAppPurchaseManager.InitialiseSuccess -= HandleInitialiseSuccess;
    }

    public void BeginPurchase()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);
        // Both the completed and cancelled handlers hide the loading screen that was turned on
        // here.
        InAppPurchaseManager.PurchaseItem(unibillID);
    }

    #endregion

    /// <summary>
    /// obj is the success flag; only a successful purchase with a known item closes the popup.
    /// </summary>
    void HandlePurchaseCompleted(bool obj)
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);

        if (obj)
        {
            if (InAppPurchaseManager.LastPurchasedItem != null)
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), InAppPurchaseManager.LastPurchasedItem.localizedTitle.Replace("(Swap Drop Poker)", string.Empty)));
                AnalyticsManager.LogChipDiscountPurchased();
                Hide();
            }
            else
            {
                Debug.LogWarning("PurchaseChipsPopup::PurchaseCompletedHandler - Purchased item unknown.");
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), "?"));
            }
        }
        else
        {
            if (InAppPurchaseManager.LastPurchasedItem != null)
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("517"), InAppPurchaseManager.LastPurchasedItem.localizedTitle.Replace("(Swap Drop Poker)", string.Empty)));
            } else
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("517"), "?"));
            }
        }
    }
}
