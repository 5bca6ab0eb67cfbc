/*
 * Runs the end-of-level results screen as a per-frame state machine: a score tally with star
 * awards, a chip tally, challenge marks, a life check, a save, and then optional ads before
 * leaving. Static gameplay events record the starting chip balance and previous best when a level
 * starts, and the final score when it ends. OnEnableScreen resets the UI and starts at Delay, and
 * Update drives the active state only while this is the current screen. Every transition goes
 * through ChangeState, which runs the old state's End and then the new state's Begin; a Begin may
 * chain straight into another state. Button handlers either skip the running tally or, once saving
 * reaches Done, route through the ad states to the chosen destination.
 */
using ChartboostSDK;
using System;
using UnityEngine;

public sealed class ResultsScreen : GameScreen
{
	#region Private Members
	/// <summary>
	/// Delay is a timed hop that enters whatever nextState holds after animationDelay seconds.
	/// </summary>
	enum State
	{
		None,
		AnimScore,
		AnimChips,
		AnimChallenges,
		Delay,
		CheckLives,
		ThreeStarPopup,
		LoseLifePopup,
		Save,
		ShowKiipAd,
		ShowChartboostAd,
		Done,
	};
	#endregion

	#region Public Members
	[SerializeField]
	UILabel scoreLabel;
	[SerializeField]
	UILabel chipLabel;
	[SerializeField]
	UILabel multiplierLabel;
	[SerializeField]
	UISprite multiplierSprite;
	[SerializeField]
	ChallengeText[] challengeTexts;
	[SerializeField]
	UISprite[] starOnSprites;
	[SerializeField]
	UISprite[] starOffSprites;
	[SerializeField]
	UILabel[] scoreGoalLabels;
	[SerializeField]
	UILabel levelTitleLabel;
	[SerializeField]
	UILabel completionStatusLabel;
	[SerializeField]
	UILabel allLevelsCompletedLabel;
	[SerializeField]
	GameObject loseALifeLabel;
	[SerializeField]
	UISlider scoreGoalSlider;
	[SerializeField]
	GameObject retryFailButton;
	[SerializeField]
	GameObject retryPassButton;
	[SerializeField]
	GameObject nextPassButton;
	[SerializeField]
	UISprite headerSprite;
	#endregion

	#region Private Members
	/// <summary>
	/// Holds the chip balance at gameplay start until GameCompletedHandler turns it into the amount
	/// gained; star bonuses are added on top of it during the score tally.
	/// </summary>
	int chipsEarned;
	int chipCounter;
	int score;
	int starCount;
	bool awardStars;
	int multiplierEarned;
	int multiplierCounter;
	int challengeCounter;
	/// <summary>
	/// Best score and star progress for this scenario, read when gameplay starts and before this
	/// run can change them.
	/// </summary>
	int oldHighScore;
    int oldProgress;
	State currentState;
	State nextState;
	/// <summary>
	/// Time.time when the current state began; timeInState is recomputed from it every frame.
	/// </summary>
	float currentStateStartTime;
	float timeInState;
	float originalAnimationSpeed;
	AnimationState chipLabelAnimation;
	GameScreenType nextDestination;
	bool adShown;
	/// <summary>
	/// One flag per star, so the chip bonus for that star is paid once even when SetStars replays
	/// the awards.
	/// </summary>
	bool[] starChipBonusesGiven = new bool[3];
    [SerializeField]
    float animationLength = 2f;
	[SerializeField]
	float animationDelay = 0.5f;
	[SerializeField]
	float maxInterstitialLoadingTime = 5f;
    /// <summary>
    /// Tally time at which the next tick sound plays; reset to 0 for each tally and advanced by 0.1
    /// s per tick.
    /// </summary>
    float nextChimeTime = 0.1f;
	#endregion
	
	#region Mono Methods
	protected override void Awake()
	{
		base.Awake();
		
		// These events are static, so the handlers are removed in OnDestroy to keep a destroyed
		// screen from being called.
		GameplayScreen.GameplayStarted += GameplayStartedHandler;
		GameplayScreen.GameCompleted += GameCompletedHandler;
	}
	
	void Update()
	{
		// Only the results screen advances the machine, so states freeze while another screen is
		// showing.
		if (ScreenManager.CurrentScreen == GameScreenType.Results)
		{
			StateUpdate();
		}
	}
	
	void OnDestroy()
	{
		GameplayScreen.GameplayStarted -= GameplayStartedHandler;
		GameplayScreen.GameCompleted -= GameCompletedHandler;
	}
	#endregion
	
	#region Protected Members
	protected override void OnEnableScreen()
	{
		if (UserData.DisableAllAds == false)
		{
			// Caches the interstitial as soon as the screen opens, giving it the whole tally to
			// load before ShowChartboostAd asks for it.
			ChartboostManager.CacheInterstitialAd(ChartboostSDK.CBLocation.Default);
		}

		GameManager.SoundManager.FadeMusicIn(0.05f);
		// Default destination; the Inbox and play-again buttons overwrite it just before entering
		// the ad states.
		nextDestination = GameScreenType.Map;
		
		BeginStateMachine();
	}
	#endregion
	
	#region Public Members
	public void FinishAnimationOrGoToNextScreen()
	{
		// A press during the tally only snaps the animations to their end.
		if (NeedToForceAnimationsToEnd())
		{
			return;
		}
		
		// In any state but Done, including saving and the ad states, the screen leaves at once; at
		// Done, ads come first and the ad states call GotoNextScreen.
		if (currentState != State.Done)
		{
			GotoNextScreen();
		}
		else
		{
			ChangeState(State.ShowKiipAd);
		}
	}
	
	public void XButtonPressed()
	{
		// Cleared before leaving so the map does not advance on its own; BeginStateMachine turns
		// it on again after a pass.
		MapScreen.AutoTransitionToNextLevel = false;
		FinishAnimationOrGoToNextScreen();
	}
	
	/// <summary>
	/// Hides the base PlayAgain. Before Done it replays at once; at Done it goes through the ads
	/// with PowerupSelection as the destination.
	/// </summary>
	public new void PlayAgain()
	{
		if (NeedToForceAnimationsToEnd())
		{
			return;
		}
		
		if (currentState != State.Done)
		{
			ScenarioManager.PlayAgain();
		}
		else
		{
			nextDestination = GameScreenType.PowerupSelection;
			ChangeState(State.ShowKiipAd);
		}
	}

	private void GotoNextScreen()
	{
		// PowerupSelection, or any value other than Map and Inbox, falls through to
		// ScenarioManager.PlayAgain.
		if (nextDestination == GameScreenType.Map)
		{
			ScreenManager.GoToScreen(GameScreenType.Map);
		}
		else if (nextDestination == GameScreenType.Inbox)
		{
			ScreenManager.GoToScreen(GameScreenType.Inbox);
		}
		else
		{
			ScenarioManager.PlayAgain();
		}
		
		// Reset so the next visit starts with Map as its destination.
		nextDestination = GameScreenType.Map;
	}
	
	public override void GoToInbox()
	{
		if (NeedToForceAnimationsToEnd())
		{
			return;
		}
		
		if (currentState != State.Done)
		{
			ScreenManager.GoToScreen(GameScreenType.Inbox);
		}
		else
		{
			nextDestination = GameScreenType.Inbox;
			ChangeState(State.ShowKiipAd);
		}
	}
	#endregion

	#region Private Members
	/// <summary>
	/// The old state's End runs before currentState changes, so End handlers still see their own
	/// state; a Begin that calls ChangeState nests a full transition inside this one.
	/// </summary>
	void ChangeState(State newState)
	{
		StateEnd();
		currentState = newState;
		StateBegin();
	}
	
	void StateBegin()
	{
		// Stamped before the Begin handler, so a chained transition restamps the time for its own
		// state.
		currentStateStartTime = Time.time;
		
		switch (currentState)
		{
			case State.None:
				BeginStateNone();
				break;
			case State.Delay:
				BeginStateDelay();
				break;
			case State.AnimScore:
				BeginStateAnimScore();
				break;
			case State.AnimChips:
				BeginStateAnimChips();
				break;
			case State.AnimChallenges:
				BeginStateAnimChallenges();
				break;
			case State.CheckLives:
				BeginStateCheckLives();
				break;
			case State.ThreeStarPopup:
				BeginStateThreeStarPopup();
				break;
			case State.LoseLifePopup:
				BeginStateLoseLifePopup();
				break;
			case State.Save:
				BeginStateSave();
				break;
			case State.ShowKiipAd:
				BeginStateShowKiipAd();
				break;
			case State.ShowChartboostAd:
				BeginStateChartboostAd();
				break;
			case State.Done:
				BeginStateDone();
				break;
			default:
				break;
		}
	}
	
	void StateUpdate()
	{
		timeInState = Time.time - currentStateStartTime;
		
		switch (currentState)
		{
			case State.None:
				UpdateStateNone();
				break;
			case State.Delay:
				UpdateStateDelay();
				break;
			case State.AnimScore:
				UpdateStateAnimScore();
				break;
			case State.AnimChips:
				UpdateStateAnimChips();
				break;
			case State.AnimChallenges:
				UpdateStateAnimChallenges();
				break;
			case State.CheckLives:
				UpdateStateCheckLives();
				break;
			case State.ThreeStarPopup:
				UpdateStateThreeStarPopup();
				break;
			case State.LoseLifePopup:
				UpdateStateLoseLifePopup();
				break;
			case State.Save:
				UpdateStateSave();
				break;
			case State.ShowKiipAd:
				UpdateStateShowKiipAd();
				break;
			case State.ShowChartboostAd:
				UpdateStateChartboostAd();
				break;
			case State.Done:
				UpdateStateDone();
				break;
			default:
				break;
		}
	}
	
	void StateEnd()
	{
		switch (currentState)
		{
			case State.None:
				EndStateNone();
				break;
			case State.Delay:
				EndStateDelay();
				break;
			case State.AnimScore:
				EndStateAnimScore();
				break;
			case State.AnimChips:
				EndStateAnimChips();
				break;
			case State.AnimChallenges:
				EndStateAnimChallenges();
				break;
			case State.CheckLives:
				EndStateCheckLives();
				break;
			case State.ThreeStarPopup:
				EndStateThreeStarPopup();
				break;
			case State.LoseLifePopup:
				EndStateLoseLifePopup();
				break;
			case State.Save:
				EndStateSave();
				break;
			case State.ShowKiipAd:
				EndStateShowKiipAd();
				break;
			case State.ShowChartboostAd:
				EndStateChartboostAd();
				break;
			case State.Done:
				EndStateDone();
				break;
			default:
				break;
		}
	}
	
	void BeginStateNone()
	{
		// No transition in this class targets None; entering it logs an error naming the object.
		Debug.LogError("State error in " + gameObject.name);
	}
	
	void UpdateStateNone()
	{
		
	}
	
	void EndStateNone()
	{
	}
	
	void BeginStateDelay()
	{
	}
	
	void UpdateStateDelay()
	{
		// Same test as timeInState > animationDelay; with the default 0.5 s, each hop between
		// tally phases lasts half a second.
		if ((Time.time - currentStateStartTime) > animationDelay)
		{
			ChangeState(nextState);
		}
	}
	
	void EndStateDelay()
	{
	}
	
	void BeginStateAnimScore()
	{
        // awardStars needs at least three score goals because the tally indexes goals 0 to 2.
        nextChimeTime = 0;
        starCount = 0;
		awardStars = false;
		if (ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > 0)
		{
			if (ScenarioManager.activeChallenges[0].scoreGoals != null && ScenarioManager.activeChallenges[0].scoreGoals.Length >= 3)
			{
				awardStars = true;
			}
		}
	}
	
	void UpdateStateAnimScore()
	{
		if (timeInState < animationLength)
		{
	        // Linear count-up: with score 12000 and animationLength 2, at 0.5 s the label shows
	        // floor(12000 * 0.5 / 2) = 3,000, and N0 adds group separators.
	        int newScore = Mathf.FloorToInt(score * timeInState / animationLength);
	        scoreLabel.text = newScore.ToString("N0");

	        // Gives one tick per 0.1 s of tally, about 20 ticks over the default two seconds.
	        if (timeInState >= nextChimeTime)
	        {
	            GameManager.SoundManager.PlaySound("ScoreTally");
	            nextChimeTime += 0.1f;
	        }

			// Do star awarding here
			if (awardStars)
			{
				scoreGoalSlider.value = ScenarioManager.ComputeScoreGoalPercentage(newScore);
				
				// Stars are checked in order: star k lights once newScore reaches scoreGoals[k],
				// but only if ComputeStarsIgnoreChallenge allows more than starCount, so the tally
				// lights no more stars than the final count.
				if (((starCount == 0) && (newScore >= ScenarioManager.activeChallenges[0].scoreGoals[0])) ||
					((starCount == 1) && (newScore >= ScenarioManager.activeChallenges[0].scoreGoals[1])) ||
					((starCount == 2) && (newScore >= ScenarioManager.activeChallenges[0].scoreGoals[2])))
				{
	                if (ScenarioManager.ComputeStarsIgnoreChallenge() > starCount)
	                {
					    AwardStar(true);
	                }
				}
			}
		}
		else
		{
			// Snaps the stars and slider to their final values, covering goals a frame stepped
			// past.
			SetStars();
            
            GameManager.SoundManager.PlaySound("CardPowHigh");
			
			nextState = State.AnimChips;
			ChangeState(State.Delay);
		}
	}
	
	void EndStateAnimScore()
	{
		// Runs whether the tally ran out or was cut short by a button press, so the final score
		// and its pulse always show.
		GameObject scoreLabelParent = scoreLabel.transform.parent.gameObject;
		scoreLabel.text = score.ToString("N0");
		scoreLabelParent.animation.Play();
		
		// The high score popup appears only for a passed level that beat the best score stored
		// before play.
		if (score > oldHighScore && ScenarioManager.ComputeStars() > 0)
		{
			ReferenceManager.Object.NewHighScorePopup.Show();
		}
	}
	
	void BeginStateAnimChips()
	{
		GameObject chipLabelParent = chipLabel.transform.parent.gameObject;
		
		// The animation is fetched and its speed saved before the zero-chip branch, because that
		// branch's ChangeState runs EndStateAnimChips, which restores this speed.
		chipLabelAnimation = chipLabelParent.animation["Pulse"];
		originalAnimationSpeed = chipLabelAnimation.speed;

		chipCounter = 0;
		
		// Zero chips skip the count, so UpdateStateAnimChips never divides by a chipsEarned of 0.
		if (chipsEarned <= 0)
		{
			chipLabelParent.animation.Play();
			nextState = State.AnimChallenges;
			ChangeState(State.Delay);
		}
		else
		{
			// Speeds the pulse so one cycle fits each chip step: 20 chips, a 2 s count and a 0.5 s
			// clip give 20 / (2 / 0.5) = 5, unless the original speed is higher.
			chipLabelAnimation.speed = Mathf.Max(originalAnimationSpeed, chipsEarned / (animationLength / chipLabelAnimation.length));
		}
	}
	
	void UpdateStateAnimChips()
	{
		if (timeInState < animationLength)
		{
			// Chip n+1 appears once time passes n * animationLength / chipsEarned, so 20 chips
			// over 2 s tick every 0.1 s; a slow frame adds only one chip, and EndStateAnimChips
			// sets the rest.
			if (timeInState > (chipCounter * animationLength / chipsEarned))
			{
				if (chipsEarned < 15)
				{
					GameManager.SoundManager.PlaySound("ChipCountResults");
				}
				else
				{
					// From 15 chips up, the sound plays on every k-th chip with k =
					// min(chipsEarned / 10 + 1, 12): 20 chips give k = 3, and 300 chips give 12.
					if (chipCounter % Math.Min(chipsEarned / 10 + 1, 12) == 0)
					{
						GameManager.SoundManager.PlaySound("ChipCountResults");
					}
				}
				
	            chipCounter++;			
				chipLabel.text = chipCounter.ToString();
				// Stop then Play restarts the pulse from its start for each chip.
				chipLabel.transform.parent.gameObject.animation.Stop();
				chipLabel.transform.parent.gameObject.animation.Play();
			}
		}
		else
		{
			nextState = State.AnimChallenges;
			ChangeState(State.Delay);
		}
	}
	
	void EndStateAnimChips()
	{
		// Sets the exact total when the count fell short or was skipped.
		if (chipLabel.text != chipsEarned.ToString())
		{
			chipLabel.text = chipsEarned.ToString();
			chipLabel.transform.parent.gameObject.animation.Stop();
			chipLabel.transform.parent.gameObject.animation.Play();
		}
		
		chipLabelAnimation.speed = originalAnimationSpeed;
	}
	
	void BeginStateAnimChallenges()
	{
		challengeCounter = 0;
	}
	
	void UpdateStateAnimChallenges()
	{
		if (timeInState < animationLength)
		{
			// If it is the next challenge anim time
			if (timeInState > challengeCounter * animationLength / ScenarioManager.activeChallenges.Count)
			{
				if (ScenarioManager.activeChallenges[challengeCounter].Completed == true)
				{
					challengeTexts[challengeCounter].overlay.spriteName = "Award_Overlay_Check";
					GameManager.SoundManager.PlaySound("ChallengeCompleted");
				}
				else
				{
					challengeTexts[challengeCounter].overlay.spriteName = "Award_Overlay_X";
					GameManager.SoundManager.PlaySound("ChallengeFailed");
				}
				
				challengeTexts[challengeCounter].tweener.PlayForward();
				challengeTexts[challengeCounter].tweener.ResetToBeginning();

				challengeTexts[challengeCounter].overlay.enabled = true;
				challengeTexts[challengeCounter].tweener.enabled = true;

				challengeCounter++;
			}
		}
		else
		{
			// If the anim is finished
			ChangeState(State.CheckLives);
		}
	}
	
	void EndStateAnimChallenges()
	{
		
	}
	
	void BeginStateSave()
	{
		SaveData();
	}
	
	void UpdateStateSave()
	{
		
	}
	
	void EndStateSave()
	{
	}
	
	void BeginStateDone()
	{
		StatManager.ClearStats();
		GameManager.GameScore = 0;
	}
	
	void UpdateStateDone()
	{
	}
	
	void EndStateDone()
	{
	}
	
	void BeginStateCheckLives()
	{
		// Failed the level
		int stars = ScenarioManager.ComputeStars();
		
		// Zero stars is a failed level and a life is charged. With no lives left the machine stays
		// in CheckLives until the popup closes and OutOfLivesPopupFinished moves it on to Save.
		if (stars <= 0)
		{
			ProgressionManager.ChargeLifeForFailure();
			
			if (UserData.Lives <= 0)
			{
				OutOfLivesPopup.Show(OutOfLivesPopupFinished);
			}
			else
			{
				ChangeState(State.Save);
			}
		}
		else
		{
			ChangeState(State.Save);
		}
	}
	
	void UpdateStateCheckLives()
	{
	}
	
	void EndStateCheckLives()
	{
	}
	
	void BeginStateThreeStarPopup()
	{
	}
	
	void UpdateStateThreeStarPopup()
	{
	}
	
	void EndStateThreeStarPopup()
	{
	}
	
	void BeginStateLoseLifePopup()
	{
	}
	
	void UpdateStateLoseLifePopup()
	{
	}
	
	void EndStateLoseLifePopup()
	{
	}
	
	void BeginStateShowKiipAd()
	{
		KiipAdManager.FulfillAwards();
	}
	
	void UpdateStateShowKiipAd()
	{
		// Waits while KiipAdManager is loading or displaying; afterwards a saved moment, a timeout
		// or the SkipChartboostAd setting leaves directly, and otherwise the interstitial state
		// follows.
		if (KiipAdManager.IsLoadingOrDisplaying == false)
		{
			if (KiipAdManager.SavedMoment || KiipAdManager.TimedOut || ScenarioManager.GameplaySettings.Game.SkipChartboostAd == true)
			{
				GotoNextScreen();
			}
			else
			{
				ChangeState(State.ShowChartboostAd);
			}
		}
	}
	
	void EndStateShowKiipAd()
	{
	}
	
	void BeginStateChartboostAd()
	{
		// Priority order: the disable-ads reminder, then the chip promo, then an interstitial; the
		// first two continue through ChartboostAdFinished when their popup ends.
		if (DisableAdsReminderPopup.TryShow())
		{
			DisableAdsReminderPopup.popupFinishedOneTime += ChartboostAdFinished;
		}
		else if (ChipPromoPopUp.InducePopup())
		{
			ChipPromoPopUp.popupClosing += ChartboostAdFinished;
		}
		else
		{
			adShown = false;
			// Handlers are attached before PlayInterstitialAd so events raised during the call are
			// caught; when ads are disabled or the call returns false they are removed and the
			// screen leaves at once.
			ChartboostManager.OnAdShowingOneTime += ChartboostAdShown;
			ChartboostManager.OnAdFinishedOneTime += ChartboostAdFinished;
			
			if ((UserData.DisableAllAds == true) || (ChartboostManager.PlayInterstitialAd(ChartboostSDK.CBLocation.Default) == false))
			{
				ChartboostManager.OnAdShowingOneTime -= ChartboostAdShown;
				ChartboostManager.OnAdFinishedOneTime -= ChartboostAdFinished;
				
				GotoNextScreen();
			}
		}
	}
	
	void UpdateStateChartboostAd()
	{
		if (adShown == false)
		{
			// If no ad has started within maxInterstitialLoadingTime (5 s by default), the request
			// is cancelled; setting adShown keeps the cancel from repeating every frame.
			if (timeInState >= maxInterstitialLoadingTime)
			{
				ChartboostManager.CancelInterstitalAd();

				adShown = true;
			}
		}
	}

	void EndStateChartboostAd()
	{
		// Detaching here keeps a later ad's one-time events from reaching this screen after the
		// state has moved on.
		ChartboostManager.OnAdShowingOneTime -= ChartboostAdShown;
		ChartboostManager.OnAdFinishedOneTime -= ChartboostAdFinished;
	}
	
	void BeginStateMachine()
	{
		scoreLabel.text = "0";
		multiplierLabel.text = multiplierEarned.ToString();
		chipLabel.text = "0";
		
		for (int i = 0; i < challengeTexts.Length; i++)
		{
			challengeTexts[i].overlay.enabled = false;
		}
		
		for (int i = 0; i < starOnSprites.Length; i++)
		{
			starOnSprites[i].enabled = false;
			
			// starOffSprites may be missing or have empty entries; only the entries present are
			// toggled.
			if (starOffSprites != null && starOffSprites[i] != null)
			{
				starOffSprites[i].enabled = true;
			}
		}
		
		if (ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > 0)
		{
			if (ScenarioManager.activeChallenges[0].scoreGoals != null)
			{
				// Label i shows scoreGoals[i] with group separators.
				for (int i = 0; i < scoreGoalLabels.Length; i++)
				{
					scoreGoalLabels[i].text = ScenarioManager.activeChallenges[0].scoreGoals[i].ToString("N0");
				}
			}
		}
		
		// Check if player completed the level
		int stars = ScenarioManager.ComputeStars();
		// The title key depends on pass or fail, and the number shown is the zero-based scenario
		// index plus one.
		levelTitleLabel.text = string.Format(Localization.Get(stars > 0 ? "746" : "747"), ScenarioManager.CurrentScenarioNumber + 1);
		// The status text has three cases: passed, failed with the first challenge completed, and
		// failed otherwise.
		if (stars > 0)
		{
			completionStatusLabel.text = Localization.Get("751");
		}
		else if (ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > 0 && ScenarioManager.activeChallenges[0].Completed == true)
		{
			completionStatusLabel.text = Localization.Get("752");
		}
		else
		{
			completionStatusLabel.text = Localization.Get("753");
		}

		loseALifeLabel.SetActive(stars <= 0);

		// On a pass of the final scenario, once overall progress covers every scenario, the status
		// text is replaced and the all-levels label is shown.
		if (stars > 0 && UserData.OverallScenarioProgress >= ScenarioManager.ScenarioCount && ScenarioManager.CurrentScenarioNumber == (ScenarioManager.ScenarioCount - 1))
		{
			completionStatusLabel.text = Localization.Get("762"); // last level complete title
			allLevelsCompletedLabel.enabled = true;
		}
		else
		{
			allLevelsCompletedLabel.enabled = false;
		}
		
		scoreGoalSlider.value = 0f;
		
		// Clears the per-star bonus flags so this round can pay them again.
		for (int i = 0; i < starChipBonusesGiven.Length; i++)
		{
			starChipBonusesGiven[i] = false;
		}
		
		if (stars > 0)
		{
			headerSprite.spriteName = "Background_Header_Banner_Gold";
			retryFailButton.SetActive(false);
			retryPassButton.SetActive(true);
			nextPassButton.SetActive(true);
		}
		else
		{
			headerSprite.spriteName = "Background_Header_Banner_Purple";
			retryFailButton.SetActive(true);
			retryPassButton.SetActive(false);
			nextPassButton.SetActive(false);
		}

		// A pass turns auto-advance on; a fail keeps the existing value.
		MapScreen.AutoTransitionToNextLevel = stars > 0 || MapScreen.AutoTransitionToNextLevel;
		
		nextState = State.AnimScore;
		// Set directly instead of through ChangeState, so no End handler runs for the state left
		// from the last visit; this first Delay then enters AnimScore.
		currentState = State.Delay;
		StateBegin ();
	}
	
	bool NeedToForceAnimationsToEnd()
	{
		// Only the tally states and the Delay hops between them can be skipped. The skip shows the
		// final labels, every challenge mark and the stars, then jumps to CheckLives, which runs
		// End for the state being left.
		if ((currentState == State.Delay) || (currentState == State.AnimScore) || (currentState == State.AnimChips) || (currentState == State.AnimChallenges))
		{
			scoreLabel.text = score.ToString("N0");
			chipLabel.text = chipsEarned.ToString();

			for (int i = 0; i < ScenarioManager.activeChallenges.Count; i++)
			{
				if (ScenarioManager.activeChallenges[i].Completed == true)
				{
					challengeTexts[i].overlay.spriteName = "Award_Overlay_Check";
				}
				else
				{
					challengeTexts[i].overlay.spriteName = "Award_Overlay_X";
				}
				
				challengeTexts[i].tweener.PlayReverse();
				challengeTexts[i].tweener.ResetToBeginning();
				
				challengeTexts[i].tweener.enabled = false;
				challengeTexts[i].overlay.enabled = true;
			}
			
			SetStars();
			
			ChangeState(State.CheckLives);
			
			return true;
		}
		
		return false;
	}

	void AwardStar(bool playSound)
	{
		starOnSprites[starCount].enabled = true;
		
        if (starOffSprites != null && starOffSprites[starCount] != null)
		{
			starOffSprites[starCount].enabled = false;
		}
		
		// Bonus chips are paid only on a passed level, once per star, and only when the star's
		// 1-based number is at least oldProgress: with oldProgress 2, stars 2 and 3 pay and star 1
		// does not. The bonus joins chipsEarned, so the chip tally that follows includes it.
		if ((starCount + 1 >= oldProgress) && (starChipBonusesGiven[starCount] == false) && (ScenarioManager.ComputeStars() > 0))
		{
			GameManager.ChipManager.Score(ProgressionManager.BonusChipsPerStar[starCount], starOnSprites[starCount].transform.position);
			starChipBonusesGiven[starCount] = true;
			chipsEarned += ProgressionManager.BonusChipsPerStar[starCount];
		}

		if (playSound == true)
		{
			GameManager.SoundManager.PlaySound("ChallengeCompleted");
		}
		
		starCount++;
	}
	
	void SetStars()
	{
		// Uses three star sprites and clears all of them first, so the replay below starts from
		// zero.
		for (int i = 0; i < 3; i++)
		{
			starOnSprites[i].enabled = false;
			
			if ((starOffSprites != null) && (starOffSprites[i] != null))
			{
				starOffSprites[i].enabled = true;
			}
		}
		
		if ((ScenarioManager.activeChallenges != null) && (ScenarioManager.activeChallenges.Count > 0))
		{
			if ((ScenarioManager.activeChallenges[0].scoreGoals != null) && (ScenarioManager.activeChallenges[0].scoreGoals.Length > 0))
			{
                starCount = 0;

				// Replays the awards silently up to the final count; starChipBonusesGiven keeps
				// bonuses already paid from being paid twice.
				int starsEarned = ScenarioManager.ComputeStarsIgnoreChallenge();
                
				for (int i = 0; i < starsEarned; i++)
				{
					AwardStar(false);
				}
			}
		}
		
		scoreGoalSlider.value = ScenarioManager.ComputeScoreGoalPercentage(score);
	}
	
	void GameplayStartedHandler()
	{
		// Stores the balance at start; GameCompletedHandler subtracts it, so this event must fire
		// first.
		chipsEarned = UserData.Chips;
		oldHighScore = UserData.ScenarioScore(ScenarioManager.CurrentScenarioNumber);
        oldProgress = UserData.ScenarioProgress(ScenarioManager.CurrentScenarioNumber);
	}
	
	void GameCompletedHandler(int finalScore, int multiplier, PowerupType[] powerupsUsed)
	{
		score = finalScore;
		multiplierEarned = multiplier;
		// For example, 500 chips at start and 560 at the end give 60; a balance that fell gives 0.
		chipsEarned = Mathf.Max(UserData.Chips - chipsEarned, 0);
	}
	
	void LevelUpPopupDoneCallback()
	{
		if (ScreenManager.CurrentScreen == GameScreenType.Results)
		{
			ChangeState(State.Save);
		}
	}

	void ChartboostAdShown()
	{
		adShown = true;
	}
	
	void ChartboostAdFinished()
	{
		ChipPromoPopUp.popupClosing -= ChartboostAdFinished;
		
		GotoNextScreen();
	}
	
	void OutOfLivesPopupFinished()
	{
		ChangeState(State.Save);
	}

	void SaveData()
	{
		// Both handlers are added for each attempt and each handler removes both, so a retry
		// leaves no duplicates behind.
		UserData.UserDataSaveSuccess += UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure += UserDataSaveFailureHandler;
		UserData.SaveUserData(false);
	}
	
	void UserDataSaveSuccessHandler()
	{
		UserData.UserDataSaveSuccess -= UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;
		
		ChangeState(State.Done);
	}
	
	void UserDataSaveFailureHandler()
	{
		UserData.UserDataSaveSuccess -= UserDataSaveSuccessHandler;
		UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;
		
		uint messageTypes = 3;
		// The prompt's answer comes back through RepromptCB.
		MessagePopup.Activate(Localization.Get("288"), Localization.Get("347"), messageTypes, RepromptCB, Localization.Get("348"), Localization.Get("349"));
	}

	void RepromptCB(MessagePopup.Responses response)
	{
		// Ok retries the save; any other answer moves to Done without saving.
		if (response == MessagePopup.Responses.Ok)
		{
			SaveData();
		}
		else
		{
			ChangeState(State.Done);
		}
	}
	#endregion
}
