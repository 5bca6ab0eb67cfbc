/*
 * Every frame refreshes the base level display plus a life-recharge countdown and progress slider.
 * At or above max recharge lives it shows the 394.b text and a full bar instead.
 */
using UnityEngine;

public class XPBar : LevelDisplay
{
	[SerializeField]
	private UILabel timeRemainingLabel;

	[SerializeField]
	private UISlider progressSlider;

	private void Update()
	{
		UpdateData();
	}

	protected override void UpdateData()
	{
		base.UpdateData();
		if (timeRemainingLabel != null)
		{
			if (UserData.Lives >= ProgressionManager.MaxRechargeLives)
			{
				timeRemainingLabel.text = Localization.Get("394.b");
				if (progressSlider != null)
				{
					progressSlider.value = 1f;
				}
				return;
			}
			int secondsLeft = Mathf.Max(ProgressionManager.TimeToWaitForLifeRechargeInSec, 0);
			int minutes = secondsLeft / 60;
			int seconds = secondsLeft % 60;
			timeRemainingLabel.text = string.Format(Localization.Get("394"), minutes, seconds);
			if (!(progressSlider != null))
			{
				return;
			}
			if (secondsLeft <= 0)
			{
				progressSlider.value = 1f;
				return;
			}
			int rechargeSeconds = ProgressionManager.LifeRechargeTimeInMinutes * 60;
			// Fraction of the recharge already elapsed: with a 30-minute recharge and 450 s left,
			// 1 − 450/1800 = 0.75.
			progressSlider.value = 1f - (float)secondsLeft / (float)rechargeSeconds;
		}
	}
}
