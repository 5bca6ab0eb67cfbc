/*
 * Base for challenges that complete once a number supplied by a subclass reaches valueRequired.
 * Subclasses assign valueToWatch in Awake. The value is rechecked on both score updates and stat
 * changes, since either can move it.
 */
using System;
using UnityEngine;

public abstract class ChallengeValueWatcher : Challenge
{
    public int valueRequired;
    public int minValue;
    public bool useMinValueForProgress;
    
    protected Func<int> valueToWatch;
    
    private int currentValue
    {
        get { return valueToWatch(); }
    }
    
    protected override void InitializeInternal()
    {
        GameManager.GameScoreUpdated += CheckComplete;
        StatManager.StatsChanged += CheckComplete;
    }
    
    protected override void DeinitializeInternal()
    {
        GameManager.GameScoreUpdated -= CheckComplete;
        StatManager.StatsChanged -= CheckComplete;
    }
    
    public override int GetProgress()
    {
        if(Completed)
        {
            // After completion, progress never shows below the goal. For example, with a goal of
            // 5, a multiplier that drops from 5 to 2 still reads 5.
            return Mathf.Max(currentValue, valueRequired);
        }
        
        return currentValue;
    }
    
    public override int GetGoalAmount()
    {
        return valueRequired;
    }
    
    private void CheckComplete()
    {
        // Reaching or passing the goal both count, so a value that jumps from 3 to 10 with a goal
        // of 5 completes.
        if(currentValue >= valueRequired)
        {
            Complete();
        }
    }
}
