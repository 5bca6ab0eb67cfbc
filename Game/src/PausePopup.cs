/*
 * Pause menu shown over gameplay. Opening it pauses time and sound once, fills in the current
 * scenario's name, rules, icon and earned stars, or generic text when no scenario is running, and
 * sets the two toggles from the audio settings. calledPause records that this popup did the
 * pausing, so HideComplete undoes it once and unpauses the gameplay screen. Quitting takes two
 * steps: the confirmation response sets isQuitting and hides the popup, and QuitGame runs only
 * after the hide transition completes. The close key binding is off while the how-to-play popup or
 * the quit prompt is open.
 */
using UnityEngine;

public class PausePopup : ScalingPopup
{
	[SerializeField]
	private DarkInputBlocker secondaryInputBlocker;

	[SerializeField]
	private UIKeyBinding closeKeyBinding;

	[SerializeField]
	private UILabel scenarioNameLabel;

	[SerializeField]
	private UILabel scenarioDescriptionLabel;

	[SerializeField]
	private UISprite scenarioIcon;

	[SerializeField]
	private GameObject scenarioInfoObj;

	[SerializeField]
	private UIToggle musicToggle;

	[SerializeField]
	private UIToggle sfxToggle;

	[SerializeField]
	private UILabel levelNumberLabel;

	[SerializeField]
	private UISprite[] oldStarsAchieved;

	private bool calledPause;

	private bool isQuitting;

	private void Awake()
	{
		calledPause = false;
	}

	public override void Show()
	{
		// This guard stops a repeated Show from pausing twice; HideComplete clears it.
		if (!calledPause)
		{
			calledPause = true;
			GameManager.TimeManager.PauseApplication(true);
			GameManager.SoundManager.PauseAllCues();
		}
		musicToggle.value = UserData.MusicVolume > 0f;
		sfxToggle.value = UserData.SoundCueVolume > 0f;
		if (ScenarioManager.CurrentScenario != null)
		{
			scenarioNameLabel.text = ScenarioManager.CurrentScenario.ScenarioName;
			scenarioDescriptionLabel.text = ScenarioManager.CurrentScenario.RulesOfPlay;
			scenarioIcon.spriteName = ScenarioManager.CurrentScenario.IconSpriteName;
			scenarioInfoObj.SetActive(true);
			int num = UserData.ScenarioProgress(ScenarioManager.CurrentScenarioNumber);
			for (int i = 0; i < oldStarsAchieved.Length; i++)
			{
				// Stars below the saved progress are lit, so with progress 2 and three sprites the
				// first two show and the third is hidden.
				if (i < num)
				{
					oldStarsAchieved[i].enabled = true;
				}
				else
				{
					oldStarsAchieved[i].enabled = false;
				}
			}
		}
		else
		{
			scenarioNameLabel.text = Localization.Get("764");
			scenarioDescriptionLabel.text = Localization.Get("765");
			scenarioInfoObj.SetActive(false);
			levelNumberLabel.text = Localization.Get("764");
			// With no scenario, every star sprite is shown.
			for (int j = 0; j < oldStarsAchieved.Length; j++)
			{
				oldStarsAchieved[j].enabled = true;
			}
		}
		base.Show();
	}

	public override void Hide()
	{
		// Closing is refused while the secondary blocker is up, which is while the how-to-play
		// popup is in front.
		if (!secondaryInputBlocker.gameObject.activeInHierarchy)
		{
			base.Hide();
		}
	}

	protected override void HideComplete()
	{
		base.HideComplete();
		if (calledPause)
		{
			calledPause = false;
			ScreenManager.GameplayScreen.Unpause();
			GameManager.TimeManager.PauseApplication(false);
			GameManager.SoundManager.ResumeAllCues();
		}
		// This runs after the unpause above, so the game is resumed before QuitGame is called.
		if (isQuitting)
		{
			isQuitting = false;
			ScreenManager.GameplayScreen.QuitGame();
		}
	}

	private void HowToPlayPopupClosedCB()
	{
		secondaryInputBlocker.Hide();
		closeKeyBinding.enabled = true;
	}

	private void QuitGameResponseCB(MessagePopup.Responses response)
	{
		closeKeyBinding.enabled = true;
		if (response == MessagePopup.Responses.Ok)
		{
			isQuitting = true;
			AnalyticsManager.LogQuitClicked();
			Hide();
		}
	}

	public void MusicToggle()
	{
		UserData.MusicVolume = (musicToggle.value ? 1 : 0);
	}

	public void SfxToggle()
	{
		UserData.SoundCueVolume = (sfxToggle.value ? 1 : 0);
	}

	public void HowToPlayButtonClicked()
	{
		secondaryInputBlocker.Show();
		closeKeyBinding.enabled = false;
		HowToPlayPopup.Activate(HowToPlayPopupClosedCB);
	}

	public void QuitButtonClicked()
	{
		closeKeyBinding.enabled = false;
		string text = Localization.Get("1092");
		if (ScenarioManager.CurrentScenario != null)
		{
			text = Localization.Get("756");
		}
		uint numButtons = 3u;
		MessagePopup.Activate(Localization.Get("424"), text, numButtons, QuitGameResponseCB, Localization.Get("524"), Localization.Get("525"));
	}
}
