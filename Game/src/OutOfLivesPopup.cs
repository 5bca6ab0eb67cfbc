/*
 * Shows a single out-of-lives popup that callers open through the static Show, which needs Awake
 * to have stored the instance first. While the root is active, a coroutine rewrites the recharge
 * label every frame. Closing plays the tween backwards, and when it finishes Hide tears the popup
 * down and runs the caller's callback.
 */
using UnityEngine;
using System.Collections;

public class OutOfLivesPopup : MonoBehaviour
{
	#region Public Members
	public UILabel livesLabel;
	public UILabel rechargeLabel;
	public UITweener tween;
	public GameObject root;
	public DarkInputBlocker inputBlocker;
	#endregion
	
	#region Private Members
	private static OutOfLivesPopup instance;
	private System.Action onFinished;
	#endregion
	
	#region Unity Lifecycle Members
	void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("OutOfLivesPopup::Awake - Too many instances in the hierarchy, should only be 1.");
		}
		
		instance = this;
	}
	
	IEnumerator UpdateCoroutine()
	{
		while (root.activeSelf)
		{
			if (UserData.Lives >= ProgressionManager.MaxRechargeLives)
			{
				rechargeLabel.text = Localization.Get("744");
			}
			else
			{
				// The wait is clamped at zero; 125 seconds becomes minutes 2 and seconds 5 for the
				// format string.
				int timeLeftInSec = Mathf.Max(ProgressionManager.TimeToWaitForLifeRechargeInSec, 0);
				int minutes = timeLeftInSec / 60;
				int seconds = timeLeftInSec % 60;
				
				rechargeLabel.text = string.Format(Localization.Get("743"), minutes, seconds);
			}
			
			yield return null;
		}
	}
	#endregion
	
	#region Public Methods
	void ShowInternal(System.Action onFinished)
	{
		// A second Show while the popup is open is ignored and keeps the first callback.
		if (root.activeSelf)
		{
			return;
		}
		
		this.onFinished = onFinished;
		
		livesLabel.text = UserData.Lives.ToString();
		
		inputBlocker.Show();
		root.SetActive(true);
		tween.Play(true);
		
		StartCoroutine(UpdateCoroutine());

		AnalyticsManager.LogOutOfLivesPopupActivated();
	}
	
	void Hide()
	{
		// Stops the countdown coroutine before the root goes inactive.
		StopAllCoroutines();
		
		inputBlocker.Hide();
		root.SetActive(false);
		
		if (onFinished != null)
		{
			onFinished();
		}
	}
	
	public void Done()
	{
		// Hide is added as a one-shot on the tween's finish, so it runs once, after the reverse
		// play ends.
		EventDelegate.Add(tween.onFinished, Hide, true);
		tween.Play(false);
	}
	
	public void BuyLives()
	{
		Done();
		AnalyticsManager.LogUserWentToStoreFromOutOfLivesPopup();
		ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Lives;
		ReferenceManager.Object.PurchaseChipsPopup.Show();
	}

	public void AskFriendsForLives()
	{
		AnalyticsManager.LogFriendRequestButtonClicked("OutOfLivesPopup");
		Done();
		UserData.AskFriendForLives();
	}

	static public void Show(System.Action onFinished = null)
	{
		instance.ShowInternal(onFinished);
	}
	#endregion
}
