/*
 * Keeps the gameplay score multiplier and a fill meter between 0 and 1. Meter gains from matches
 * scale with the current multiplier. Values past 1 roll over into multiplier gains, and values
 * below 0 into losses. Update drains the meter each frame once the decay delay and any timed pause
 * have run out. In move mode, each card swap drains it instead. Screen changes call Initialize or
 * Standby, and Freeze/Unfreeze use the static instance to drive the freeze animations.
 */
using UnityEngine;
using System;

/// <summary>
/// Manages the game's multiplier acts as a global script that can be invoked from anywhere
/// </summary>
public class MultiplierManager : MonoBehaviour
{
	#region Events

	public static Action<int> MultiplierChangedEvent;

	public static Action MeterDecayEvent;

	#endregion

	#region Properties

	/// <summary>
	/// Never below 1; for example, a scenario maximum of 5 with a bonus of -6 still gives 1.
	/// </summary>
	public int MaxMultiplier { get { return Mathf.Max(ScenarioManager.GameplaySettings.Game.MaxMultiplier + maxMultiplierBonus, 1); } }

	public int Multiplier
	{
		get { return multiplier; }
		// With the meter disabled, the value is pinned to 1. Otherwise it is clamped to
		// 1..MaxMultiplier, and listeners hear the clamped value.
		private set
		{
			if (ScenarioManager.GameplaySettings.Game.DisableMultiplierMeter)
			{
				multiplier = 1;
				text.text = multiplier.ToString();
			}
			else if (multiplier != value)
			{
				multiplier = Mathf.Clamp(value, 1, MaxMultiplier);
				text.text = multiplier.ToString();
				if (MultiplierChangedEvent != null) MultiplierChangedEvent (multiplier);
			}
		}
	}
	
	public float MeterValue
	{
		get { return meter.fillAmount; }
		private set
		{
			if (ScenarioManager.GameplaySettings.Game.DisableMultiplierMeter)
			{
				meter.fillAmount = 0f;
				return;
			}
			// In this mode the meter level is ignored: any positive assignment raises the
			// multiplier by one, and zero or below resets it to 1.
			if (ScenarioManager.GameplaySettings.Game.SpecialMultiplierBehaviorA)
			{
				if (value > 0f)
				{
					Multiplier++;
				}
				else if (value <= 0f && Multiplier > 1)
				{
					GameManager.SoundManager.PlaySound("MultiplierLoss");
					if (MeterDecayEvent != null) MeterDecayEvent();
					Multiplier = 1;
				}
				return;
			}
			// The cast truncates toward zero. At fill 0.8, adding 0.5 gives 1.3, which means +1
			// multiplier and fill 0.3. At multiplier 3, a value of -0.2 gives mul 0 and percent
			// -0.2, so the multiplier drops to 2 and the fill becomes 0.8.
			int mul = (int)value;
			float percent = value - mul;
			if (value >= 1f) // OVER FULL METER
			{
				Multiplier += mul;
				meter.fillAmount = percent;
				GameManager.SoundManager.PlaySound("MultiplierGain");
			}
			else if (value <= 0f) // UNDERFLOW
			{
				if (Multiplier <= 1) // CANT UNDERFLOW ANYMORE
				{
					meter.fillAmount = 0f;
				}
				else
				{
					Multiplier += mul - 1;
					meter.fillAmount = 1f + percent;
					GameManager.SoundManager.PlaySound("MultiplierLoss");
					if (MeterDecayEvent != null) MeterDecayEvent();					
				}
			}
			else
			{
				meter.fillAmount = percent;
			}
		}
	}

	public int ConsecutiveClears { get; set; }
	
	#endregion 

	#region Public Methods
	
	public void AddMultiplier(int amount, bool triggerDelay = true)
	{
		Multiplier += amount;
		// Only gains restart the decay delay.
		if (triggerDelay && amount > 0) timeUntilDecay = decayFreezeTime;
	}
	
	public void AddMultiplierFill(float amount, bool triggerDelay = true)
	{
		// The fill gain is scaled by the lerp table, looked up at the current multiplier.
		float mult = Utility.Lerp(meterFillFactor, Multiplier);
		MeterValue += (amount*mult);
		if(triggerDelay && amount > 0f) timeUntilDecay = decayFreezeTime;
	}
	
	public void AddMultiplierCapacity(int amount, bool triggerDelay = true)
	{
		maxMultiplierBonus += amount;
		if(triggerDelay && amount > 0) timeUntilDecay = decayFreezeTime;
	}

	public void OverrideMultiplier(int multi, float metVal)
	{
		// The meter is set first, because its rollover can change the multiplier; the explicit
		// multiplier then overrides that.
		MeterValue = metVal;
		Multiplier = multi;
	}
	
	public void Initialize(int multi, float metVal)
	{
		MeterValue = metVal;
		Multiplier = multi;
		pauseTime = 0f;
		pausesCalled = 0;
		text.enabled = true;
		timeUntilDecay = 0f;
		enabled = true;
		ConsecutiveClears = 0;
		// Takes the scenario's decay delay, which then applies to every later gain.
		if (ScenarioManager.GameplaySettings.Game.NewMultiplierDecayTime != decayFreezeTime)
		{
			decayFreezeTime = ScenarioManager.GameplaySettings.Game.NewMultiplierDecayTime;
		}
	}
	
	public void Initialize()
	{
		Initialize(1, 0f);
	}
	
	/// <summary>
	/// Disabling the component stops Update, so no decay runs until Initialize or GameplayStarted.
	/// </summary>
	public void Standby()
	{
		meter.fillAmount = 0f;
		Multiplier = 1;
		pauseTime = 0f;
		timeUntilDecay = 0f;
		text.enabled = false;
		enabled = false;
		
	}
	
	public void Pause(float time)
	{
		pauseTime = time;
	}
	
	/// <summary>
	/// Only Update stops; pausesCalled counts Pause calls minus Unpause calls.
	/// </summary>
	public void Pause() // Pauses permanently
	{
		enabled = false;
		pausesCalled++;
	}

	public void Unpause()
	{
		enabled = true;
		pausesCalled--;
	}

	public static void Freeze(float time)
	{
		instance.totalFreezeTime = time;
		instance.currentFreezeTime = 0f;
		instance.freezeShineAnimation.Play();
	}

	public static void Unfreeze()
	{
		instance.totalFreezeTime = 0f;
		instance.currentFreezeTime = 0f;
		instance.freezeShineAnimation.Stop();
		instance.freezeShakeAnimation.Stop();
	}
	
	public void MatchTriggered(MatchBase match)
	{
		if (GameplayScreen.IsInFinalDrawState) return;
		MatchHeuristicsData settings = ScenarioManager.GameplaySettings.GetMatchData(match.Type);
		if (settings != null)
		{
			float meterBonus = settings.MeterBonus;
			if (PureMultiplier.IsActive) meterBonus *= 4f;
			AddMultiplierFill(meterBonus);
		}
	}
	
	/// <summary>
	/// Shine plays first, and shake takes over for the final freezeShakeTime seconds. With total 8
	/// and shake 5, shine plays for 3 s and shake for the last 5.
	/// </summary>
	private void UpdateFreeze()
	{
		if (totalFreezeTime == 0f) return;
		currentFreezeTime += Time.deltaTime;
		float remainingFreeze = totalFreezeTime - currentFreezeTime;
		if (remainingFreeze <= 0f)
		{
			freezeShakeAnimation.Stop();
			totalFreezeTime = 0f;
		}
		else if (remainingFreeze < freezeShakeTime && freezeShineAnimation.IsPlaying)
		{
			freezeShineAnimation.Stop();
			freezeShakeAnimation.Play();
		}
	}
	
	#endregion 
	
	#region MonoBehaviour
	
	private void Awake()
	{
		if (instance != null)
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		
		instance = this;
		// Applies the current screen at once, so the state is correct before the first change
		// event.
		ScreenChangedHandler(ScreenManager.CurrentScreen);
		ScreenManager.ScreenChanged += ScreenChangedHandler;
		GameplayScreen.GameplayStarted += GameplayStartedHandler;
		GameplayScreen.GameplayEnded += GameplayEndedHandler;
	}
	
	private void Update()
	{
		if (GameManager.TimeManager.IsGamePaused) return;
		if (GameplayScreen.IsInFinalDrawState) // Don't decay inside final draw round
		{
			ConsecutiveClears = 0;
			return;
		}
		if (ScenarioManager.GameplaySettings.MoveMode.enabled) return;
		UpdateFreeze();
		// A timed pause takes priority over the decay delay, and both must run out before the
		// meter drains.
		if (pauseTime > 0f) // Pause timer
		{
			pauseTime -= Time.deltaTime;
		}
		else
		{
			if (timeUntilDecay > 0f) // Freeze timer
			{
				timeUntilDecay -= Time.deltaTime;
			}
			else
			{
				ConsecutiveClears = 0;
				// Drain per second comes from the lerp table at the current multiplier, times the
				// scenario modifier. In this branch the clear streak also resets.
				MeterValue -= (Utility.Lerp(decayRatePerSec, Multiplier) * ScenarioManager.GameplaySettings.Game.MultiplierDecayRateModifier * Time.deltaTime);
			}
		}
	}
	
	private void OnDestroy()
	{
		ScreenManager.ScreenChanged -= ScreenChangedHandler;
		GameplayScreen.GameplayStarted -= GameplayStartedHandler;
		GameplayScreen.GameplayEnded -= GameplayEndedHandler;
		instance = null;
	}
	
	private void ScreenChangedHandler(GameScreenType newScreen)
	{
		if (newScreen == GameScreenType.Gameplay)
		{
			Initialize();
		}
		else
		{
			Standby();
		}
	}
	
	private void OnMovesRemainingDecrement(Card a, Card b)
	{
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			// In move mode, Update returns early, so this per-swap drain is the only decay.
			MeterValue -= ScenarioManager.GameplaySettings.MoveMode.multiplierDecayRatePerMove;
		}
	}
	
	#endregion 
	
	#region Event Handlers
	
	private void GameplayStartedHandler()
	{
		enabled = true;
		// The swap handler is attached only while gameplay runs and is removed in
		// GameplayEndedHandler.
		GameManager.CardManager.CardsHaveBeenSwapped += OnMovesRemainingDecrement;
	}
	
	private void GameplayEndedHandler()
	{
		GameManager.CardManager.CardsHaveBeenSwapped -= OnMovesRemainingDecrement;
		enabled = false;
	}
	
	#endregion 
	
	#region Private Members
	
	[SerializeField] private UISprite meter = null;
	[SerializeField] private UILabel text = null;
	/// <summary>
	/// Lerp tables are looked up by the current multiplier: one gives decay per second, the other
	/// the fill gain scale.
	/// </summary>
	[SerializeField] private Utility.LERP_DATA[] decayRatePerSec = null;
	[SerializeField] private SpriteAnimation freezeShineAnimation = null;
	[SerializeField] private SpriteAnimation freezeShakeAnimation = null;
	[SerializeField] private Utility.LERP_DATA[] meterFillFactor = null;
	[SerializeField] private float decayFreezeTime = 4f;
	[SerializeField] private float freezeShakeTime = 5f;
	
	private static MultiplierManager instance = null;
	
	private int multiplier = 0;
	private float timeUntilDecay = 0.0f;
	private float pauseTime = 0f;
	private float totalFreezeTime = 0f;
	private float currentFreezeTime = 0f;
	private int pausesCalled = 0;
	private int maxMultiplierBonus = 0;
	
	#endregion 
}
