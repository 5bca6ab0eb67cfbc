/*
 * When the game timer completes, compares each getter in valuesToWatch with the matching entry in
 * valuesRequired and completes only if every pair is equal. A subclass must fill valuesToWatch
 * with at least as many getters as valuesRequired has entries.
 */
using UnityEngine;

public abstract class ChallengeCheckValueAtEndGame : Challenge
{
	public int[] valuesRequired;
	protected System.Func<int>[] valuesToWatch;
	
	System.Func<int> valueToWatch;
	
	/// <summary>
	/// Uses the first getter until CheckComplete has assigned valueToWatch.
	/// </summary>
	int currentValue
	{
		get { return (valueToWatch ?? valuesToWatch[0])(); }
	}
	
	protected override void InitializeInternal()
	{		
		// add watchers
		GameManager.TimeManager.TimerCompleted += CheckComplete;
	}
	
	protected override void DeinitializeInternal()
	{
		GameManager.TimeManager.TimerCompleted -= CheckComplete;
	}

	public override int GetProgress()
	{
		// Reads whichever getter CheckComplete selected last, or the first one before that.
		return currentValue;
	}
	
	public override int GetGoalAmount()
	{
		return valuesRequired[0];
	}
	
	void CheckComplete()
	{
		bool complete = true;
		for (int i = 0; i < valuesRequired.Length; i++)
		{
			valueToWatch = valuesToWatch[i];
			// The test is exact equality, not at least: a value of 12 against a requirement of 10
			// fails.
			if (currentValue != valuesRequired[i])
				complete = false;
		}
		
		if (complete)
		{
			Complete();
		}
	}
}
