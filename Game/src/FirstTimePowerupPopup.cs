/*
 * Queues power-up types and, from Update, shows them one at a time whenever no blocking popup is
 * open. isActive is set in Next and cleared only in HideComplete, so the next queued item waits
 * until the hide animation has finished. Items are shown only when the new-power-up popup is not
 * disabled and the current scenario has progress below 1. In any other case Update discards the
 * whole queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstTimePowerupPopup : ScalingPopup {
	public UILabel title;
	public UILabel powerupName;
	public UILabel powerupDesc;
	public UILabel powerupCost;
	public UISprite powerupIcon;
	public UILabel buttonCost;

	private List<PowerupType> queue;
	private PowerupType current;
	private bool isActive;
	
	private void Awake() {
		queue = new List<PowerupType>();
		isActive = false;
	}

	private void Update() {
		if(isActive || queue.Count == 0 || ReferenceManager.Object.PurchaseChipsPopup.IsActive || FriendUnlockPopup.IsActive || TutorialPopup.IsAnInstanceActive) {
			return;
		}

		if (!ScenarioManager.GameplaySettings.Powerups.DisableNewPowerupPopup && UserData.ScenarioProgress(ScenarioManager.CurrentScenarioNumber) < 1) {
			current = queue[0];
			// Items are taken first in, first out.
			queue.RemoveAt(0);		
			
			Next();
		} else {
			// Cleared rather than kept, so power-ups queued while the popup is not allowed are
			// never shown later.
			queue.Clear();
		}
	}

	public void AddToQueue(PowerupType pow) {
		queue.Add(pow);
	}

	private void Next() {
        UserData.LogFirstTimeSeeingPowerup(current);
		isActive = true;

		powerupName.text = PowerupManager.PowerupTitle(current);
		powerupDesc.text = PowerupManager.PowerupDescription(current);
		powerupIcon.spriteName = PowerupManager.PowerupSprite(current);
		// The cost is formatted into localized string 806, and the buy button reuses the same
		// text.
		powerupCost.text = string.Format(Localization.Get("806"), PowerupManager.PowerupCost(current));
		buttonCost.text = powerupCost.text;
		
		Show();
	}
	
	public void OKClicked() {
		Hide();
	}
	
	public void BuyClicked() {
		Hide();

		// If the player has too few chips, the chip store opens on its coins tab instead of
		// buying.
		if(UserData.Chips >= PowerupManager.PowerupCost(current)) {
			PowerupManager.BuyPowerup(current);
		} else {
			ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
			ReferenceManager.Object.PurchaseChipsPopup.Show();
		}
	}
	
	public void AskFriendsButtonPressed() {
		AnalyticsManager.LogFriendRequestButtonClicked("FirstTimePowerupPopup");
		Hide();
		UserData.AskFriendForPowerup(current);
	}
	
	protected override void HideComplete() {
		base.HideComplete();
		isActive = false;
	}

}
