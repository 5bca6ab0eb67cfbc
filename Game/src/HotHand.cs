/*
 * Runs the hot-hand bonus banner as a singleton state machine. GoToState ends the current state,
 * records it as previous and begins the new one, while Update hands per-frame work to the current
 * state's handler. ChooseNextMatch picks a hand, which is announced by an intro animation and has
 * its cards spawned one at a time. The hand is then Active until a scored match of that type ends
 * it in success, or until the time or move budget runs out. Animation callbacks drive most exits
 * from the animating states, and gameplay screen events enable, restart or disable the cycle.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class HotHand : MonoBehaviour
{
	/// <summary>
	/// Raised at the end of BeginStateActive, after every card for the hand has been spawned and
	/// scoring for it is live.
	/// </summary>
	public static event Action HotHandStarted;

	/// <summary>
	/// Raised from EndStateActive, so it fires on any exit from Active, whether by success, failure
	/// or disabling.
	/// </summary>
	public static event Action HotHandEnded;

	/// <summary>
	/// Raised from BeginStateAnimatingOutSuccess, after the outro and its sound have started.
	/// </summary>
	public static event Action HotHandSuccess;

	/// <summary>
	/// These static accessors read through the instance set in Awake, so they need a live HotHand
	/// in the scene. ActiveHand reads MatchType.None outside a hand.
	/// </summary>
	public static MatchType ActiveHand
	{
		get
		{
			return instance.stateInfo.hotHandType;
		}
	}

	/// <summary>
	/// Set from the scenario settings in ApplySettings, and raised by 5 each time the hotter-hand
	/// intro begins.
	/// </summary>
	public static int Multiplier
	{
		get
		{
			return HotHand.instance.stateInfo.multiplier;
		}
	}

	/// <summary>
	/// Set by NegativeHotHands and cleared by ResetHotHands. It switches the success sound and
	/// suppresses the star particle effects.
	/// </summary>
	public static bool IsNegative
	{
		get
		{
			return HotHand.instance.stateInfo.negativeHotHands;
		}
	}

	public static bool IsIntroComplete
	{
		get
		{
			return true;
		}
	}

	public static bool IsActive
	{
		get
		{
			return instance.stateInfo.currentState == State.Active;
		}
	}

	/// <summary>
	/// Queued intros play in order, one per AnimationIntroComplete call, before any cards spawn.
	/// </summary>
	private void QueueIntro(HotHand.State queuedState)
	{
		this.stateInfo.introQueue.Enqueue(queuedState);
	}

	private void GoToQueuedState()
	{
		this.GoToState(this.stateInfo.introQueue.Dequeue());
	}

	/// <summary>
	/// The old state's End handler runs before previousState and currentState change, and the new
	/// Begin handler runs after they change. Going to the current state again re-runs both End and
	/// Begin. A Begin handler may call GoToState itself, which nests a full transition inside this
	/// one.
	/// </summary>
	private void GoToState(HotHand.State newState)
	{
		this.EndState(this.stateInfo.currentState);
		this.stateInfo.previousState = this.stateInfo.currentState;
		this.stateInfo.currentState = newState;
		this.BeginState(this.stateInfo.currentState);
	}

	/// <summary>
	/// timeInState restarts at zero for every state. States with no case here, such as
	/// DelayedUntilGameStart, get no Begin work beyond that reset, and the same holds in
	/// UpdateState and EndState.
	/// </summary>
	private void BeginState(HotHand.State state)
	{
		this.stateInfo.timeInState = 0f;
		switch (state)
		{
		case HotHand.State.Disabled:
			this.BeginStateDisabled();
			break;
		case HotHand.State.Inactive:
			this.BeginStateInactive();
			break;
		case HotHand.State.AnimatingIn:
			this.BeginStateAnimatingIn();
			break;
		case HotHand.State.AnimatingInRapidFire:
			this.BeginStateAnimatingInRapidFire();
			break;
		case HotHand.State.AnimatingInHotterHand:
			this.BeginStateAnimatingInHotterHand();
			return;
		case HotHand.State.Active:
			this.BeginStateActive();
			return;
		case HotHand.State.AnimatingOutSuccess:
			this.BeginStateAnimatingOutSuccess();
			return;
		case HotHand.State.AnimatingOutFailure:
			this.BeginStateAnimatingOutFailure();
			return;
		case HotHand.State.AnimatingOutDisabling:
			this.BeginStateAnimatingOutDisabling();
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Called every frame from Update for the current state. timeInState accumulates here, and the
	/// Active countdown reads it.
	/// </summary>
	private void UpdateState(HotHand.State state)
	{
		this.stateInfo.timeInState += Time.deltaTime;
		switch (state)
		{
		case HotHand.State.Disabled:
			break;
		case HotHand.State.Inactive:
			this.UpdateStateInactive();
			break;
		case HotHand.State.AnimatingIn:
			this.UpdateStateAnimatingIn();
			break;
		case HotHand.State.AnimatingInRapidFire:
			this.UpdateStateAnimatingInRapidFire();
			break;
		case HotHand.State.AnimatingInHotterHand:
			this.UpdateStateAnimatingInHotterHand();
			return;
		case HotHand.State.Active:
			this.UpdateStateActive();
			return;
		case HotHand.State.AnimatingOutSuccess:
			this.UpdateStateAnimatingOutSuccess();
			return;
		case HotHand.State.AnimatingOutFailure:
			this.UpdateStateAnimatingOutFailure();
			return;
		case HotHand.State.AnimatingOutDisabling:
			this.UpdateStateAnimatingOutDisabling();
			break;
		default:
			return;
		}
	}

	private void EndState(HotHand.State state)
	{
		switch (state)
		{
		case HotHand.State.Disabled:
			this.EndStateDisabled();
			break;
		case HotHand.State.Inactive:
			this.EndStateInactive();
			break;
		case HotHand.State.AnimatingIn:
			this.EndStateAnimatingIn();
			break;
		case HotHand.State.AnimatingInRapidFire:
			this.EndStateAnimatingInRapidFire();
			break;
		case HotHand.State.AnimatingInHotterHand:
			this.EndStateAnimatingInHotterHand();
			return;
		case HotHand.State.Active:
			this.EndStateActive();
			return;
		case HotHand.State.AnimatingOutSuccess:
			this.EndStateAnimatingOutSuccess();
			return;
		case HotHand.State.AnimatingOutFailure:
			this.EndStateAnimatingOutFailure();
			return;
		case HotHand.State.AnimatingOutDisabling:
			this.EndStateAnimatingOutDisabling();
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Play followed by Sample applies the reset clip's pose at once, and Stop then halts the clip,
	/// leaving the banner in that pose. This also clears queued intros, any forced type, the pause
	/// count and the spawned cards. It points the labels back at the normal banner after a
	/// rapid-fire or hotter-hand swap.
	/// </summary>
	private void BeginStateDisabled()
	{
		this.animation.Play("HotHand_Reset");
		this.animation.Sample();
		this.animation.Stop();
		this.stateInfo.allowNewHotHands = true;
		this.stateInfo.hotHandType = MatchType.None;
		this.stateInfo.introQueue.Clear();
		this.forcedNextType = MatchType.None;
		// Because the count resets here, AllowNewHotHands calls made before this point no longer
		// need matching calls.
		this.hotHandPausers = 0;
		this.timerLabel = this.bannerNormalTimer;
		this.handLabel = this.bannerNormalLabel;
		for (int i = 0; i < this.stateInfo.hotHandCards.Count; i++)
		{
			UnityEngine.Object.Destroy(this.stateInfo.hotHandCards[i].gameObject);
		}
		this.stateInfo.hotHandCards.Clear();
		this.disableWhenInactive.SetActive(false);
	}

	private void EndStateDisabled()
	{
		// Shows the objects hidden by BeginStateDisabled and BeginStateInactive; they stay visible
		// through every other state.
		this.disableWhenInactive.SetActive(true);
	}

	/// <summary>
	/// Clears the finished hand and waits for the next one. If new hands are paused, disabling the
	/// component stops Update, which freezes the gap timer and UpdateStateInactive until
	/// AllowNewHotHands re-enables it.
	/// </summary>
	private void BeginStateInactive()
	{
		this.stateInfo.hotHandType = MatchType.None;
		foreach (HotHandCard hotHandCard in this.stateInfo.hotHandCards)
		{
			UnityEngine.Object.Destroy(hotHandCard.gameObject);
		}
		this.stateInfo.hotHandCards.Clear();
		this.disableWhenInactive.SetActive(false);
		base.enabled = this.stateInfo.allowNewHotHands;
		if (this.readyForNextTriggerCallback != null)
		{
			// The callback is cleared before the call, so it fires at most once per trigger.
			Action readyCallback = this.readyForNextTriggerCallback;
			this.readyForNextTriggerCallback = null;
			readyCallback();
		}
	}

	/// <summary>
	/// Starts the next hand once timeSinceLastHotHand passes delayBetweenHands. That timer counts
	/// in every non-Disabled state, including the intro, the hand and the outro. So with a delay of
	/// 20, a hand that took 15 seconds from intro to outro leaves about 5 seconds of waiting here.
	/// </summary>
	private void UpdateStateInactive()
	{
		if (GameManager.TimeManager.IsGamePaused)
		{
			return;
		}
		if (this.stateInfo.timeSinceLastHotHand > this.stateInfo.delayBetweenHands)
		{
			// The gap clock restarts when an intro begins, not when a hand ends.
			this.stateInfo.timeSinceLastHotHand = 0f;
			this.GoToState(HotHand.State.AnimatingIn);
		}
	}

	private void EndStateInactive()
	{
		this.disableWhenInactive.SetActive(true);
	}

	/// <summary>
	/// Picks the hand type and fills the banner before the intro plays; AnimationIntroComplete
	/// moves things on afterwards. The timer label shows the move budget in move mode and the
	/// seconds budget otherwise.
	/// </summary>
	private void BeginStateAnimatingIn()
	{
		GameManager.SoundManager.PlaySound("HotHandStart", 1f);
		this.stateInfo.hotHandType = this.ChooseNextMatch();
		this.stateInfo.movesUsed = 0;
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			this.timerLabel.text = this.stateInfo.movesToCompleteHand.ToString();
		}
		else
		{
			this.timerLabel.text = this.stateInfo.timeToCompleteHand.ToString();
		}
		// bannerText is a localization key. matchTypeData must contain the chosen type, or the
		// dictionary lookup throws.
		this.handLabel.text = Localization.Get(this.matchTypeData[this.stateInfo.hotHandType].bannerText);
		this.animation.Play("HotHand_Intro");
	}

	private void UpdateStateAnimatingIn()
	{
	}

	private void EndStateAnimatingIn()
	{
	}

	/// <summary>
	/// With the delay at 0, the next hand starts on the first Inactive frame after this one ends,
	/// since timeSinceLastHotHand is already above zero by then. The timer text moves to the
	/// rapid-fire label. Awake puts the two clips on layers 2 and 3, so playing the second does not
	/// stop the first.
	/// </summary>
	private void BeginStateAnimatingInRapidFire()
	{
		this.ChangeDelay(0);
		string text = this.timerLabel.text;
		this.timerLabel = this.bannerRapidFireTimer;
		this.timerLabel.text = text;
		this.animation.Play("RapidFire_Intro");
		this.animation.Play("RapidFire_GettingBumpedOff");
	}

	private void UpdateStateAnimatingInRapidFire()
	{
	}

	private void EndStateAnimatingInRapidFire()
	{
		// Drops any special-intro callback that has not yet run when this state ends.
		this.onSpecialIntroComplete = null;
	}

	/// <summary>
	/// Adds 5 to the multiplier until ApplySettings resets it, so repeated hotter-hand intros
	/// stack; for example, 5 becomes 10, then 15. The hand text moves to the hotter-hand label, and
	/// Awake puts the two clips on layers 4 and 5 so both can play together.
	/// </summary>
	private void BeginStateAnimatingInHotterHand()
	{
		this.ChangeMultiplier(5);
		string text = this.handLabel.text;
		this.handLabel = this.bannerHotterHandLabel;
		this.handLabel.text = text;
		this.animation.Play("HotterHand_Replacement");
		this.animation.Play("HotterHand_OldBannerFall");
	}

	private void UpdateStateAnimatingInHotterHand()
	{
	}

	private void EndStateAnimatingInHotterHand()
	{
		this.onSpecialIntroComplete = null;
	}

	/// <summary>
	/// Subscribes to scoring while the hand is Active. EndStateActive removes the same handler, so
	/// each entry must be paired with an exit, or the handler would run twice.
	/// </summary>
	private void BeginStateActive()
	{
		GameManager.CardManager.ScoreHasBeenApplied += new CardsHaveBeenClearedEventType(this.ScoreHasBeenAppliedHandler);
		// Unlike the ready callback, this one is invoked before it is cleared.
		if (this.activeForClearingCallback != null)
		{
			this.activeForClearingCallback();
			this.activeForClearingCallback = null;
		}
		if (HotHand.HotHandStarted != null)
		{
			HotHand.HotHandStarted();
		}
		GameManager.CardManager.UpdateMatches(false);
	}

	/// <summary>
	/// In move mode, OnMovesRemainingDecremented drives the countdown instead. Example: with
	/// timeToCompleteHand 10 and timeInState 3.7, the label shows 10 - 3 = 7. Failure comes on the
	/// first frame that timeInState exceeds 10.
	/// </summary>
	private void UpdateStateActive()
	{
		if (GameManager.TimeManager.IsGamePaused)
		{
			return;
		}
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			return;
		}
		this.timerLabel.text = (this.stateInfo.timeToCompleteHand - (int)this.stateInfo.timeInState).ToString();
		if (this.stateInfo.timeInState > (float)this.stateInfo.timeToCompleteHand)
		{
			this.GoToState(HotHand.State.AnimatingOutFailure);
		}
	}

	/// <summary>
	/// Runs on every exit from Active. Because hotHandType is set to None here, ActiveHand reads
	/// None during the outro.
	/// </summary>
	private void EndStateActive()
	{
		GameManager.CardManager.ScoreHasBeenApplied -= new CardsHaveBeenClearedEventType(this.ScoreHasBeenAppliedHandler);
		this.timerLabel.text = "0";
		if (HotHand.HotHandEnded != null)
		{
			HotHand.HotHandEnded();
		}
		this.stateInfo.hotHandType = MatchType.None;
	}

	/// <summary>
	/// Starts the success outro; AnimationOutroComplete later returns to Inactive. In negative mode
	/// the loss sound plays instead, but HotHandSuccess is still raised.
	/// </summary>
	private void BeginStateAnimatingOutSuccess()
	{
		this.animation.Play("HotHand_Outro_Success");
		if (HotHand.IsNegative)
		{
			GameManager.SoundManager.PlaySound("TableLost", 1f);
		}
		else
		{
			GameManager.SoundManager.PlaySound("HotHandSuccess", 1f);
		}
		if (HotHand.HotHandSuccess != null)
		{
			HotHand.HotHandSuccess();
		}
	}

	private void UpdateStateAnimatingOutSuccess()
	{
	}

	/// <summary>
	/// Stops and clears every star particle system that AnimationStarCollapsed may have started, so
	/// none carry into the next hand.
	/// </summary>
	private void EndStateAnimatingOutSuccess()
	{
		for (int i = 0; i < this.starExplosionArray.Length; i++)
		{
			this.starExplosionArray[i].Stop();
			this.starExplosionArray[i].Clear();
		}
	}

	private void BeginStateAnimatingOutFailure()
	{
		GameManager.SoundManager.PlaySound("HotHandFail", 1f);
		GameManager.CardManager.UpdateMatches(false);
		// The failure outro finishes in AnimationOutroComplete, which returns to Inactive.
		this.animation.Play("HotHand_Outro_Failure");
	}

	private void UpdateStateAnimatingOutFailure()
	{
	}

	private void EndStateAnimatingOutFailure()
	{
	}

	/// <summary>
	/// Only a hand that was Active plays the failure outro here, which ends via
	/// AnimationOutroComplete in Disabled. From any other state this goes straight to Disabled
	/// within the same transition.
	/// </summary>
	private void BeginStateAnimatingOutDisabling()
	{
		if (this.stateInfo.previousState == HotHand.State.Active)
		{
			this.animation.Play("HotHand_Outro_Failure");
			return;
		}
		this.GoToState(HotHand.State.Disabled);
	}

	private void UpdateStateAnimatingOutDisabling()
	{
	}

	private void EndStateAnimatingOutDisabling()
	{
	}

	/// <summary>
	/// Registers the singleton; a second instance logs an error but still replaces the first.
	/// OnDestroy undoes the subscriptions made here. The special banner clips get separate layers
	/// so they can overlap, and the machine starts Disabled until gameplay begins.
	/// </summary>
	private void Awake()
	{
		if (HotHand.instance != null)
		{
			UnityEngine.Debug.LogError("Multiple instances of the " + base.GetType() + " created. There can be only one.");
		}
		HotHand.instance = this;
		GameplayScreen.InteractiveGameplayStarted += new Action(this.InteractiveGameplayStartedHandler);
		GameplayScreen.InteractiveGameplayEnded += new Action(this.InteractiveGameplayEndedHandler);
		GameplayScreen.LeavingScreen += new Action(this.LeavingGameplayScreenHandler);
		GameManager.MovesDecremented += new Action(this.OnMovesRemainingDecremented);
		GameplayScreen.EnteringScreen += new Action(this.HandleEnteringScreen);
		this.animation["RapidFire_Intro"].layer = 2;
		this.animation["RapidFire_GettingBumpedOff"].layer = 3;
		this.animation["HotterHand_OldBannerFall"].layer = 4;
		this.animation["HotterHand_Replacement"].layer = 5;
		this.GoToState(HotHand.State.Disabled);
	}

	private void Update()
	{
		if (this.stateInfo.currentState != State.Disabled)
		{
			// The gap timer advances in every state except Disabled.
			this.stateInfo.timeSinceLastHotHand += Time.deltaTime;
		}
		this.UpdateState(this.stateInfo.currentState);
	}

	private void OnDestroy()
	{
		GameplayScreen.InteractiveGameplayStarted -= new Action(this.InteractiveGameplayStartedHandler);
		GameplayScreen.InteractiveGameplayEnded -= new Action(this.InteractiveGameplayEndedHandler);
		GameplayScreen.LeavingScreen -= new Action(this.LeavingGameplayScreenHandler);
		GameManager.MovesDecremented -= new Action(this.OnMovesRemainingDecremented);
		GameplayScreen.EnteringScreen -= new Action(this.HandleEnteringScreen);
		HotHand.instance = null;
	}

	/// <summary>
	/// Starts a hand only from Inactive or Disabled and returns false otherwise, leaving the
	/// callbacks untouched. A type other than None forces that hand; None lets ChooseNextMatch
	/// pick. onReadyForNextTrigger runs once, when the machine next enters Inactive.
	/// onActiveForClearing runs once, when it next enters Active.
	/// </summary>
	public bool TriggerHotHand(MatchType matchType = MatchType.None, Action onReadyForNextTrigger = null, Action onActiveForClearing = null)
	{
		if (this.stateInfo.currentState != State.Inactive && this.stateInfo.currentState != State.Disabled)
		{
			return false;
		}
		this.forcedNextType = matchType;
		this.readyForNextTriggerCallback = onReadyForNextTrigger;
		this.activeForClearingCallback = onActiveForClearing;
		this.GoToState(HotHand.State.AnimatingIn);
		return true;
	}

	/// <summary>
	/// A pause counter: each false call adds one, each true call subtracts one, and new hands are
	/// allowed only at zero. Example: two pauses then one resume leave 1, so hands stay blocked.
	/// The component is disabled only when hands are blocked and the state is Inactive, so a
	/// running hand can finish.
	/// </summary>
	public void AllowNewHotHands(bool isAllowed)
	{
		this.hotHandPausers += (isAllowed ? -1 : 1);
		this.stateInfo.allowNewHotHands = (this.hotHandPausers == 0);
		base.enabled = (this.stateInfo.allowNewHotHands || this.stateInfo.currentState != State.Inactive);
	}

	/// <summary>
	/// Switches to negative hands with the given gap in seconds. That delay holds until
	/// ApplySettings or a rapid-fire intro changes it.
	/// </summary>
	public void NegativeHotHands(int delayTimeInSeconds)
	{
		this.stateInfo.negativeHotHands = true;
		this.stateInfo.delayBetweenHands = delayTimeInSeconds;
	}

	public void ResetHotHands()
	{
		// Clears only the flag; delayBetweenHands keeps the value set by NegativeHotHands.
		this.stateInfo.negativeHotHands = false;
	}

	/// <summary>
	/// TriggerHotHand's result is ignored; when it succeeds, it replaces both trigger callbacks
	/// with null. If the machine is parked in DelayedUntilGameStart, the rapid-fire intro starts at
	/// once. Otherwise it is queued and plays at the next AnimationIntroComplete call.
	/// </summary>
	public void EnableRapidFire(Action onIntroCompleteCallback = null)
	{
		this.onSpecialIntroComplete = onIntroCompleteCallback;
		this.TriggerHotHand(MatchType.None, null, null);
		if (this.stateInfo.currentState == State.DelayedUntilGameStart)
		{
			this.GoToState(HotHand.State.AnimatingInRapidFire);
			return;
		}
		this.QueueIntro(HotHand.State.AnimatingInRapidFire);
	}

	public void EnableHotterHand(Action onIntroCompleteCallback = null)
	{
		// Same flow as EnableRapidFire, but with the hotter-hand intro.
		this.onSpecialIntroComplete = onIntroCompleteCallback;
		this.TriggerHotHand(MatchType.None, null, null);
		if (this.stateInfo.currentState == State.DelayedUntilGameStart)
		{
			this.GoToState(HotHand.State.AnimatingInHotterHand);
			return;
		}
		this.QueueIntro(HotHand.State.AnimatingInHotterHand);
	}

	private void HandleEnteringScreen()
	{
		this.ApplySettings();
	}

	/// <summary>
	/// A scored match of the active type ends the hand in success and is marked as a hot hand. The
	/// transition ends Active inside this loop, which unsubscribes this handler and sets
	/// hotHandType to None before any later matches in the batch are tested.
	/// </summary>
	private void ScoreHasBeenAppliedHandler(List<Card> cards, IEnumerable<MatchBase> matches)
	{
		foreach (MatchBase matchBase in matches)
		{
			if (matchBase.Is(this.stateInfo.hotHandType))
			{
				StatManager.HotHandsCleared++;
				matchBase.IsHotHand = true;
				this.GoToState(State.AnimatingOutSuccess);
			}
		}
	}

	/// <summary>
	/// The checks run in order. A scenario that disables hot hands wins first. Next,
	/// zeroDelayAtStart starts an intro at once from any state. Otherwise a Disabled machine goes
	/// to Inactive to wait out the delay, and a machine held in DelayedUntilGameStart spawns its
	/// first card.
	/// </summary>
	private void InteractiveGameplayStartedHandler()
	{
		if (ScenarioManager.GameplaySettings.HotHand.disable)
		{
			this.GoToState(State.Disabled);
			return;
		}
		if (this.stateInfo.zeroDelayAtStart)
		{
			this.GoToState(State.AnimatingIn);
			return;
		}
		if (this.stateInfo.currentState == State.Disabled)
		{
			this.GoToState(State.Inactive);
			return;
		}
		if (this.stateInfo.currentState == State.DelayedUntilGameStart)
		{
			this.SpawnNextCard();
		}
	}

	private void InteractiveGameplayEndedHandler()
	{
		// Disabling passes through AnimatingOutDisabling, so an active hand can play its failure
		// outro first.
		this.GoToState(State.AnimatingOutDisabling);
	}

	private void LeavingGameplayScreenHandler()
	{
		this.GoToState(State.Disabled);
	}

	private void OnMovesRemainingDecremented()
	{
		// Counts moves only in move mode and only while Active. Example with a 3-move budget: the
		// label shows 2, then 1, then 0, and the third move fails the hand. Mathf.Max keeps the
		// label from going below 0.
		if (ScenarioManager.GameplaySettings.MoveMode.enabled && this.stateInfo.currentState == State.Active)
		{
			this.stateInfo.movesUsed++;
			this.timerLabel.text = Mathf.Max(this.stateInfo.movesToCompleteHand - this.stateInfo.movesUsed, 0).ToString();
			if (this.stateInfo.movesUsed >= this.stateInfo.movesToCompleteHand)
			{
				this.GoToState(State.AnimatingOutFailure);
			}
		}
	}

	public void AnimationIntroComplete()
	{
		// A pending special-intro callback runs only outside the plain AnimatingIn state, and it
		// is cleared first so it runs once.
		if (this.onSpecialIntroComplete != null && this.stateInfo.currentState != State.AnimatingIn)
		{
			Action action = this.onSpecialIntroComplete;
			this.onSpecialIntroComplete = null;
			action();
		}
		// Queued intros play one per call before any cards. After that, cards start spawning if
		// gameplay is running. Otherwise the machine parks in DelayedUntilGameStart until
		// InteractiveGameplayStartedHandler or an Enable call moves it on.
		if (this.stateInfo.introQueue.Count > 0)
		{
			this.GoToQueuedState();
			return;
		}
		if (GameplayScreen.IsInGamePlayState || GameplayScreen.IsInMajorEffectState)
		{
			this.SpawnNextCard();
			return;
		}
		this.GoToState(HotHand.State.DelayedUntilGameStart);
	}

	public void AnimationCardIntroComplete()
	{
		// Each card's intro callback spawns the next card, chaining through SpawnNextCard until
		// every card is shown.
		this.SpawnNextCard();
	}

	public void AnimationOutroComplete()
	{
		// Success and failure outros return to Inactive, and the disabling outro goes to Disabled.
		// Any other current state only logs an error and stays as it is.
		HotHand.State state = this.stateInfo.currentState;
		if (state != HotHand.State.AnimatingOutSuccess)
		{
			if (state != HotHand.State.AnimatingOutFailure)
			{
				if (state != HotHand.State.AnimatingOutDisabling)
				{
					UnityEngine.Debug.LogError("HotHand: Error in state machine. An outro animation ended while stateInfo.currentState != AnimatingOut*.");
				}
				else
				{
					this.GoToState(HotHand.State.Disabled);
				}
			}
			else
			{
				this.GoToState(HotHand.State.Inactive);
			}
		}
		else
		{
			this.GoToState(HotHand.State.Inactive);
		}
	}

	public void AnimationStarCollapsed(int starNum)
	{
		// Star numbers are 1-based. With five particle systems, 1 to 5 play indices 0 to 4, while
		// 0 or 6 logs a warning. Negative hands show no stars.
		if (HotHand.IsNegative)
		{
			return;
		}
		if (starNum < 1 || starNum > this.starExplosionArray.Length)
		{
			UnityEngine.Debug.LogWarning("Animation error on HotHand: a StarCollapsed event was fired with an unknown Star number: " + starNum);
			return;
		}
		this.starExplosionArray[starNum - 1].Play();
	}

	private MatchType ChooseNextMatch()
	{
		// A forced type is used once and then cleared, so the following hand is picked at random
		// again.
		if (this.forcedNextType != MatchType.None)
		{
			MatchType result = this.forcedNextType;
			this.forcedNextType = MatchType.None;
			return result;
		}
		return ScenarioManager.GameplaySettings.GetRandomHotHand();
	}

	/// <summary>
	/// Adds one card per call and returns; that card's intro callback calls back here. When the
	/// count reaches the hand's card total, the hand goes Active. Cards are centred on cardParent:
	/// with 5 cards and spacing 120, index 0 sits at (0 - 2) × 120 = -240 and index 4 at 240. With
	/// 2 cards, they sit at -60 and 60.
	/// </summary>
	private void SpawnNextCard()
	{
		int count = this.stateInfo.hotHandCards.Count;
		int count2 = this.matchTypeData[this.stateInfo.hotHandType].cardData.Count;
		if (count < count2)
		{
			GameObject gameObject = NGUITools.AddChild(this.cardParent, this.hotHandCardPrefab);
			HotHandCard component = gameObject.GetComponent<HotHandCard>();
			gameObject.transform.localPosition = ((float)count - 0.5f * (float)(count2 - 1)) * (float)this.cardSpacing * Vector3.right;
			component.suitSprite.spriteName = this.matchTypeData[this.stateInfo.hotHandType].cardData[count].suitSprite;
			component.numberSprite.spriteName = this.matchTypeData[this.stateInfo.hotHandType].cardData[count].numberSprite;
			component.PlayIntroAnimation(new Action(this.AnimationCardIntroComplete));
			this.stateInfo.hotHandCards.Add(component);
			return;
		}
		this.GoToState(HotHand.State.Active);
	}

	private void ApplySettings()
	{
		// Scenario custom settings replace the base settings as a whole. The gap timer starts at
		// delayBetweenHands minus timeToCompleteHand. With the defaults of 20 and 10, it starts at
		// 10, so the first hand comes about 10 seconds after the machine leaves Disabled. The move
		// budget always comes from the scenario's move-mode settings.
		HotHand.HotHandSettings hotHandSettings = this.baseSettings;
		if (ScenarioManager.GameplaySettings.HotHand.customSettings != null)
		{
			hotHandSettings = ScenarioManager.GameplaySettings.HotHand.customSettings;
		}
		this.stateInfo.multiplier = hotHandSettings.multiplier;
		this.stateInfo.delayBetweenHands = hotHandSettings.delayBetweenHands;
		this.stateInfo.timeSinceLastHotHand = (float)this.stateInfo.delayBetweenHands - (float)this.stateInfo.timeToCompleteHand;
		this.stateInfo.timeToCompleteHand = hotHandSettings.timeToCompleteHand;
		this.stateInfo.timeSinceLastHotHand = (float)this.stateInfo.delayBetweenHands - (float)this.stateInfo.timeToCompleteHand;
		this.stateInfo.movesToCompleteHand = ScenarioManager.GameplaySettings.MoveMode.numMovesPerHotHand;
		this.stateInfo.zeroDelayAtStart = hotHandSettings.zeroDelayAtStart;
	}

	private void ChangeDelay(int newDelay)
	{
		this.stateInfo.delayBetweenHands = newDelay;
	}

	private void ChangeMultiplier(int newBonus)
	{
		// Adds to the multiplier rather than replacing it.
		this.stateInfo.multiplier += newBonus;
	}

	private const string resetAnimName = "HotHand_Reset";

	private const string introAnimName = "HotHand_Intro";

	private const string outroFailureAnimName = "HotHand_Outro_Failure";

	private const string outroSuccessAnimName = "HotHand_Outro_Success";

	private const string rapidFireIntroAnimName = "RapidFire_Intro";

	private const string rapidFireBumpAnimName = "RapidFire_GettingBumpedOff";

	private const string hotterBannerFallAnimName = "HotterHand_OldBannerFall";

	private const string hotterNewBannerAnimName = "HotterHand_Replacement";

	/// <summary>
	/// Used when the scenario gives no custom hot-hand settings.
	/// </summary>
	[SerializeField]
	private HotHandSettings baseSettings;

	/// <summary>
	/// Horizontal distance between the centres of spawned cards, in cardParent local units.
	/// </summary>
	[SerializeField]
	private int cardSpacing = 120;

	[SerializeField]
	private Animation animation;

	[SerializeField]
	private UILabel bannerNormalLabel;

	[SerializeField]
	private UILabel bannerHotterHandLabel;

	[SerializeField]
	private UILabel bannerNormalTimer;

	[SerializeField]
	private UILabel bannerRapidFireTimer;

	/// <summary>
	/// Indexed by star number minus one in AnimationStarCollapsed.
	/// </summary>
	[SerializeField]
	private ParticleSystem[] starExplosionArray;

	/// <summary>
	/// Hidden in Disabled and Inactive, and shown in every other state.
	/// </summary>
	[SerializeField]
	private GameObject disableWhenInactive;

	[SerializeField]
	private GameObject cardParent;

	[SerializeField]
	private GameObject hotHandCardPrefab;

	/// <summary>
	/// The single live instance behind the static accessors; OnDestroy clears it.
	/// </summary>
	private static HotHand instance;

	/// <summary>
	/// Set by EnableRapidFire or EnableHotterHand, and run once by AnimationIntroComplete after a
	/// special intro.
	/// </summary>
	private Action onSpecialIntroComplete;

	private Action readyForNextTriggerCallback;

	private Action activeForClearingCallback;

	/// <summary>
	/// timerLabel and handLabel point at the normal banner labels until a rapid-fire or hotter-hand
	/// intro swaps them; BeginStateDisabled restores them.
	/// </summary>
	private UILabel timerLabel;

	private UILabel handLabel;

	/// <summary>
	/// For each hand type, holds a localization key for the banner and the sprite names of each
	/// card. The list length sets how many cards SpawnNextCard shows, and every type
	/// ChooseNextMatch can return needs an entry.
	/// </summary>
	private Dictionary<MatchType, HotHand.HotHandData> matchTypeData = new Dictionary<MatchType, HotHand.HotHandData>
	{
		{
			MatchType.None,
			new HotHand.HotHandData
			{
				bannerText = "293",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.Pair,
			new HotHand.HotHandData
			{
				bannerText = "294",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.TwoPair,
			new HotHand.HotHandData
			{
				bannerText = "295",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.ThreeOfAKind,
			new HotHand.HotHandData
			{
				bannerText = "296",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.FourOfAKind,
			new HotHand.HotHandData
			{
				bannerText = "297",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.FiveOfAKind,
			new HotHand.HotHandData
			{
				bannerText = "298",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.Flush,
			new HotHand.HotHandData
			{
				bannerText = "299",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Nothing",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Nothing",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Nothing",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Nothing",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Nothing",
						suitSprite = "Card_Spade"
					}
				}
			}
		},
		{
			MatchType.Straight,
			new HotHand.HotHandData
			{
				bannerText = "300",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_04",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_05",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_06",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.FullHouse,
			new HotHand.HotHandData
			{
				bannerText = "301",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Blank"
					}
				}
			}
		},
		{
			MatchType.StraightFlush,
			new HotHand.HotHandData
			{
				bannerText = "302",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_02",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_03",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_04",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_05",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_06",
						suitSprite = "Card_Spade"
					}
				}
			}
		},
		{
			MatchType.RoyalFlush,
			new HotHand.HotHandData
			{
				bannerText = "303",
				cardData = new List<HotHand.HotHandCardData>
				{
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_10",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_J",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_Q",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_K",
						suitSprite = "Card_Spade"
					},
					new HotHand.HotHandCardData
					{
						numberSprite = "Card_A",
						suitSprite = "Card_Spade"
					}
				}
			}
		}
	};

	private HotHand.StateInfo stateInfo = new HotHand.StateInfo();

	/// <summary>
	/// Overrides the random pick for the next hand; None means no override.
	/// </summary>
	private MatchType forcedNextType;

	/// <summary>
	/// Number of AllowNewHotHands(false) calls not yet matched by a true call.
	/// </summary>
	private int hotHandPausers;

	/// <summary>
	/// Per-scenario tuning. The field initializers give 5, 20 and 10 unless the inspector or the
	/// scenario sets other values.
	/// </summary>
	[Serializable]
	public class HotHandSettings
	{
		public bool zeroDelayAtStart;

		public int multiplier = 5;

		public int delayBetweenHands = 20;

		public int timeToCompleteHand = 10;
	}

	[Serializable]
	private class StateInfo
	{
		public int multiplier;

		/// <summary>
		/// Seconds measured from one intro's start that must pass before the next intro can start.
		/// </summary>
		public int delayBetweenHands;

		public int timeToCompleteHand;

		public int movesToCompleteHand;

		public int movesUsed;

		/// <summary>
		/// Read by BeginStateAnimatingOutDisabling to decide whether an outro is needed.
		/// </summary>
		public HotHand.State previousState;

		public HotHand.State currentState;

		public float timeInState;

		/// <summary>
		/// Counts up in every non-Disabled state and restarts at each intro's start; compared with
		/// delayBetweenHands while Inactive.
		/// </summary>
		public float timeSinceLastHotHand;

		public bool negativeHotHands;

		public bool zeroDelayAtStart;

		public MatchType hotHandType;

		/// <summary>
		/// True only when hotHandPausers is zero.
		/// </summary>
		public bool allowNewHotHands = true;

		/// <summary>
		/// Cards spawned for the current hand; destroyed on entering Disabled or Inactive.
		/// </summary>
		public List<HotHandCard> hotHandCards = new List<HotHandCard>(5);

		/// <summary>
		/// Special intros waiting to play after the current intro.
		/// </summary>
		public Queue<HotHand.State> introQueue = new Queue<HotHand.State>();
	}

	private struct HotHandCardData
	{
		public string numberSprite;

		public string suitSprite;
	}

	private struct HotHandData
	{
		public List<HotHand.HotHandCardData> cardData;

		public string bannerText;
	}

	/// <summary>
	/// Disabled or Inactive lead to AnimatingIn, then any queued special intros. Next comes
	/// DelayedUntilGameStart or card spawning straight away, then Active, then a success or failure
	/// outro back to Inactive. AnimatingOutDisabling leads to Disabled.
	/// </summary>
	private enum State
	{
		Disabled,
		Inactive,
		AnimatingIn,
		AnimatingInRapidFire,
		AnimatingInHotterHand,
		DelayedUntilGameStart,
		AnimatingInCards,
		Active,
		AnimatingOutSuccess,
		AnimatingOutFailure,
		AnimatingOutDisabling
	}
}
