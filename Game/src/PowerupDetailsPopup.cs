/*
 * A single popup that fills its labels from PowerupManager for one powerup type, animates in, and
 * blocks other input until one of its buttons hides it. The static Activate reaches the instance
 * registered in Awake. The stored powType is the type that the buy and ask-friends buttons act on.
 */
using UnityEngine;

public class PowerupDetailsPopup : MonoBehaviour
{
	public UILabel titleLabel;
	public UISprite iconSprite;
	public UILabel costLabel;
	public UILabel buttonCost;
	public UILabel descriptionLabel;
	public UITweener tween;
	public GameObject root;
	public DarkInputBlocker blocker;

	private static PowerupDetailsPopup instance;

	private PowerupType powType;

	private void Awake()
	{
		if(instance != null)
		{
			Debug.LogError("PowerupDetailsPopup::Awake - More then 1 instance in hierarchy. Should be 1");
		}
		instance = this;
		// The popup starts hidden until Activate is called.
		root.SetActive(false);
	}

	public static void Activate(PowerupType powType)
	{
		instance.ActivateInternal(powType);
	}

	private void ActivateInternal(PowerupType _powType)
	{
		powType = _powType;
		titleLabel.text = PowerupManager.PowerupTitle(powType);
		iconSprite.spriteName = PowerupManager.PowerupSprite(powType);
		costLabel.text = string.Format (Localization.Get ("806"), PowerupManager.PowerupCost(powType));
		buttonCost.text = costLabel.text;
		descriptionLabel.text = PowerupManager.PowerupLongDescription(powType);

		root.SetActive(true);
		// Resetting before playing makes the tween start from the beginning even if it has run
		// before.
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
		// The powerup is bought only when the chips cover its cost. Otherwise the chip store opens
		// on the coins tab; for example, 40 chips against a cost of 50 goes to the store.
		if(UserData.Chips >= PowerupManager.PowerupCost(powType))
		{
			PowerupManager.BuyPowerup(powType);
		}
		else
		{
			ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
			ReferenceManager.Object.PurchaseChipsPopup.Show();
		}
	}
	
	public void BuyMoreCoinsButtonPressed()
	{
		Hide();
		ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
		ReferenceManager.Object.PurchaseChipsPopup.Show();
	}

	public void AskFriendsButtonPressed()
	{
		AnalyticsManager.LogFriendRequestButtonClicked("PowerupDetailsPopup");
		Hide();
		UserData.AskFriendForPowerup(powType);
	}
	
	public void DoneButtonPressed()
	{
		Hide();
	}
}
