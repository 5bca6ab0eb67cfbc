/*
 * One powerup tile on the single-player selection screen. Setup fixes the tile's type and draws
 * it. UpdateDisplay redraws the selected look and the free-count badge, and runs again whenever
 * PowerupManager reports an inventory change or a friend-granted powerup while the tile is
 * enabled. Clicking an owned powerup refunds it; otherwise the tile buys it directly in the
 * buy-teaching scenario or opens its details popup.
 */
using UnityEngine;

public class PowerupSelectionItemSingleplayer : MonoBehaviour
{
	public PowerupType powerupType { get; private set; } 
	
	[SerializeField] private UIButton button;
	[SerializeField] private UILabel title;
	[SerializeField] private UISprite powerupSprite;
	[SerializeField] private UILabel discountLabel;
	[SerializeField] private UISprite background;
	[SerializeField] private UISprite checkMark;
	[SerializeField] private GameObject freeObject;
	[SerializeField] private UILabel amountLabel;

	private void OnEnable()
	{
		PowerupManager.InventoryChanged += InventoryChangedHandler;
		PowerupManager.FriendGrantedPowerup += PowerupUnlocked;
	}
	
	private void OnDisable()
	{
		PowerupManager.InventoryChanged -= InventoryChangedHandler;
		PowerupManager.FriendGrantedPowerup -= PowerupUnlocked;
	}

	public void OnClick()
	{
		if (PowerupManager.IsPowerupInInventory(powerupType)) {
			PowerupManager.RefundPowerup(powerupType);	
		}
		else if (ScenarioManager.GameplaySettings.Powerups.TeachingBuyPowerups) {
			PowerupManager.BuyPowerup(powerupType);
		}
		else {
			PowerupDetailsPopup.Activate(powerupType);
		}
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
		if (PowerupManager.IsPowerupInInventory(powerupType)) {
			checkMark.enabled = true;
			background.spriteName = "Background_PowerupSelection_Selected";		
		}
		else {
			checkMark.enabled = false;
			background.spriteName = "Background_PowerupSelection";
		}

		// The free count gains one when the scenario makes every powerup free or forces this one.
		// For example, 2 free from requests plus a forced powerup shows 3.
		int numFreePowerups = UserData.GetNumFreePowerupsFromRequests(powerupType);
		if (ScenarioManager.GameplaySettings.Powerups.ForceAllToBeFree || ScenarioManager.GameplaySettings.IsPowerupForced(powerupType)) {
			numFreePowerups++;
		}
		// Any free count above zero shows the label and the badge, and a count of zero hides both.
		if (numFreePowerups > 0) {
			discountLabel.text = Localization.Get("333");
			discountLabel.enabled = true;

			freeObject.SetActive(true);
			amountLabel.text = numFreePowerups.ToString();
		}
		else {
			discountLabel.enabled = false;		
			freeObject.SetActive(false);
		}

	}

	private void InventoryChangedHandler(PowerupType[] inventory)
	{
		UpdateDisplay();
	}

	private void PowerupUnlocked(Powerup pow, string facebookId)
	{
		UpdateDisplay();
	}
}
