/*
 * Offers the player a paid continuation when time runs out, runs a countdown, and reports one
 * decision through a callback. Show(callback) stores the callback, sets the cost label, ad button
 * and layout, blocks input and disables the buttons; ShowComplete then starts the countdown and
 * enables the buttons once the show transition ends. The countdown running out gives Finished.
 * Paying chips, a successful ad, or buying enough chips in the purchase popup gives KeepPlaying.
 * Deactivate hides the popup and clears the callback before calling it, so each Show sends at most
 * one decision.
 */
using System;
using UnityEngine;

public class KeepPlayingPopup : TimeupPopup
{
	public enum UserDecision
	{
		Finished,
		KeepPlaying
	}

	[SerializeField]
	private UILabel costLabel;

	[SerializeField]
	private UISprite background;

	[SerializeField]
	private UISlider timer;

	[SerializeField]
	private UIButton keepPlayingButton;

	[SerializeField]
	private UIButton watchAdButton;

	[SerializeField]
	private bool allowAdWatch;

	private float timeLeft;

	private Action<UserDecision> callback;

	private void Update()
	{
		timeLeft -= Time.deltaTime;
		// Divides remaining time by timeToDisplay, so 2.5 s left of 10 s sets the slider to 0.25;
		// the clamp holds it at 0 once timeLeft goes negative.
		timer.value = Mathf.Clamp01(timeLeft / timeToDisplay);
		if (timeLeft <= 0f)
		{
			// Disabling stops Update first, so Finished is sent only once.
			base.enabled = false;
			Deactivate(UserDecision.Finished);
		}
	}

	public void Show(Action<UserDecision> callback)
	{
		this.callback = callback;
		Show();
	}

	public override void Show()
	{
		costLabel.text = UserData.KeepPlayingCost(GameplayScreen.NumKeepPlayingUsages).ToString();
		timer.value = 1f;
		UIManager.ToggleUIElement(UIElement.InputBlocker, true);
		// The ad option appears only while no paid continuation has been used this game, and the
		// background grows by 100 to fit the extra button.
		if (allowAdWatch && GameplayScreen.NumKeepPlayingUsages <= 0)
		{
			watchAdButton.gameObject.SetActive(true);
			background.height = 450;
		}
		else
		{
			watchAdButton.gameObject.SetActive(false);
			background.height = 350;
		}
		// Buttons and the countdown stay off until ShowComplete, so no choice can be made while
		// the popup is still animating in.
		keepPlayingButton.isEnabled = false;
		watchAdButton.isEnabled = false;
		base.enabled = false;
		base.Show();
	}

	protected override void ShowComplete()
	{
		timeLeft = timeToDisplay;
		keepPlayingButton.isEnabled = true;
		watchAdButton.isEnabled = true;
		base.enabled = true;
	}

	public override void Hide()
	{
		keepPlayingButton.isEnabled = false;
		watchAdButton.isEnabled = false;
		base.enabled = false;
		base.Hide();
	}

	private void Deactivate(UserDecision decision)
	{
		Hide();
		if (callback != null)
		{
			// Clearing the field before the call stops a second Deactivate from sending the
			// decision again, including one started inside the callback.
			Action<UserDecision> obj = callback;
			callback = null;
			obj(decision);
		}
	}

	public void KeepPlayingButtonPressed()
	{
		int num = UserData.KeepPlayingCost(GameplayScreen.NumKeepPlayingUsages);
		if (UserData.Chips < num)
		{
			// Pauses the countdown while the purchase popup is open; the completion handler
			// resumes it if the player still cannot pay.
			base.enabled = false;
			PurchaseChipsPopup purchaseChipsPopup = ReferenceManager.Object.PurchaseChipsPopup;
			AnalyticsManager.LogNotEnoughChipsTimeExtension(ScenarioManager.CurrentScenarioNumber, UserData.TotalGamesPlayed);
			purchaseChipsPopup.Completed += PurchaseChipsPopupCompleteHandler;
			purchaseChipsPopup.ShowCoins();
		}
		else
		{
			Deactivate(UserDecision.KeepPlaying);
		}
	}

	public void WatchAdButtonPressed()
	{
		AdManager.ShowInterstitialAdColonyAd(WatchAdStart, WatchAdEnd);
	}

	private void WatchAdStart()
	{
		Time.timeScale = 0f;
	}

	private void WatchAdEnd(bool success)
	{
		Time.timeScale = 1f;
		if (success)
		{
			Deactivate(UserDecision.KeepPlaying);
		}
	}

	private void PurchaseChipsPopupCompleteHandler(bool wasPurchaseMade)
	{
		ReferenceManager.Object.PurchaseChipsPopup.Completed -= PurchaseChipsPopupCompleteHandler;
		// The cost is read again and the chips checked again, because a purchase can still leave
		// too few chips.
		int num = UserData.KeepPlayingCost(GameplayScreen.NumKeepPlayingUsages);
		if (wasPurchaseMade && UserData.Chips >= num)
		{
			Deactivate(UserDecision.KeepPlaying);
		}
		else
		{
			base.enabled = true;
		}
	}
}
