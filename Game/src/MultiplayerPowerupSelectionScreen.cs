/*
 * Runs the multiplayer powerup selection screen. While the screen is enabled it listens for clicks
 * on inventory slots and for the end of a screen change, and it refreshes the selection list each
 * time it is enabled. The first transition that completes may open the discount popup for a random
 * discounted powerup. This happens at most once for each screen object, because discountOfferMade
 * is only ever set to true. Leaving for the previous screen or for gameplay first prepares the
 * scrolling grid for the transition.
 */
using System;
using UnityEngine;

public sealed class MultiplayerPowerupSelectionScreen : GameScreen
{
	public UIPanel dialogPanel;
	public PowerupSelectionList powerupSelectionList;

	[SerializeField] private ScrollingGrid scrollingGrid;
	[SerializeField] private PowerupDiscountPopup discountPopup;
	[SerializeField] private string previousScreenNavButtonKey;
	[SerializeField] private string nextScreenNavButtonKey;

	private bool discountOfferMade = false;

	public PowerupDiscountPopup DiscountPopup {
		get { return discountPopup; }
	}

	protected override void OnEnableScreen()
	{
		PowerupSelectionInventoryPowerup.PowerupClicked += PowerupClickedHandler;
		ScreenManager.ScreenChangeComplete += OnScreenTransitionComplete;
		powerupSelectionList.UpdateDisplay();
	}
	
	protected override void OnDisableScreen()
	{
		PowerupSelectionInventoryPowerup.PowerupClicked -= PowerupClickedHandler;
		// On disable the grid is prepared with false, while GoBack and StartGame prepare it with
		// true before they leave the screen.
		scrollingGrid.PrepareForTransition(false);
		ScreenManager.ScreenChangeComplete -= OnScreenTransitionComplete;
	}

	public override void CreateSpaceForBannerAds()
	{
		ShrinkScrollingListsForBannerAds();
	}

	public override void RemoveSpaceForBannerAds()
	{
		RestoreScrollingListsFromBannerAds();
	}

	public override void GoBack() 
	{
		scrollingGrid.PrepareForTransition(true);
		//if we are passing through table details on the trip to this screen, 
		//then we want to go back to there rather than back to map
		if(GameManager.CurrentTable != null) {
			ScreenManager.GoBack(GameScreenType.TableDetails);	
		} else {
			ScreenManager.GoToScreen(GameScreenType.Map);
		}
	}
	
	public void StartGame()
	{
		scrollingGrid.PrepareForTransition(true);
		GameManager.SoundManager.FadeMusicOut(0.25f, 0);
		ScreenManager.GoToScreen(GameScreenType.Gameplay);
	}

	/// <summary>
	/// The handler removes itself, so the offer check runs only for the first transition that
	/// completes after each enable.
	/// </summary>
	private void OnScreenTransitionComplete()
	{
		ScreenManager.ScreenChangeComplete -= OnScreenTransitionComplete;
		PowerupType discountedPow;
		if (!discountOfferMade && PowerupManager.GetRandomDiscountedPowerup(out discountedPow)) {
			discountOfferMade = true;
			discountPopup.Activate(discountedPow);
		}
	}
	
	private void PowerupClickedHandler(PowerupSelectionInventoryPowerup powerup)
	{
		// A refund happens only when the inventory is not empty. The user gets back PowerupCost
		// for the slot's type, and the slot's inventory position is then removed.
		if (PowerupManager.PowerupInventoryCount > 0) {
			//remove the powerup and refund the used coins to the user
			UserData.Chips += PowerupManager.PowerupCost(powerup.Type);
			PowerupManager.RemovePowerup(powerup.positionInInventory);
			GameManager.SoundManager.PlaySound("PowerupDeselected");
		}
	}

}
