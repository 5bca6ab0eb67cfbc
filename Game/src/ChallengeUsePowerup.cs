/*
 * Completes on the first PowerupActivated event after initialization. The completed flag drives
 * the 0/1 progress reading.
 */
using UnityEngine;

public class ChallengeUsePowerup : Challenge
{
    private bool completed;
    
    private void Awake()
    {
        Text = Localization.Get("352");
    }
    
    protected override void InitializeInternal()
    {
        // Resetting here means progress reads 0 again each time the challenge is initialized.
        completed = false;
        Powerup.PowerupActivated += CheckComplete;
    }
    
    protected override void DeinitializeInternal()
    {
        Powerup.PowerupActivated -= CheckComplete;
    }
    
    public override int GetProgress()
    {
        return (completed) ? 1 : 0;
    }
    
    public override int GetGoalAmount()
    {
        return 1;
    }
    
    private void CheckComplete(PowerupType pow)
    {
        // The powerup type is ignored, so any powerup counts.
        completed = true;
        Complete();
    }
}
