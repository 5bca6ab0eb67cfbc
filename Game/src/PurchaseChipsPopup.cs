/*
 * In-app store popup with coin, lives and other tabs. Show picks a tab, subscribes to the purchase
 * manager's events and either starts store initialisation or goes straight to the loaded view;
 * Hide unsubscribes and raises Completed with whether a purchase succeeded. A small state machine,
 * GoToState with paired Begin and End methods, switches between loading, failed, loaded and
 * purchase-in-progress content, and purchase results show a message popup and return it to the
 * loaded view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PurchaseChipsPopup : ScalingPopup
{
	/// <summary>
	/// Matched to store items by ItemId when the catalogue loads; items with no matching button are
	/// skipped.
	/// </summary>
	[SerializeField]
	private List<InAppPurchaseMenuItemButton> MenuItemButtons;
	[SerializeField]
	private GameObject loadSucceededContent;
	[SerializeField]
	private GameObject loadingContent;
	[SerializeField]
	private GameObject loadFailedContent;
	[SerializeField]
	private UIButton restorePurchasesButton;
	[SerializeField]
	private UISprite coinsTabButton;
	[SerializeField]
	private UISprite livesTabButton;
	[SerializeField]
	private UISprite otherTabButton;
	[SerializeField]
	private UIGrid coinsTabGrid;
	[SerializeField]
	private UIGrid livesTabGrid;
	[SerializeField]
	private UIGrid otherTabGrid;
	/// <summary>
	/// Sprite names swapped onto the tab buttons to mark which tab is selected.
	/// </summary>
	[SerializeField]
	private string tabActiveSprite;
	[SerializeField]
	private string tabInactiveSprite;
	[SerializeField]
	private TweenScale rootTween;
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// Set on a successful purchase, reset on each Show, reported through Completed on Hide.
	/// </summary>
	private bool wasPurchaseMade = false;

	public event Action<bool> Completed;

	public bool IsActive {
		// True from Show until the hide animation finishes and HideComplete returns the state to
		// None.
		get { return state != State.None; }
	}
	public bool InputBlockerActive {
		get { return blocker.gameObject.activeInHierarchy; }
	}
	public enum Tabs {
		None,
		Coins,
		Lives,
		Other
	}
	/// <summary>
	/// None until the first Show, which always replaces it with a real tab.
	/// </summary>
	private Tabs currentTab = Tabs.None;

	private enum State { None, Downloading, DownloadFailed, DownloadSucceeded, AttemptingPurchase }
	private State state = State.None;
	/// <summary>
	/// One-shot tab request set by ShowLives and ShowCoins; Show applies it and clears it back to
	/// None.
	/// </summary>
	public Tabs defaultTab = Tabs.None;

	/// <summary>
	/// Re-requesting the current state does nothing, so its setup is not rerun; otherwise the old
	/// content is turned off before the new content is turned on, and the scroll view is reset to
	/// fit it.
	/// </summary>
	private void GoToState(State newState)
	{
		if(state != newState)
		{
			EndState();
			state = newState;
			BeginState();
			scrollView.ResetPosition();
		}
	}

	private void BeginState()
	{
		switch(state)
		{
			case State.None:
				break;
			case State.Downloading:
				BeginStateDownloading();
				break;
			case State.DownloadFailed:
				BeginStateDownloadFailed();
				break;
			case State.DownloadSucceeded:
				BeginStateDownloadSucceeded();
				break;
			case State.AttemptingPurchase:
				BeginStateAttemptingPurchase();
				break;
			default:
				// Only reached if a State value is added without a case here.
				Debug.LogError(GetType().ToString() + " entering unimplemented state " + state, this);
				break;
		}
	}

	private void EndState()
	{
		switch(state)
		{
			case State.None:
				break;
			case State.Downloading:
				EndStateDownloading();
				break;
			case State.DownloadFailed:
				EndStateDownloadFailed();
				break;
			case State.DownloadSucceeded:
				EndStateDownloadSucceeded();
				break;
			case State.AttemptingPurchase:
				EndStateAttemptingPurchase();
				break;
			default:
				break;
		}
	}

	private void BeginStateDownloading()
	{
		// Loading and failed messages are centred, while the item list in DownloadSucceeded is
		// pivoted to the top.
		scrollView.contentPivot = UIWidget.Pivot.Center;
		loadingContent.SetActive(true);
		// Restore is enabled only in DownloadSucceeded; each other Begin method disables it.
		restorePurchasesButton.enabled = false;
	}

	private void EndStateDownloading()
	{
		loadingContent.SetActive(false);
	}

	private void BeginStateDownloadFailed()
	{
		scrollView.contentPivot = UIWidget.Pivot.Center;
		loadFailedContent.SetActive(true);
		restorePurchasesButton.enabled = false;
	}

	private void EndStateDownloadFailed()
	{
		loadFailedContent.SetActive(false);
	}

	/// <summary>
	/// Fills the buttons from the current store catalogue; also called directly after a completed
	/// purchase to refresh them, e.g. hiding the ad-removal row once ads are disabled.
	/// </summary>
	private void BeginStateDownloadSucceeded()
	{
		foreach(PurchasableItem item in InAppPurchaseManager.PurchaseableItems)
		{
			InAppPurchaseMenuItemButton menu = MenuItemButtons.FirstOrDefault(button => button.ItemId == item.Id);
			if(menu != null)
			{
				// When ads are already disabled, that button's parent row is renamed and hidden
				// instead of filled in.
				if(item.Id == InAppPurchaseManager.DisableAdsItemID &&  UserData.DisableAllAds)
				{
					GameObject menuParent = menu.gameObject.transform.parent.gameObject;
					menuParent.name = "LAST Disable Ads";
					menuParent.SetActive(false);
				}
				else
				{
					menu.ItemId = item.Id;
					// A fixed suffix is removed from the store title before display.
					menu.SetDescription(item.localizedTitle.Replace("(Swap Drop Poker)", string.Empty));
					menu.priceLabel.text = item.localizedPriceString;
				}
			}
		}
		scrollView.contentPivot = UIWidget.Pivot.Top;
		loadSucceededContent.SetActive(true);
		restorePurchasesButton.enabled = true;
	}

	private void EndStateDownloadSucceeded()
	{
		loadSucceededContent.SetActive(false);
	}

	private void BeginStateAttemptingPurchase()
	{
		// The loading overlay covers the screen while the store handles a purchase or restore.
		UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);
		restorePurchasesButton.enabled = false;
	}

	private void EndStateAttemptingPurchase()
	{
		UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
	}

	private void Awake()
	{
		// ScalingPopup animates through tweener, so it is pointed at this popup's root tween
		// before Start or Show can use it.
		tweener = rootTween;
	}

	public void ShowLives()
	{
		defaultTab = Tabs.Lives;
		Show();
	}

	public void ShowCoins()
	{
		defaultTab = Tabs.Coins;
		Show();
	}

	public override void Show()
	{
		base.Show();

		// Falls back to Coins on the first show, or when the Other tab is selected and ads are
		// already disabled.
		if(currentTab == Tabs.None || (currentTab == Tabs.Other && UserData.DisableAllAds))
		{
			SetupTabs(Tabs.Coins);
		}

		// A tab requested by ShowLives or ShowCoins overrides that fallback and is then consumed.
		if(defaultTab != Tabs.None)
		{
			SetupTabs(defaultTab);
			defaultTab = Tabs.None;
		}

		// The catalogue is fetched only until the manager reports itself initialised; later shows
		// reuse it.
		if (InAppPurchaseManager.IsInitialised == false)
		{
			GoToState(State.Downloading);
			IAPInit();
		}
		else
		{
			GoToState(State.DownloadSucceeded);
		}

		wasPurchaseMade = false;

		// Removed again in Hide, so these handlers react to store events only between Show and
		// Hide.
		InAppPurchaseManager.PurchaseStarted += PurchaseStartedHandler;
		InAppPurchaseManager.PurchaseCompleted += PurchaseCompletedHandler;
		InAppPurchaseManager.PurchaseCanceled += PurchaseCanceled;
		InAppPurchaseManager.PurchasesRestored += PurchasesRestored;
	}

	public override void Hide()
	{		
		InAppPurchaseManager.PurchaseStarted -= PurchaseStartedHandler;
		InAppPurchaseManager.PurchaseCompleted -= PurchaseCompletedHandler;
		InAppPurchaseManager.PurchaseCanceled -= PurchaseCanceled;
		InAppPurchaseManager.PurchasesRestored -= PurchasesRestored;

		base.Hide();

		// Raised when the hide starts, not when its animation finishes.
		if (Completed != null)
		{
			Completed(wasPurchaseMade);
		}
	}

	protected override void HideComplete()
	{
		base.HideComplete();
		// The state returns to None only after the hide animation, so the current content stays
		// visible while the popup shrinks.
		GoToState(State.None);
	}

	private void IAPInit()
	{
		// Both handlers remove both subscriptions on either outcome, so a retry starts with no
		// leftover handlers.
		InAppPurchaseManager.InitialiseFailure		+= IAPInitFailureHandler;
		InAppPurchaseManager.InitialiseSuccess		+= IAPInitSuccessHandler;
		
		InAppPurchaseManager.Initialise();
	}

	private void IAPInitFailureHandler()
	{
		InAppPurchaseManager.InitialiseFailure		-= IAPInitFailureHandler;
		InAppPurchaseManager.InitialiseSuccess		-= IAPInitSuccessHandler;
		GoToState(State.DownloadFailed);
	}

	private void IAPInitSuccessHandler()
	{
		InAppPurchaseManager.InitialiseFailure		-= IAPInitFailureHandler;
		InAppPurchaseManager.InitialiseSuccess		-= IAPInitSuccessHandler;
		GoToState(State.DownloadSucceeded);
	}

	/// <summary>
	/// Turns every grid off and every tab button inactive, then enables just the chosen pair;
	/// selecting the current tab again does nothing.
	/// </summary>
	private void SetupTabs(Tabs nextTab)
	{
		if(nextTab != currentTab)
		{
			currentTab = nextTab;

			coinsTabGrid.gameObject.SetActive(false);
			livesTabGrid.gameObject.SetActive(false);
			otherTabGrid.gameObject.SetActive(false);

			coinsTabButton.spriteName = tabInactiveSprite;
			livesTabButton.spriteName = tabInactiveSprite;
			otherTabButton.spriteName = tabInactiveSprite;

			switch(currentTab)
			{
			case Tabs.Coins:
				coinsTabGrid.gameObject.SetActive(true);
				coinsTabButton.spriteName = tabActiveSprite;
				break;
			case Tabs.Lives:
				livesTabGrid.gameObject.SetActive(true);
				livesTabButton.spriteName = tabActiveSprite;
				break;
			case Tabs.Other:
				otherTabGrid.gameObject.SetActive(true);
				otherTabButton.spriteName = tabActiveSprite;
				break;
			case Tabs.None:
				// None has no grid, so all three stay hidden.
				Debug.LogError("PurchaseChipsPopup::SetupTabs - Why are we setting the tabs to none?");
				break;
			}

			scrollView.ResetPosition();
		}
	}

	public void CoinsTabPressed()
	{
		SetupTabs(Tabs.Coins);
	}

	public void LivesTabPressed()
	{
		SetupTabs(Tabs.Lives);
	}

	public void OtherTabPressed()
	{
		SetupTabs(Tabs.Other);
	}
	private void PurchaseStartedHandler()
	{
		GoToState(State.AttemptingPurchase);
	}

	/// <summary>
	/// On success the item title goes into the success text, or a question mark if the item is
	/// unknown; on failure the failure text is formatted with the title when it is known.
	/// </summary>
	private void PurchaseCompletedHandler(bool wasSuccessful)
	{
		if (wasSuccessful)
		{
			wasPurchaseMade = true;
			if (InAppPurchaseManager.LastPurchasedItem != null)
			{
				MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), InAppPurchaseManager.LastPurchasedItem.localizedTitle.Replace("(Swap Drop Poker)", string.Empty)));
			}
			else
			{
				Debug.LogWarning("PurchaseChipsPopup::PurchaseCompletedHandler - Purchased item unknown.");
				MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("516"), "?"));
			}
		}
		else if (InAppPurchaseManager.LastPurchasedItem != null)
		{
			MessagePopup.Activate(Localization.Get("515"), string.Format(Localization.Get("517"), InAppPurchaseManager.LastPurchasedItem.localizedTitle.Replace("(Swap Drop Poker)", string.Empty)));
		}
		else
		{
			// Without a known item the failure text is shown without formatting.
			MessagePopup.Activate(Localization.Get("515"), Localization.Get("517"));
		}

		// Same rule as in Show: the Other tab gives way to Coins once ads are disabled.
		if(currentTab == Tabs.Other && UserData.DisableAllAds)
		{
			SetupTabs(Tabs.Coins);
		}

		// From AttemptingPurchase the loaded setup runs through GoToState; if already loaded,
		// GoToState would do nothing, so the setup is called directly to refresh the buttons.
		if(state == State.AttemptingPurchase)
		{
			GoToState(State.DownloadSucceeded);
		}
		else if(state == State.DownloadSucceeded)
		{
			BeginStateDownloadSucceeded();
		}		
	}

	/// <summary>
	/// A cancel only matters mid-purchase; in any other state nothing changes.
	/// </summary>
	private void PurchaseCanceled()
	{
		if (state == State.AttemptingPurchase)
		{
			GoToState(State.DownloadSucceeded);
		}
	}

	private void PurchasesRestored(bool restored)
	{
		if (restored)
		{
			MessagePopup.Activate(Localization.Get("515"), Localization.Get("518"));
		}
		else
		{
			MessagePopup.Activate(Localization.Get("515"), Localization.Get("519"));
		}

		if(currentTab == Tabs.Other && UserData.DisableAllAds)
		{
			SetupTabs(Tabs.Coins);
		}

		if (state == State.AttemptingPurchase)
		{
			GoToState(State.DownloadSucceeded);
		}
	}

	public void RetryButtonClicked()
	{
		// Restarts initialisation, subscribing the result handlers again.
		GoToState(State.Downloading);
		IAPInit();
	}

	public void RestorePurchasesClicked()
	{
		// Enters AttemptingPurchase first, so the overlay stays up until PurchasesRestored returns
		// to the loaded view.
		GoToState(State.AttemptingPurchase);
		AnalyticsManager.LogRestorePurchasesPressed();
		InAppPurchaseManager.RestorePurchases();
	}

	public void AskFriendsForLives()
	{
		AnalyticsManager.LogFriendRequestButtonClicked("PurchaseChipsPopup");
		// Hide runs first, raising Completed, before the friend request starts.
		Hide();
		UserData.AskFriendForLives();
	}
}
