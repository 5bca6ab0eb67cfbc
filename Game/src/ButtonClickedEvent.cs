/*
 * Logs an analytics event for the configured ButtonType when NGUI sends this object OnClick. Each
 * listed type maps to one AnalyticsManager call, and an unlisted type does nothing.
 */
using UnityEngine;

public class ButtonClickedEvent : MonoBehaviour
{
	public ButtonType button;

	void OnClick()
	{
		switch(button)
		{
			case ButtonType.HelpButton:
				AnalyticsManager.LogHowToPlayClicked();

				break;

			case ButtonType.LeaderboardButton:
				AnalyticsManager.LogLeaderboardsClicked();
				
				break;

			case ButtonType.PlaySoloButton:
				AnalyticsManager.LogPlaySoloClicked();
				
				break;

			case ButtonType.QuitButton:
				AnalyticsManager.LogQuitClicked();
				
				break;

			case ButtonType.AwardsButton:
				AnalyticsManager.LogAwardsClicked();
				
				break;

			case ButtonType.ViewChallengesButton:
				AnalyticsManager.LogViewChallengesClicked();
				
				break;

			case ButtonType.SoundButton:
				AnalyticsManager.LogSoundClicked();
				
				break;

			case ButtonType.PokerHandsButton:
				AnalyticsManager.LogPokerHandsClicked();
				
				break;

			case ButtonType.RestartButton:
				AnalyticsManager.LogRestartGameClicked();

				break;
		}
	}
}
