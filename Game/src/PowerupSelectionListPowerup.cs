/*
 * One powerup entry in the selection list, with two display states: Purchased when the type is in
 * the inventory and Purchasable when it is not. UpdateDisplay picks the state from the inventory,
 * while the inventory-changed handler switches state only when ownership of this type flips. Both
 * states use the same cost and discount labels, where a free powerup takes priority over a
 * percentage discount. Selecting an owned entry refunds it; otherwise the details popup opens.
 */
using UnityEngine;

public class PowerupSelectionListPowerup : MonoBehaviour
{
	private enum State {
		None,
		Purchasable,
		Purchased
	}

	public PowerupType powerupType { get; private set; } 
	
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel secondaryText;
	[SerializeField] private UISprite powerupSprite;
	[SerializeField] private UILabel discountLabel;
	[SerializeField] private UISprite checkMark;
	[SerializeField] private GameObject freeObject;
	[SerializeField] private UILabel amountLabel;

	[SerializeField] private UISprite background;
	private State state;

	/// <summary>
	/// There is no check against the current state, so the entry redraws even when newState is
	/// unchanged. This lets UpdateDisplay refresh the labels after a free grant.
	/// </summary>
	private void GoToState(State newState)
	{
		switch(newState) {
		case State.None: break;
		case State.Purchasable:
			SetDisplayPurchasable();
			break;
		case State.Purchased:
			SetDisplayPurchased();
			break;
		default:
			Debug.LogError("Attempting to go to unimplemented state: " + newState + " in " + GetType());
			break;
		}
		state = newState;
	}
	
	private void SetDisplayPurchasable()
	{
		background.spriteName = "Background_PowerupSelection";
		checkMark.enabled = false;
		SetCostAndDiscountLabels();
	}
	
	private void SetDisplayPurchased()
	{
		background.spriteName = "Background_PowerupSelection_Selected";
		checkMark.enabled = true;
		SetCostAndDiscountLabels();
	}

	private void SetCostAndDiscountLabels()
	{
		int numFreePowerups = UserData.GetNumFreePowerupsFromRequests(powerupType);
		// Here only ForceAllToBeFree adds a free one; a scenario that forces a single powerup does
		// not.
		if (ScenarioManager.GameplaySettings.Powerups.ForceAllToBeFree ) {
			numFreePowerups++;
		}

		// Both indicators are reset first so that an earlier free or discount display does not
		// stay on screen.
		discountLabel.enabled = false; 
		freeObject.SetActive(false);
		if(numFreePowerups > 0) {
			discountLabel.text = Localization.Get("333");
			discountLabel.enabled = true;

			freeObject.SetActive(true);
			amountLabel.text = numFreePowerups.ToString();

		}
		else if(PowerupManager.PowerupIsDiscounted(powerupType)) {
			// Computes the percent off from the discount factor; for example, a Discount of 0.8
			// gives RoundToInt(20.0), which is 20.
			int numPercent = Mathf.RoundToInt((1 - PowerupManager.Discount) * 100);
			discountLabel.text = string.Format(Localization.Get("334"), numPercent);
			discountLabel.enabled = true;
			secondaryText.enabled = true;
			secondaryText.text = Localization.Get("512");
		}
	}
	
	private void OnEnable()
	{
		PowerupManager.InventoryChanged += InventoryChangedHandler;
		PowerupManager.FriendGrantedPowerup += FreePowerupGranted;
	}
	
	private void OnDisable()
	{
		PowerupManager.InventoryChanged -= InventoryChangedHandler;
		PowerupManager.FriendGrantedPowerup -= FreePowerupGranted;
	}

	public void Setup(PowerupType type)
	{
		powerupType = type;
		powerupSprite.spriteName = PowerupManager.PowerupSprite(powerupType);
		title.text = PowerupManager.PowerupTitle(powerupType);
		UpdateDisplay();
	}
	
	public void UpdateDisplay()
	{
		GoToState(PowerupManager.IsPowerupInInventory(powerupType) ? State.Purchased : State.Purchasable);
	}
	
	public void ItemSelected()
	{
		if (PowerupManager.IsPowerupInInventory(powerupType)) {
			PowerupManager.RefundPowerup(powerupType);	
		}
		else {
			PowerupDetailsPopup.Activate(powerupType);
		}
	}

	private void InventoryChangedHandler(PowerupType[] inventory)
	{
		// Comparing with the current state skips a redraw when the inventory change did not affect
		// this type.
		if (state == State.Purchasable && PowerupManager.IsPowerupInInventory(powerupType)) {
			GoToState(State.Purchased);	
		}
		else if (state == State.Purchased && !PowerupManager.IsPowerupInInventory(powerupType)) {
			GoToState(State.Purchasable);
		}
	}
	
	private void FreePowerupGranted(Powerup pow, string facebookId)
	{
		UpdateDisplay();
	}
}
