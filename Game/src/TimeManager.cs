/*
 * Runs the game's countdown, which the caller advances by passing a frame delta to Update. Update
 * publishes a meter fill percentage and colour, fires one-shot quarter-time events and a
 * ten-second warning sound, and ticks a list of secondary timers. The constructor calls
 * ResetTimer, which loads the countdown length from the scenario settings. BeginTimer must then be
 * called before time starts draining. In move mode the game instead ends when no moves remain.
 * Timer, game and application pauses are each tracked by separate nesting counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TimeManager
{
	// CONSTANTS
	private const float NEAR_END_PERCENT = 0.75f;	// 75%
	/// <summary>
	/// With 4 flashes at 6 per second, the end flash lasts 4/6 ≈ 0.67 seconds.
	/// </summary>
	private const float END_FLASH_SPEED = 6;	// This many flashes per second
	private const float END_FLASH_COUNT = 4;	// This many flashes for its duration of flashing
	
	// METHODS
	public event Action                                            TimerCompleted;
	public event Action                                          ThreeQuartersLeft;
    public event Action                                                   HalfLeft;
    public event Action                                             OneQuarterLeft;
	public event Action<bool>                                          GamePaused;
	
	// PROPERTIES
	public bool                                                     IsGamePaused             { get; private set; }
	/// <summary>
	/// Set only by the constructor and used only as the meter's divisor. The countdown itself
	/// starts from GameTime in ResetTimer.
	/// </summary>
	public float                                                     MaxTimeOnTimer          { get; private set; }
	public float                                                         TimeRemaining       { get; private set; }
	public float                                                  TimerMeterPercentage       { get; private set; }
	public Color                                                     TimerMeterColor         { get; private set; }
	/// <summary>
	/// Snapshot of GameTime taken in ResetTimer, and the base for the quarter thresholds. For 120
	/// seconds, the events fire at 90, 60 and 30 seconds left.
	/// </summary>
	public float                                                      TemporaryMaxTime       { get; private set; }
	public bool                                                       IsTimerRunning {       get { return isTimerRunning; } }

	// VARIABLES
	private bool                                                           isTimerRunning     ;
	/// <summary>
	/// Nesting counters: each true pause increments, each false decrements, and only zero counts as
	/// unpaused. Every pause needs a matching unpause.
	/// </summary>
	private byte                                                            timerPauseCounter ;
	private byte                                                             gamePauseCounter ;
	private byte                                                     applicationPauseCounter ;

	/// <summary>
	/// -1 means no end flash is playing. TimesUp stores the Time.time at which the flash starts.
	/// </summary>
	private float                                                                timeEnded     ;
	/// <summary>
	/// Alpha captured from endColor before the flash animation overwrites endColor.a, so it can be
	/// restored afterwards.
	/// </summary>
	private readonly float                                                 END_COLOR_ALPHA     ;

	/// <summary>
	/// These one-shot flags stop the warning and quarter events from firing again until ResetTimer
	/// clears them.
	/// </summary>
	private bool                                                                warningGiven = false;
	private bool                                                         threeQuartersPassed = false;
	private bool                                                                  halfPassed = false;
	private bool                                                            oneQuarterPassed = false;

	private Color                                                               startColor = new Color(43f/255f, 69f/255f, 84f/255f, 180f/255f);
	private Color                                                                 endColor = new Color(255f/255f,   0f/255f, 22f/255f, 220f/255f);

	private List<GameTimerData>                                                    timers = new List<GameTimerData>();

	// CONSTRUCTOR
	public TimeManager (float lengthOfTimer)
	{
		this.MaxTimeOnTimer = lengthOfTimer;

		this.END_COLOR_ALPHA = this.endColor.a;
		
		// Reads ScenarioManager settings, so those must already exist when the object is
		// constructed.
		this.ResetTimer ();
	}
	
	// FUNCTIONS
	public void AwardBonusTime(float time)
	{
		// Only the lower bound of 0 has any effect. For example, 3 seconds left plus -5 gives 0.
		this.TimeRemaining = Mathf.Clamp(this.TimeRemaining + time, 0, this.TimeRemaining + time);
		
		// Measured against MaxTimeOnTimer, so it goes below 0 when TimeRemaining exceeds that
		// value.
		this.TimerMeterPercentage = 1 - this.TimeRemaining/this.MaxTimeOnTimer;
	}
	
	public void Update (float deltaTime)
	{
        // In move mode the clock does not drain and secondary timers are not ticked. The only end
        // condition is running out of moves.
        if (this.isTimerRunning && !this.IsGamePaused && ScenarioManager.GameplaySettings.MoveMode.enabled)
        {
            if (ScenarioManager.GameplaySettings.MoveMode.enabled && GameManager.MovesRemaining <= 0)
                this.TimesUp();
        }
        else if (this.isTimerRunning && !this.IsGamePaused)
        {
            // Lower SecondsLeft and move the TimerIndicator according to time
            if (!ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
            {
                this.TimeRemaining -= deltaTime;
                this.TimerMeterPercentage = 1 - this.TimeRemaining / this.MaxTimeOnTimer;
            }

            // Update any running timers
            for (int c = 0; c < this.timers.Count; c++)
            {
                // The entry is removed after its done callback runs. The c-- makes the loop
                // revisit this index, which now holds the next entry.
                this.timers[c].timeLeft -= deltaTime;
                if (this.timers[c].timeLeft <= 0f)
                {
                    if (this.timers[c].doneCallback != null)
                        this.timers[c].doneCallback();
                    this.timers.RemoveAt(c--);
                }
                else if (this.timers[c].tick != null)
                    this.timers[c].tick(this.timers[c].timeLeft);
            }
            
            // The colour holds at startColor until 75% is used, then blends toward endColor. At
            // 87.5% used it sits midway. At 100% or more it is left as is.
            if (!ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
            {
                // Calculate meter color (only if not played out + meter outline pulse color)
                if (this.TimerMeterPercentage < NEAR_END_PERCENT)
                    this.TimerMeterColor = startColor;
                else if (this.TimerMeterPercentage < 1f)
                    this.TimerMeterColor = Utility.LerpColor(this.TimerMeterPercentage, NEAR_END_PERCENT, 1f, this.startColor, this.endColor);

                // Every quarter, launch a quarter callback
                if (this.TimeRemaining <= NEAR_END_PERCENT * this.TemporaryMaxTime && !this.threeQuartersPassed)
                {
                    this.threeQuartersPassed = true;
                    if (this.ThreeQuartersLeft != null)
                        this.ThreeQuartersLeft();
                }

                // A large delta can cross several thresholds in one call, so more than one quarter
                // event may fire together.
                if (this.TimeRemaining <= 0.5f * this.TemporaryMaxTime && !this.halfPassed)
                {
                    this.halfPassed = true;
                    if (this.HalfLeft != null)
                        this.HalfLeft();
                }

                if (this.TimeRemaining <= 0.25f * this.TemporaryMaxTime && !this.oneQuarterPassed)
                {
                    this.oneQuarterPassed = true;
                    if (this.OneQuarterLeft != null)
                        this.OneQuarterLeft();
                }

                // Check for TimesUp and Time Warning
                if (this.TimeRemaining <= 0)
                {
                    this.TimesUp();
                }
                else if (!warningGiven && this.TimeRemaining <= 10)
                {
                    // Fires once, the first time 10 seconds or fewer remain and time has not yet
                    // run out.
                    GameManager.SoundManager.PlaySound("TimeWarning", 1f);
                    this.warningGiven = true;
                }
            }
        }
        else if (this.timeEnded != -1 && !ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
        {
            // Time.time is scaled, so the flash freezes while PauseApplication holds timeScale at
            // 0.
            if (Time.time - this.timeEnded < END_FLASH_COUNT/END_FLASH_SPEED)
            {
                endColor.a = Mathf.Cos(Mathf.PI * (Time.time-this.timeEnded) * END_FLASH_SPEED);
                // Alpha becomes cos² × the stored alpha. At 0 seconds it is fully opaque, and at
                // 1/12 second it is invisible, giving six pulses per second.
                endColor.a *= endColor.a * this.END_COLOR_ALPHA;
            }
            else
            {
                endColor.a = this.END_COLOR_ALPHA;
                // Ending the flash leaves the meter showing the solid end colour.
                this.timeEnded = -1;
            }
            
            this.TimerMeterColor = this.endColor;
        }
    }

    private void TimesUp()
    {
        this.isTimerRunning = false;
        this.TimeRemaining = 0f;
        this.timeEnded = Time.time;
        // Pending timers are discarded without their done callbacks being invoked.
        this.timers.Clear();

        GameManager.SoundManager.PlaySound("TimeUp", 1);

        this.OnTimerCompleted();
    }

    public class GameTimerData
    {
        public float timeLeft;
        public Action<float> tick;
        public Action doneCallback;

        public GameTimerData()
        {
        }
    }

    public GameTimerData AddTimer(float time, Action<float> tickFunc, Action doneFunc)
    {
        // Create a new entry, make sure it's in the list, and return it
        this.timers.Add(new GameTimerData() { timeLeft = time, tick = tickFunc, doneCallback = doneFunc });
        // The returned entry is the handle that RemoveTimer expects.
        return this.timers[this.timers.Count - 1];
    }

    public void RemoveTimer (GameTimerData timer)
    {
        if (this.timers.Contains(timer))
            this.timers.Remove(timer);
    }

	/// <summary>
	/// Starts only if no PauseTimer(true) is still outstanding.
	/// </summary>
	public void BeginTimer ()
	{
        // Start the timer running (gameplay began)
        this.isTimerRunning = this.timerPauseCounter == 0;
    }

    public void PauseTimer(bool pauseState)
    {
        // Pause the timer
        this.timerPauseCounter += (byte)(pauseState ? 1 : -1);
        this.isTimerRunning = this.timerPauseCounter == 0;
    }
	
	public void ResetTimer ()
	{
        // Reset background values
        this.isTimerRunning = false;
        this.TimerMeterPercentage = 1f;
        this.TimerMeterColor = this.startColor;

        // Set time left
        this.TimeRemaining = ScenarioManager.GameplaySettings.Game.GameTime;
        // The quarter thresholds are fixed for the round, even if AwardBonusTime later raises
        // TimeRemaining.
        this.TemporaryMaxTime = TimeRemaining;

        // Reset tracking values
        this.timeEnded = -1;
        this.warningGiven = false;
        this.threeQuartersPassed = false;
        this.halfPassed = false;
        this.oneQuarterPassed = false;
        // Zeroing the counters drops any outstanding pauses. IsGamePaused and Time.timeScale are
        // not changed here.
        this.timerPauseCounter = 0;
        this.gamePauseCounter = 0;
        this.applicationPauseCounter = 0;

        // Clear all timers
        this.timers.Clear();
	}
	
	public void PauseGame (bool pauseState)
	{
		// Lock/Unlock InputBlocker
        this.gamePauseCounter += (byte)(pauseState ? 1 : -1);
		var wasPaused = this.IsGamePaused;
        this.IsGamePaused = this.gamePauseCounter != 0;

		// The input blocker is set on every call. The GamePaused event fires only when the paused
		// state actually flips.
		UIManager.ToggleUIElement(UIElement.InputBlocker, this.IsGamePaused);

		if (this.IsGamePaused != wasPaused)
			OnGamePaused(this.IsGamePaused);
	}
	
	public void PauseApplication(bool pauseState)
	{
		// Lock/Unlock Application
        this.applicationPauseCounter += (byte)(pauseState ? 1 : -1);
		// Any outstanding application pause stops all scaled Unity time. Only when every pause is
		// released does timeScale return to 1.
		Time.timeScale = this.applicationPauseCounter == 0 ? 1 : 0;
	}
	
	// PRIVATE
	private void OnTimerCompleted()
	{
		if (this.TimerCompleted != null)
			TimerCompleted();
	}
	
	private void OnGamePaused(bool pauseState)
	{
		if (this.GamePaused != null)
			this.GamePaused(pauseState);
	}
}
