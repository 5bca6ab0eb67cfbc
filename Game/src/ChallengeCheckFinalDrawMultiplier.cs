/*
 * Keeps the highest multiplier seen whenever the game timer completes, and completes the challenge
 * once that best value reaches valueRequired. InitializeInternal resets the best value and
 * subscribes to TimerCompleted, and DeinitializeInternal unsubscribes.
 */
using UnityEngine;

public class ChallengeCheckFinalDrawMultiplier : Challenge
{
	public int valueRequired;
	
	int BestMultiplierScored;
	
	void Awake()
	{
		Text = string.Format(Localization.Get("177"), valueRequired);
	}
	
	protected override void InitializeInternal()
	{
		// reset data
		BestMultiplierScored = 0;
		
		// add watchers
		GameManager.TimeManager.TimerCompleted += CheckComplete;
	}
	
	protected override void DeinitializeInternal()
	{
		GameManager.TimeManager.TimerCompleted -= CheckComplete;
	}

	public override int GetProgress()
	{
		return BestMultiplierScored;
	}
	
	public override int GetGoalAmount()
	{
		return valueRequired;
	}
	
	/// <summary>
	/// Runs on each TimerCompleted and keeps a running maximum, so progress never drops between
	/// timer completions until the next Initialize.
	/// </summary>
	void CheckComplete()
	{
		if (GameManager.MultiplierManager.Multiplier >= BestMultiplierScored)
		{
			BestMultiplierScored = GameManager.MultiplierManager.Multiplier;
		}
		
		if (BestMultiplierScored >= valueRequired)
		{
			Complete();
		}
	}
}
