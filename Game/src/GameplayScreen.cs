/*
 * Runs one round of the card game as a private state machine that starts when the screen is
 * enabled. Each round goes InitializingGame, DealingCards, PreGamePowerups, Countdown,
 * EnteringGameplay and Gameplay, then through ExitingGameplay to Cardgasm or GameComplete,
 * PostGame, and back to None with a screen change. GoToState runs the old state's End handler and
 * then the new state's Begin handler, while Update drives the per-frame handler. Several Begin
 * handlers call GoToState themselves, so a chain of transitions can finish within one call. A
 * static count of major visual effects, raised and lowered through MajorVisualEffectBegin and
 * MajorVisualEffectEnd, diverts Gameplay into MajorVisualEffect and holds back the coroutines;
 * timer expiry goes through a keep-playing popup before the postgame powerup coroutine leads to
 * ExitingGameplay.
 */
using UnityEngine;
using System.Collections.Generic;
using BradaNo;

public sealed class GameplayScreen : GameScreen
{
	public static event System.Action PregameStarted;
	public static event System.Action GameplayStarted;
	public static event System.Action InteractiveGameplayStarted;
	public static event System.Action InteractiveGameplayEnded;
	public static event System.Action FinalDrawStarted;
	public static event System.Action GameplayEnded;
	/// <summary>
	/// Receives the final score, the multiplier at completion and an array copy of every powerup
	/// activation recorded this game.
	/// </summary>
	public static event System.Action<int, int, PowerupType[]> GameCompleted;
	public static event System.Action LeavingScreen;
	public static event System.Action UserChoseToKeepPlaying;
	public static event System.Action EnteringScreen;
	
	/// <summary>
	/// Each value except None has Begin, Update and End handlers routed by the three switches
	/// below; None is the idle state between games.
	/// </summary>
	private enum State
	{
		None,
		InitializingGame,
		DealingCards,
		PreGamePowerups,
		Countdown,
		EnteringGameplay,
		Gameplay,
		ExitingGameplay,
		GameQuit,
		Cardgasm,
		GameComplete,
		Paused,
		MajorVisualEffect,
		PostGame
	}
	
	#pragma warning disable 649 // unassigned warning
	[SerializeField]
	private GameObject spinupLabelPrefab;
	
	[SerializeField]
	private GameObject powerupSpritePrefab;
	
	[SerializeField]
	private GameObject cardgasmObject;
	
	[SerializeField]
	private PausePopup pauseWindow;
	
	[SerializeField]
	private TimeupPopup timeupPopup;
	
	[SerializeField]
	private KeepPlayingPopup keepPlayingPopup;
	
	[SerializeField]
	private string pauseButtonKey;
	#pragma warning restore 649
	
	public TweenAlpha screenFader;
	public GameObject digitalClockObject;
	public UIPanel dialogPanel;
	public GameObject tableRankBar;
	public HotHand HotHand;

	// Game variables
	private static int majorVisualEffectCount = 0;
	private bool cardDealingDone = false;
	
	/// <summary>
	/// Filled by PowerupActivatedHandler with one entry per activation, duplicates included, and
	/// emptied in Cleanup.
	/// </summary>
	private List<PowerupType> powerupsUsed = new List<PowerupType>();
	/// <summary>
	/// Snapshot of the inventory taken at game start; LoadContent and UnloadContent both walk this
	/// same list, so what is loaded is what gets unloaded.
	/// </summary>
	private List<PowerupType> gamePowerups = new List<PowerupType>();
	private Countdown countdown;
	/// <summary>
	/// Set by CardgasmExtenderActivated, read once when leaving gameplay, and reset as soon as
	/// Cardgasm begins.
	/// </summary>
	private bool useCardgasm = false;
	// Normally GameplayScreen updates the powerups.
	// This is a bit of a hack to allow pre-game powerups
	// to be separated from the postGame powerups.
	public static bool shouldPowerupsUpdate = false;
	
	// Flow control variables
	private State currentState = State.None;
	/// <summary>
	/// Keeps MultiplierMeterPress to one running coroutine; GameQuit resets it because
	/// StopAllCoroutines prevents the coroutine from clearing it.
	/// </summary>
	private bool clearing = false;
	/// <summary>
	/// This flag and the next are captured on pause so Unpause can restore Cardgasm and its active
	/// flag instead of returning to Gameplay.
	/// </summary>
	private bool pausedFromCardgasm = false;
	private bool cardgasmWasActive = false;
	
	/// <summary>
	/// These static properties read the state of the instance held by ScreenManager.GameplayScreen,
	/// not of the object they are called on.
	/// </summary>
	public static bool IsInMajorEffectState
	{
		get { return ScreenManager.GameplayScreen.currentState == State.MajorVisualEffect; }
	}

	public static bool IsInGamePlayState
	{
		get { return ScreenManager.GameplayScreen.currentState == State.Gameplay; }
	}

	public static bool IsInFinalDrawState
	{
		get { return ScreenManager.GameplayScreen.currentState == State.Cardgasm ; }
	}
	
	/// <summary>
	/// Reset at game start and raised after each keep-playing purchase.
	/// </summary>
	public static int NumKeepPlayingUsages { get; private set; }
	
	public static string DebugInformation
	{
		get { return "Gameplay State = " + ScreenManager.GameplayScreen.currentState.ToString(); }
	}
	
	/// <summary>
	/// Looks up the pause button's settings in the inherited navButtonDict by the serialized key.
	/// </summary>
	private NavButtonSettings PauseNavButton
	{
		get { return navButtonDict[pauseButtonKey]; }
	}

	//
	// State machine
	//
	private void GoToState(State newState)
	{
		// Rejecting a transition to the current state keeps a Begin handler from running twice for
		// one entry; for example, Unpause while already in Gameplay only logs this warning.
		if (newState == currentState)
		{
			Debug.LogWarning("Attempting to reenter the same state. Why?\nCurrentState: " + currentState + "\nNewState: " + newState, this);
			return;
		}

		if (currentState != State.None)
			StateEnd();

		// The state is set before StateBegin, so a Begin handler that calls GoToState sees itself
		// as current: InitializingGame Begin calling GoToState(DealingCards) runs InitializingGame
		// End and DealingCards Begin before the outer call returns.
		currentState = newState;
		StateBegin();
	}

	private void StateBegin()
	{
		switch (currentState)
		{
			case State.InitializingGame: OnInitializingGameBegin(); break;
			case State.DealingCards: OnDealingCardsBegin(); break;
			case State.EnteringGameplay: OnEnteringGameplayBegin(); break;
			case State.PreGamePowerups: OnPreGamePowerupsBegin(); break;
			case State.Countdown: OnCountdownBegin(); break;
			case State.Gameplay: OnGameplayBegin(); break;
			case State.ExitingGameplay: OnExitingGameplayBegin(); break;
			case State.GameQuit: OnGameQuitBegin(); break;
			case State.Cardgasm: OnCardgasmBegin(); break;
			case State.GameComplete: OnGameCompleteBegin(); break;
			case State.Paused: OnPausedBegin(); break;
			case State.MajorVisualEffect: OnMajorVisualEffectBegin(); break;
			case State.PostGame: OnPostGameBegin(); break;
			case State.None: break;
			default:
				Debug.LogError("Gameplay entering unknown state: " + currentState);
				break;
		}
	}

	private void StateUpdate()
	{
		switch (currentState)
		{
			case State.InitializingGame: OnInitializingGameUpdate(); break;
			case State.DealingCards: OnDealingCardsUpdate(); break;
			case State.EnteringGameplay: OnEnteringGameplayUpdate(); break;
			case State.PreGamePowerups: OnPreGamePowerupsUpdate(); break;
			case State.Countdown: OnCountdownUpdate(); break;
			case State.Gameplay: OnGameplayUpdate(); break;
			case State.ExitingGameplay: OnExitingGameplayUpdate(); break;
			case State.GameQuit: OnGameQuitUpdate(); break;
			case State.Cardgasm: OnCardgasmUpdate(); break;
			case State.GameComplete: OnGameCompleteUpdate(); break;
			case State.Paused: OnPausedUpdate(); break;
			case State.MajorVisualEffect: OnMajorVisualEffectUpdate(); break;
			case State.PostGame: OnPostGameUpdate(); break;
			default: break;
		}
	}

	private void StateEnd()
	{
		switch (currentState)
		{
			case State.InitializingGame: OnInitializingGameEnd(); break;
			case State.DealingCards: OnDealingCardsEnd(); break;
			case State.EnteringGameplay: OnEnteringGameplayEnd(); break;
			case State.PreGamePowerups: OnPreGamePowerupsEnd(); break;
			case State.Countdown: OnCountdownEnd(); break;
			case State.Gameplay: OnGameplayEnd(); break;
			case State.ExitingGameplay: OnExitingGameplayEnd(); break;
			case State.GameQuit: OnGameQuitEnd(); break;
			case State.Cardgasm: OnCardgasmEnd(); break;
			case State.GameComplete: OnGameCompleteEnd(); break;
			case State.Paused: OnPausedEnd(); break;
			case State.MajorVisualEffect: OnMajorVisualEffectEnd(); break;
			case State.PostGame: OnPostGameEnd(); break;
			default: break;
		}
	}

	//
	// InitializingGame
	//
	private void OnInitializingGameBegin()
	{
		// The effect count is static and would otherwise carry over from a previous game.
		majorVisualEffectCount = 0;
		NumKeepPlayingUsages = 0;
		ScenarioManager.ResetChallenges();

		gamePowerups.Clear();
		// The inventory is copied before purchases are finalized.
		gamePowerups.AddRange(PowerupManager.PowerupInventory);
		UserData.FinalizePowerupPurchases();

		GameManager.CardManager.GenerateDeck();
		GameManager.TimeManager.ResetTimer();
		GameManager.MultiplierManager.Initialize();

		if (!GameManager.SoundManager.MusicIsPlaying)
			GameManager.SoundManager.PlayMusic(0);

		StatManager.ClearStats();
		GameManager.GameScore = 0;
		GameManager.ScoreMultiplier = 1f;

		// The rank bar shows only when a table is set; OnDisableScreen hides it again.
		tableRankBar.SetActive(GameManager.CurrentTable != null);

		if (UserData.IsFirstTimePlayer)
		{
			UserData.IsFirstTimePlayer = false;
			UserData.SaveUserData(false);
		}

		LoadContent();

		// A null table is logged as single-player, a public table as a public multiplayer table,
		// and any other table as a private one.
		if (GameManager.CurrentTable == null)
			AnalyticsManager.LogPlay(GameModes.SPTable);
		else if (GameManager.CurrentTable.IsPublic)
			AnalyticsManager.LogPlay(GameModes.MPPublicTable);
		else
			AnalyticsManager.LogPlay(GameModes.MPTable);

		if (ScenarioManager.CurrentScenario != null)
			ScenarioManager.CurrentScenario.SetupGame();

		// In move mode the move budget comes from the scenario settings, after the scenario's
		// SetupGame has run.
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
			GameManager.MovesRemaining = ScenarioManager.GameplaySettings.MoveMode.numMoves;

		// Both handlers are removed in Cleanup; TimerCompletedHandler also removes itself and
		// re-adds itself only on a keep-playing purchase.
		GameManager.TimeManager.TimerCompleted += TimerCompletedHandler;
		Powerup.PowerupActivated += PowerupActivatedHandler;

		if (PregameStarted != null)
			PregameStarted();

		GoToState(State.DealingCards);
	}

	private void OnInitializingGameUpdate()
	{
	}

	private void OnInitializingGameEnd()
	{
	}

	//
	// DealingCards
	//
	private void OnDealingCardsBegin()
	{
		TouchManager.AllowInteraction = false;
		// The callback only sets this flag, and the state change happens on the next update poll.
		cardDealingDone = false;
		StartCoroutine(GameManager.CardManager.DealCardsOverTime(CardDealingDoneCB, GameManager.IsSoloGame));
	}

	private void OnDealingCardsUpdate()
	{
		if (cardDealingDone)
			GoToState(State.PreGamePowerups);
	}

	private void OnDealingCardsEnd()
	{
	}

	//
	// PreGamePowerups
	//
	private void OnPreGamePowerupsBegin()
	{
		if (GameplayStarted != null)
			GameplayStarted();

		// Powerups are updated only in this state, in Gameplay, in Cardgasm and after a
		// keep-playing choice.
		shouldPowerupsUpdate = true;

		List<Powerup> preGamePowerups = PowerupManager.GetOwnedPowerupsOfUseType(Powerup.UseType.GameStart);
		if (preGamePowerups.Count > 0)
		{
			// The list is reordered before queueing so the queue follows the new order, then these
			// powerups are removed from ownership so each is used once.
			ReorderPregamePowerups(preGamePowerups);
			foreach (Powerup powerup in preGamePowerups)
			{
				powerup.Queue();
			}
			PowerupManager.RemoveOwnedPowerupsOfUseType(Powerup.UseType.GameStart);
		}

		screenFader.Play(true);
	}

	private void OnPreGamePowerupsUpdate()
	{
		GameManager.VFXManager.UpdateMajor(Time.deltaTime);
		// Stays here until the major effects started by the queued powerups finish; with none
		// playing it moves on at its first update.
		if (!GameManager.VFXManager.AreMajorEffectsPlaying)
			GoToState(State.Countdown);
	}

	private void OnPreGamePowerupsEnd()
	{
		shouldPowerupsUpdate = false;
		screenFader.Play(false);
	}

	//
	// Countdown
	//
	private void OnCountdownBegin()
	{
		// With SkipCountdown the fader is never started, and OnCountdownEnd checks the same flag
		// so it only stops a fade it started.
		if (ScenarioManager.GameplaySettings.Game.SkipCountdown)
		{
			GoToState(State.EnteringGameplay);
			return;
		}

		screenFader.Play(true);

		GameObject parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject countdownPrefab = ReferenceManager.Prefab.Countdown_Time;
		// Move mode takes priority over infinite-time mode; otherwise the timed countdown is used.
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
			countdownPrefab = ReferenceManager.Prefab.Countdown_Moves;
		else if (ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
			countdownPrefab = ReferenceManager.Prefab.Countdown_Infinite;

		GameObject countdownObject = NGUITools.AddChild(parent, countdownPrefab);
		countdown = countdownObject.GetComponentInChildren<Countdown>();
	}

	private void OnCountdownUpdate()
	{
		// The countdown object is destroyed and the reference dropped before leaving, so the next
		// game builds a fresh one.
		if (countdown.IsDone)
		{
			Destroy(countdown.gameObject);
			countdown = null;
			GoToState(State.EnteringGameplay);
		}
	}

	private void OnCountdownEnd()
	{
		if (!ScenarioManager.GameplaySettings.Game.SkipCountdown)
			screenFader.Play(false);
	}

	//
	// EnteringGameplay
	//
	private void OnEnteringGameplayBegin()
	{
		// Matches are refreshed and the timer started, then this transient state passes straight
		// to Gameplay.
		GameManager.CardManager.UpdateMatches(true);
		GameManager.TimeManager.BeginTimer();

		if (InteractiveGameplayStarted != null)
			InteractiveGameplayStarted();

		GoToState(State.Gameplay);
	}

	private void OnEnteringGameplayUpdate()
	{
	}

	private void OnEnteringGameplayEnd()
	{
	}

	//
	// Gameplay
	//
	private void OnGameplayBegin()
	{
		TouchManager.AllowInteraction = true;
		GameManager.MultiplierManager.Unpause();
		shouldPowerupsUpdate = true;
	}

	private void OnGameplayUpdate()
	{
		// Any pending major effect moves play into MajorVisualEffect; card clearing advances only
		// while none are pending.
		if (majorVisualEffectCount > 0)
			GoToState(State.MajorVisualEffect);
		else
			GameManager.CardManager.UpdateCardClearing();
	}

	private void OnGameplayEnd()
	{
		// Every exit from Gameplay (pause, effects, quit) freezes touch and the multiplier, and
		// OnGameplayBegin undoes this on return.
		shouldPowerupsUpdate = false;
		TouchManager.AllowInteraction = false;
		GameManager.MultiplierManager.Pause();
	}

	//
	// ExitingGameplay
	//
	private void OnExitingGameplayBegin()
	{
		if (InteractiveGameplayEnded != null)
			InteractiveGameplayEnded();

		// A Cardgasm extender activated during play routes the end of the game through Cardgasm.
		State nextState = useCardgasm ? State.Cardgasm : State.GameComplete;
		GoToState(nextState);
	}

	private void OnExitingGameplayUpdate()
	{
	}

	private void OnExitingGameplayEnd()
	{
	}

	//
	// GameQuit
	//
	private void OnGameQuitBegin()
	{
		// Stops dealing, meter-press, cardgasm and postgame coroutines alike before tearing the
		// game down.
		StopAllCoroutines();
		clearing = false;
		StatManager.ClearStats();

		if (CharacterPopup.isVisible())
			CharacterPopup.Instance.EarlyHide();

		if (InteractiveGameplayEnded != null)
			InteractiveGameplayEnded();

		if (GameplayEnded != null)
			GameplayEnded();

		// Quitting a scenario ends it and charges a life.
		if (ScenarioManager.CurrentScenario != null)
		{
			ScenarioManager.CurrentScenario.EndGame();
			ProgressionManager.ChargeLifeForFailure();
		}

		Cleanup();
		// Entering None runs GameQuit's empty End handler, so the game is idle before the screen
		// switches to Home.
		GoToState(State.None);
		ScreenManager.GoToScreen(GameScreenType.Home, true);
	}

	private void OnGameQuitUpdate()
	{
	}

	private void OnGameQuitEnd()
	{
	}

	//
	// Cardgasm
	//
	private void OnCardgasmBegin()
	{
		useCardgasm = false;

		// A multiplier of 1 leaves nothing to spend, so the final draw is skipped.
		if (GameManager.MultiplierManager.Multiplier == 1)
		{
			GoToState(State.GameComplete);
		}
		else
		{
			shouldPowerupsUpdate = true;
			StartCoroutine(CardgasmCoroutine());
		}
	}

	private void OnCardgasmUpdate()
	{
		// Unlike Gameplay, this state drives major effects itself instead of switching state, so
		// the cardgasm coroutine keeps running.
		if (majorVisualEffectCount > 0)
			GameManager.VFXManager.UpdateMajor(Time.deltaTime);
		else
			GameManager.CardManager.UpdateCardClearing();
	}

	private void OnCardgasmEnd()
	{
		shouldPowerupsUpdate = false;
		// CardgasmActive is set by CardgasmCoroutine and cleared on any exit from this state.
		StatManager.CardgasmActive = false;
	}

	//
	// GameComplete
	//
	private void OnGameCompleteBegin()
	{
		// Resetting the count keeps leftover effects from affecting the postgame flow.
		majorVisualEffectCount = 0;
		shouldPowerupsUpdate = false;

		if (GameCompleted != null)
			GameCompleted(GameManager.GameScore, GameManager.MultiplierManager.Multiplier, powerupsUsed.ToArray());

		UserData.TotalGamesPlayed++;
		AnalyticsManager.LogGameEnded(GameManager.GameScore, powerupsUsed.ToArray(), GameManager.IsSoloGame);

		string powerupsUsedString = PowerupManager.CreatePowerupUsedString(powerupsUsed.ToArray());
		// In table games the high score is replaced only by a strictly higher score, and the table
		// entry is saved either way; solo games save challenge progress instead.
		if (!GameManager.IsSoloGame)
		{
			if (GameManager.GameScore > UserData.HighScore)
			{
				UserData.HighScore = GameManager.GameScore;
				UserData.PowerupsUsedString = powerupsUsedString;
			}
			TableManager.SaveTableUser(GameManager.CurrentTable.TableId, GameManager.CurrentTable.Age, GameManager.GameScore, powerupsUsedString);
		}
		else
		{
			ScenarioManager.SaveChallengeProgress(GameManager.GameScore, powerupsUsedString);
		}

		if (GameplayEnded != null)
			GameplayEnded();

		if (ScenarioManager.CurrentScenario != null)
			ScenarioManager.CurrentScenario.EndGame();

		// PostGame turns cards face down and waits for CardFlipDoneCB.
		GoToState(State.PostGame);
	}

	private void OnGameCompleteUpdate()
	{
	}

	private void OnGameCompleteEnd()
	{
	}

	//
	// Paused
	//
	private void OnPausedBegin()
	{
		AnalyticsManager.LogPauseClicked();
		// The pause button is disabled while paused, so a second press cannot re-enter Paused;
		// Unpause returns to Cardgasm when paused from it, otherwise to Gameplay.
		PauseNavButton.IsClickable = false;
		pauseWindow.Show();
	}

	private void OnPausedUpdate()
	{
	}

	private void OnPausedEnd()
	{
		// The button is re-enabled whichever state follows Paused.
		PauseNavButton.IsClickable = true;
	}

	//
	// MajorVisualEffect
	//
	private void OnMajorVisualEffectBegin()
	{
		// The timer stays paused and the fader on for as long as effects are outstanding.
		GameManager.TimeManager.PauseGame(true);
		screenFader.Play(true);
	}

	private void OnMajorVisualEffectUpdate()
	{
		// When the count reaches zero play returns to Gameplay; effects advance only once the
		// fader component is no longer enabled.
		if (majorVisualEffectCount <= 0)
			GoToState(State.Gameplay);
		else if (!screenFader.enabled)
			GameManager.VFXManager.UpdateMajor(Time.deltaTime);
	}

	private void OnMajorVisualEffectEnd()
	{
		GameManager.TimeManager.PauseGame(false);
		screenFader.Play(false);
	}

	//
	// PostGame
	//
	private void OnPostGameBegin()
	{
		GameManager.SoundManager.FadeMusicOut(1f, -1);
		// CardFlipDoneCB moves to None, whose transition runs OnPostGameEnd below.
		GameManager.CardManager.TurnAllCardsFaceDown(CardFlipDoneCB);
	}

	private void OnPostGameUpdate()
	{
	}

	private void OnPostGameEnd()
	{
		// Solo games go to the Results screen and table games to the Rank screen.
		Cleanup();

		if (GameManager.IsSoloGame)
			ScreenManager.GoToScreen(GameScreenType.Results, true);
		else
			ScreenManager.GoToScreen(GameScreenType.Rank, true);
	}

	public void CardgasmExtenderActivated()
	{
		useCardgasm = true;
	}
	
	public void MultiplierMeterPress()
	{
		// Ignored while a press is still running or outside Gameplay.
		if (clearing || !IsInGamePlayState)
			return;

		clearing = true;
		StartCoroutine(MeterPressCoroutine());
	}


	private System.Collections.IEnumerator MeterPressCoroutine()
	{
		// One multiplier level is spent to remove random cards, passing 12 and 0.75; below 2
		// nothing is removed, but the coroutine still waits for clearing.
		if (GameManager.MultiplierManager.Multiplier >= 2)
		{
			GameManager.MultiplierManager.AddMultiplier(-1, true);
			yield return StartCoroutine(GameManager.CardManager.RemoveRandomCardsOverTime(12, 0.75f, this));
		}

		while (!GameManager.CardManager.IsClearingDone)
			yield return null;

		clearing = false;
	}

	private void OnApplicationPause(bool pauseState)
	{
		// Both pause and resume notifications land here because pauseState is ignored;
		// PauseButtonClicked acts only in Gameplay or Cardgasm.
		PauseButtonClicked();
	}

	//
	// Card dealing callback
	//
	private void CardDealingDoneCB()
	{
		cardDealingDone = true;
	}

	//
	// Card flipping callback
	//
	private void CardFlipDoneCB()
	{
		// Moving to None triggers OnPostGameEnd, which cleans up and changes screen.
		GoToState(State.None);
	}

	//
	// Content loading and unloading
	//
	private void LoadContent()
	{	
		// Loads static effect content and each game powerup's content; UnloadContent mirrors this
		// list and the two must stay paired.
		CardClearIndicatorVFX.LoadContentStatic();
		CardStackVFX.LoadContentStatic();
		ExplosionVFX.LoadContentStatic();
		PowVFX.LoadContentStatic();
		
		BoltStrikeMinorVFX.LoadContentStatic();
		GenericParticleExplosionVFX.LoadContentStatic();
		BonusPopupTextVFX.LoadContentStatic();

		foreach (PowerupType type in gamePowerups)
		{
			PowerupManager.GetPowerup(type).LoadContent();
		}
	}
	
	private void UnloadContent()
	{
		CardClearIndicatorVFX.UnloadContentStatic();
		CardStackVFX.UnloadContentStatic();
		ExplosionVFX.UnloadContentStatic();
		PowVFX.UnloadContentStatic();
		
		BoltStrikeMinorVFX.UnloadContentStatic();
		GenericParticleExplosionVFX.UnloadContentStatic();
		BonusPopupTextVFX.UnloadContentStatic();

		foreach (PowerupType type in gamePowerups)
		{
			PowerupManager.GetPowerup(type).UnloadContent();
		}
	}
	
	//
	// Refresher methods
	//
	private void Update()
	{
		StateUpdate();
	}

	/// <summary>
	/// Undoes the setup from InitializingGame; it runs from GameQuit Begin and PostGame End, and
	/// removing a handler that is not subscribed does nothing.
	/// </summary>
	private void Cleanup()
	{
		// clean up stuff:
		GameManager.TimeManager.TimerCompleted -= TimerCompletedHandler;
		Powerup.PowerupActivated -= PowerupActivatedHandler;
		GameManager.TimeManager.ResetTimer();
		GameManager.TouchManager.Reset();
		ChipManager.MatchEnd();
		GameManager.VFXManager.EndAllVFX();
		UnloadContent();
		powerupsUsed.Clear();
		
		GameManager.CardManager.RemoveAllCardsFromBoard();
	}
	
	// preference in placement based on difficulty
	private void ReorderPregamePowerups(List<Powerup> powerups)
	{
		// With more than two powerups, RapidFire moves to second-to-last and HotterHand to last:
		// [RapidFire, A, HotterHand] becomes [A, RapidFire, HotterHand]. Two or fewer stay as they
		// are.
		int numPowerups = powerups.Count;
		if (numPowerups > 2)
		{
			for (int i = 0; i < powerups.Count; i++)
			{
				if (powerups[i] is RapidFire)
					Utility.Swap(powerups, i, numPowerups - 2);
				if (powerups[i] is HotterHand)
					Utility.Swap(powerups, i, numPowerups - 1);
			}
		}

	}
	
	private void ReorderPostgamePowerups(List<Powerup> powerups)
	{
		// With more than one powerup, a CardgasmExtender is moved to the end of the list.
		int numPowerups = powerups.Count;
		if (numPowerups > 1)
		{
			for (int i = 0; i < powerups.Count; i++)
			{
				if (powerups[i] is CardgasmExtender) Utility.Swap(powerups, i, numPowerups - 1);
			}
		}
	}

	/// <summary>
	/// Records the score and multiplier, waits for clearing and effects to settle, then spends one
	/// multiplier level per round. Each round clears existing matches or, with none, removes random
	/// cards; a multiplier of 3 gives two rounds. Analytics gets the starting multiplier and the
	/// points gained.
	/// </summary>
	private System.Collections.IEnumerator CardgasmCoroutine()
	{
		int currentScore = GameManager.GameScore;
		int currentMult = GameManager.MultiplierManager.Multiplier;
		
		GameManager.SoundManager.PlaySound("FinalDrawStart", 1);
		while (!GameManager.CardManager.IsClearingDone || majorVisualEffectCount > 0)
			yield return null;
		
		yield return new WaitForSeconds(1);

		if (FinalDrawStarted != null)
			FinalDrawStarted();

		StatManager.CardgasmActive = true;
		
		while (GameManager.MultiplierManager.Multiplier > 1)
		{
			GameManager.MultiplierManager.AddMultiplier(-1, true);
			if (GameManager.CardManager.Matches.Count > 0)
			{
				GameManager.CardManager.ClearAllMatches(true);
				while (!GameManager.CardManager.IsClearingDone || majorVisualEffectCount > 0)
					yield return null;

				yield return new WaitForSeconds(1.5f);
			}
			else
			{
				yield return StartCoroutine(GameManager.CardManager.RemoveRandomCardsOverTime(12, 0.75f, this));
				// wait a while before trying again
				yield return new WaitForSeconds(1);
			}
		}
		yield return new WaitForSeconds(1);
		
		AnalyticsManager.LogFinalDraw(currentMult, GameManager.GameScore - currentScore);
		GoToState(State.GameComplete);
	}
	
	/// <summary>
	/// Takes the owned GameEnd powerups and removes them from ownership before waiting, so they are
	/// consumed even if the wait is cut short.
	/// </summary>
	private System.Collections.IEnumerator ActivatePostgamePowerupsCoroutine()
	{
		List<Powerup> postGamePowerups = PowerupManager.GetOwnedPowerupsOfUseType( Powerup.UseType.GameEnd );
		ReorderPostgamePowerups(postGamePowerups);
		
		PowerupManager.RemoveOwnedPowerupsOfUseType(Powerup.UseType.GameEnd);
		
		// allow vfx to play out
		yield return new WaitForSeconds(1);
		
		if (postGamePowerups.Count > 0) 
		{
			// Entering MajorVisualEffect first pauses the timer and the fader before the queued
			// powerups start their effects.
			GoToState(State.MajorVisualEffect);
			
			for (var i = 0; i < postGamePowerups.Count; ++i)
			{
				postGamePowerups[i].Queue();
			}
			
			// The do-while yields at least one frame, so queued effects can raise the count before
			// it is checked.
			do 
			{
				yield return null;
			}
			while (GameplayScreen.majorVisualEffectCount > 0);
		}
		
		// Waits for the timeup popup shown by ForceGameComplete to finish hiding.
		while (timeupPopup.IsActive || timeupPopup.IsHiding)
			yield return null;
		
		GoToState(State.ExitingGameplay);
	}

	protected override void OnEnableScreen()
	{		
		if (EnteringScreen != null)
			EnteringScreen();
		
		// Enabling the screen starts each new game.
		GoToState(State.InitializingGame);
	}
	
	protected override void OnDisableScreen()
	{
		if (GameManager.SoundManager != null)
		{
			GameManager.SoundManager.FadeMusicOut(0.5f, 1);
			GameManager.SoundManager.StopAllCues();
		}
		
		tableRankBar.SetActive(false);

		if (LeavingScreen != null)
			LeavingScreen();
	}
	
	// Called via button
	//
	public void QuitGame()
	{
		GoToState(State.GameQuit);
	}
	
	// Called via button
	//
	public void PauseButtonClicked()
	{
		// Pausing needs Gameplay or Cardgasm, a scenario that allows it, and no keep-playing popup
		// on screen.
		if ( currentState == State.Gameplay || currentState == State.Cardgasm )
		{
			if ( !ScenarioManager.GameplaySettings.ScreenTraversal.DisablePauseButton && 
				 !(keepPlayingPopup.IsActive) )
			{
				pausedFromCardgasm = currentState == State.Cardgasm;
				cardgasmWasActive = StatManager.CardgasmActive;
				GoToState(State.Paused);
			}
		}
	}

	// Called via button
	//
	public void Unpause()
	{
		// From Cardgasm the state is restored directly instead of through GoToState, so
		// OnCardgasmBegin does not run again and start a second coroutine.
		if (pausedFromCardgasm && currentState == State.Paused)
		{
			pausedFromCardgasm = false;
			StateEnd();
			currentState = State.Cardgasm;
			shouldPowerupsUpdate = true;
			StatManager.CardgasmActive = cardgasmWasActive;
			return;
		}
		GoToState(State.Gameplay);
	}

	public void AwardChips(bool playSound, int amount)
	{
		// Adds the amount to the player's chips and optionally plays the chip sound.
		UserData.Chips += amount;
		
		if(playSound)
			GameManager.SoundManager.PlaySound("ChipScore", 1f);
	}

	private void StartPostGamePowerups()
	{
		StartCoroutine(ActivatePostgamePowerupsCoroutine());
	}

	private void TimerCompletedHandler()
	{
		// Unsubscribing first means one expiry is handled per purchase of time; the handler is
		// re-added only when the player keeps playing.
		GameManager.TimeManager.TimerCompleted -= TimerCompletedHandler;
		
		AnalyticsManager.LogTimeOver(GameManager.GameScore, GameManager.MultiplierManager.Multiplier);
		
		TouchManager.AllowInteraction = false;
		GameManager.MultiplierManager.Pause();
		shouldPowerupsUpdate = false;
		GameManager.TimeManager.PauseGame(true);

		// Play is frozen before the popup, and the callback resumes time and powerups whichever
		// choice is made.
		keepPlayingPopup.Show(
		(KeepPlayingPopup.UserDecision decision) => {
			
			shouldPowerupsUpdate = true;
			GameManager.TimeManager.PauseGame(false);
			
			if (decision == KeepPlayingPopup.UserDecision.Finished)
			{
				StartPostGamePowerups();
			}
			else
			{
				if (UserChoseToKeepPlaying != null)
					UserChoseToKeepPlaying();

				// The cost uses the count before it is incremented, so the first extension is
				// priced at KeepPlayingCost(0) and the second at KeepPlayingCost(1).
				UserData.Chips -= UserData.KeepPlayingCost(NumKeepPlayingUsages);
				UserData.CoinsSpent += UserData.KeepPlayingCost(NumKeepPlayingUsages);
				AnalyticsManager.LogTimeExtended(NumKeepPlayingUsages, ScenarioManager.CurrentScenario != null, ScenarioManager.CurrentScenarioNumber);
				GameManager.TimeManager.TimerCompleted += TimerCompletedHandler;
				
				// Move mode grants extra moves; otherwise bonus time is added before the timer
				// restarts.
				if (ScenarioManager.GameplaySettings.MoveMode.enabled)
					GameManager.MovesRemaining += ScenarioManager.GameplaySettings.PostGame.KeepPlayingMoves;
				else
					GameManager.TimeManager.AwardBonusTime(ScenarioManager.GameplaySettings.PostGame.KeepPlayingTime);
				
				GameManager.TimeManager.BeginTimer();
				TouchManager.AllowInteraction = true;
				GameManager.MultiplierManager.Unpause();
				NumKeepPlayingUsages ++;
			}
		});
	}
	
	/// <summary>
	/// Skips the keep-playing offer: the timeup popup is shown and hidden after a delay, and the
	/// postgame coroutine waits until it is gone.
	/// </summary>
	public void ForceGameComplete()
	{
		GameManager.TimeManager.TimerCompleted -= TimerCompletedHandler;
		TouchManager.AllowInteraction = false;
		GameManager.MultiplierManager.Pause();
		
		timeupPopup.Show();
		timeupPopup.HideWithDelay();
		
		StartPostGamePowerups();
	}

	private void PowerupActivatedHandler ( PowerupType powerupType )
	{
		powerupsUsed.Add( powerupType );
		AnalyticsManager.LogUsedPowerup(powerupType, GameManager.TimeManager.TimeRemaining, GameManager.GameScore);
	}

	public static void MajorVisualEffectBegin()
	{
		// Effects raise this count as they start; MajorVisualEffectEnd clamps it at zero, so an
		// extra End on 0 yields 0 rather than -1.
		majorVisualEffectCount++;
	}
	
	public static void MajorVisualEffectEnd()
	{
		majorVisualEffectCount--;
		if (majorVisualEffectCount <= 0)
		{
			majorVisualEffectCount = 0;
		}
	}
}
