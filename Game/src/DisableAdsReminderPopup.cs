/*
 * Shows a once-per-session reminder popup offering the disable-ads purchase, and dims the rest of
 * the UI while it is open. Callers use TryShow: a true result means the popup is open or waiting
 * on store initialization, and the caller should wait for popupFinishedOneTime. If the store is
 * not ready yet, TryShow initializes it first and shows the popup from the success handler. The
 * buy button closes the popup and then starts the purchase, whose result arrives through store
 * events.
 */
using System;
using System.Linq;
using UnityEngine;

public class DisableAdsReminderPopup : MonoBehaviour
{
    public UILabel priceLabel;
    public UITweener tween;
    public GameObject root;

    private static DisableAdsReminderPopup instance;
    /// <summary>
    /// Counts every TryShow call, including calls that return early because ads are off.
    /// </summary>
    private static int showAttempts;
    private static bool hasShownThisSession;

    /// <summary>
    /// Hide copies this delegate and clears it before invoking, so each subscriber runs once per
    /// popup.
    /// </summary>
    public static Action popupFinishedOneTime = null;

    private void Awake()
    {
        // A later instance still replaces the static reference, so TryShow drives the most
        // recently awakened popup.
        if (instance != null)
        {
            Debug.LogError("DisableAdsReminderPopup::Awake - More then 1 instance in the heirarchy: reduce to 1.");
        }
        instance = this;

        // Both counters live in static fields, so each Awake starts the attempt count and the
        // once-per-session flag over.
        showAttempts = 0;
        hasShownThisSession = false;
    }

    public static bool TryShow()
    {
        showAttempts++;

        if (UserData.DisableAllAds || !UserData.EnableBannerAds && !UserData.EnableInterstitialAds)
        {
            return false;
        }

        // Example: calls 1 and 2 leave showAttempts at 1 and 2, so they return false; call 3 gives
        // 3 and can show the popup if it has not yet been shown.
        if (hasShownThisSession || showAttempts <= 2)
        {
            return false;
        }

        // Do not continue automatically or let the player interract with the rest of the game.
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);

        // Initialize billing and enable the popup if it can successfully do so.
        if (!InAppPurchaseManager.IsInitialised)
        {
            instance.InitializeInAppPurchases();
        }
        else
        {
            // Update the price.
            instance.priceLabel.text = InAppPurchaseManager.PurchaseableItems.FirstOrDefault(item => item.Id == InAppPurchaseManager.DisableAdsItemID).localizedPriceString;
            instance.Show();
        }

        // This is also returned while billing initializes, because the popup appears later from
        // InAppPurchaseInitSuccess.
        return true;
    }


    private void Show()
    {
        root.SetActive(true);
        tween.ResetToBeginning();
        tween.Play(true);

        hasShownThisSession = true;
    }

    private void Hide()
    {
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        root.SetActive(false);

        // Clearing before the call keeps any handler the callback adds for the next popup.
        Action callback = popupFinishedOneTime;
        popupFinishedOneTime = null;

        if (callback != null)
        {
            callback();
        }
    }

    public void OnBuyButtonPressed()
    {
        // Hiding first fires popupFinishedOneTime right away, so the caller's screen change does
        // not wait for the store.
        Hide();
        PurchaseItem();
    }

    public void OnDoneButtonPressed()
    {
        Hide();
    }

    private void InitializeInAppPurchases()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);

        // Subscribing before Initialise makes sure the result events are caught.
        InAppPurchaseManager.InitialiseSuccess += InAppPurchaseInitSuccess;
        InAppPurchaseManager.InitialiseFailure += InAppPurchaseInitFailure;
        InAppPurchaseManager.Initialise();
    }

    private void InAppPurchaseInitSuccess()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);

        InAppPurchaseManager.InitialiseSuccess -= InAppPurchaseInitSuccess;
        InAppPurchaseManager.InitialiseFailure -= InAppPurchaseInitFailure;

        // A missing item list or item still shows the popup, with "?" as the price.
        PurchasableItem item = InAppPurchaseManager.PurchaseableItems == null ? null :
            InAppPurchaseManager.PurchaseableItems.FirstOrDefault(purchasable => purchasable.Id == InAppPurchaseManager.DisableAdsItemID);

        priceLabel.text = item != null ? item.localizedPriceString : "?";
        Show();
    }

    private void InAppPurchaseInitFailure()
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);

        InAppPurchaseManager.InitialiseSuccess -= InAppPurchaseInitSuccess;
        InAppPurchaseManager.InitialiseFailure -= InAppPurchaseInitFailure;

        // Marking the popup as shown stops later TryShow calls this session from retrying
        // initialization.
        hasShownThisSession = true;

        if (popupFinishedOneTime != null)
        {
            popupFinishedOneTime();
        }
    }

    private void PurchaseItem()
    {
        InAppPurchaseManager.PurchaseCompleted += PurchaseDone;
        InAppPurchaseManager.PurchaseCanceled += PurchaseCanceled;
        InAppPurchaseManager.PurchaseItem(InAppPurchaseManager.DisableAdsItemID);
    }

    private void PurchaseDone(bool wasSuccessful)
    {
        // Both handlers are removed on every outcome, so the next purchase attempt subscribes them
        // only once.
        InAppPurchaseManager.PurchaseCompleted -= PurchaseDone;
        InAppPurchaseManager.PurchaseCanceled -= PurchaseCanceled;

        if (wasSuccessful)
        {
            if (InAppPurchaseManager.LastPurchasedItem != null)
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), InAppPurchaseManager.LastPurchasedItem.localizedTitle));
            }
            else
            {
                Debug.LogWarning("DisableAdsReminderPopup::PurchaseDone - Purchased item unknown.");
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), "?"));
            }
        }
        else
        {
            if (InAppPurchaseManager.LastPurchasedItem != null)
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("517"), InAppPurchaseManager.LastPurchasedItem.localizedTitle));
            }
            else
            {
                MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("517"), "?"));
            }
        }
    }

    private void PurchaseCanceled()
    {
        // A canceled purchase shows no message and only detaches the handlers.
        InAppPurchaseManager.PurchaseCompleted -= PurchaseDone;
        InAppPurchaseManager.PurchaseCanceled -= PurchaseCanceled;
    }
}
