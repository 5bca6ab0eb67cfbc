/*
 * Completes when every watched stat exactly equals its paired required value and the score reaches
 * scoreRequired. Subclasses set valuesToWatch and scoreToWatch in Awake, and valuesRequired[i]
 * pairs with valuesToWatch[i]. The check runs on every StatManager.StatsChanged event between
 * initialize and deinitialize.
 */
using System;
using UnityEngine;

public class ChallengeMultipleValueWatcher : Challenge
{
    public int[] valuesRequired;
    public int scoreRequired;
    
    protected Func<int>[] valuesToWatch;
    protected Func<int> valueToWatch;
    protected Func<int> scoreToWatch;
    
    private int currentValue
    {
        get { return valueToWatch.Invoke(); }
    }
    
    private int currentScore
    {
        get { return scoreToWatch.Invoke(); }
    }
    
    protected override void InitializeInternal()
    {
        StatManager.StatsChanged += CheckComplete;
    }
    
    protected override void DeinitializeInternal()
    {
        StatManager.StatsChanged -= CheckComplete;
    }
    
    public override int GetProgress()
    {
        return currentValue;
    }
    
    public override int GetGoalAmount()
    {
        return valuesRequired[0];
    }
    
    private void CheckComplete()
    {
        bool completed = true;
            
        for(int i = 0; i < valuesRequired.Length; i++)
        {
            // currentValue reads whichever delegate valueToWatch points at, so the loop aims it at
            // each watched stat in turn. After the loop it stays on the last one, which
            // GetProgress then reports.
            valueToWatch = valuesToWatch[i];
        
            // The test is exact equality, so a required value of 0 fails as soon as that stat
            // reaches 1.
            if(currentValue != valuesRequired[i])
            {
                completed = false;
            }
        }
        
        if(completed && currentScore >= scoreRequired)
        {
            Complete();
        }
    }
}
