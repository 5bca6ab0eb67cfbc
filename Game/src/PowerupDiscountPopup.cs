/*
 * Offers one discounted powerup on the multiplayer selection screen. Activate fills the labels
 * from PowerupManager and shows the popup behind an input blocker. Each button hides the popup
 * before it acts on the stored type.
 */
using UnityEngine;

public class PowerupDiscountPopup : MonoBehaviour
{
	public UILabel titleLabel;
	public UISprite iconSprite;
	public UILabel costLabel;
	public UILabel buttonCost;
	public UILabel descriptionLabel;
	public UILabel discountLabel;
	public UITweener tween;
	public GameObject root;
	public DarkInputBlocker blocker;

	private PowerupType powType;

	public void Activate(PowerupType _powType)
	{
		powType = _powType;
		titleLabel.text = PowerupManager.PowerupTitle(powType);
		iconSprite.spriteName = PowerupManager.PowerupSprite(powType);
		costLabel.text = string.Format (Localization.Get ("806"), PowerupManager.PowerupCost (powType));
		buttonCost.text = costLabel.text;
		descriptionLabel.text = PowerupManager.PowerupLongDescription(powType);
		// Shows the percentage taken off, rounded: with Discount 0.75 the label gets 25, and 0.333
		// gives 67.
		discountLabel.text = string.Format(Localization.Get("586"), Mathf.RoundToInt((1 - PowerupManager.Discount) * 100));

		// A cost of zero or less replaces the computed percentage with 100, so a free powerup
		// shows as fully discounted.
		if( PowerupManager.PowerupCost(powType)<=0 )
		{
			discountLabel.text = string.Format(Localization.Get("586"), "100");
		}
		root.SetActive(true);
		tween.ResetToBeginning();
		tween.Play(true);
		blocker.Show();
	}
	
	private void Hide()
	{
		root.SetActive(false);
		blocker.Hide();
	}

	public void BuyPowerupButtonPressed()
	{
		Hide();
		// Unlike the details popup, this path does not compare the chip balance with the cost
		// before buying.
		PowerupManager.BuyPowerup(powType);
	}
	
	public void BuyMoreCoinsButtonPressed()
	{
		Hide();
		ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
		ReferenceManager.Object.PurchaseChipsPopup.Show();
	}
	
	public void DoneButtonPressed()
	{
		Hide();
	}

	public void AskFriendsButtonPressed()
	{
		AnalyticsManager.LogFriendRequestButtonClicked("PowerupDiscountPopup");
		Hide();
		UserData.AskFriendForPowerup(powType);
	}
}
