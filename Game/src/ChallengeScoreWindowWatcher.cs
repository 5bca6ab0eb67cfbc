/// <summary>
/// Completes when the game score, rechecked on each GameScoreUpdated event, lands inside LowValue
/// to HighValue with both ends included. For example, with 500 and 600 as the bounds, 600 completes
/// and 601 does not. Progress shows the raw score, with LowValue as the goal.
/// </summary>
public class ChallengeScoreWindowWatcher : Challenge
{
    public int HighValue;
    public int LowValue;
    
    private void Awake()
    {
        Text = string.Format(Localization.Get("192"), LowValue, HighValue);
    }
    
    protected override void InitializeInternal()
    {
        GameManager.GameScoreUpdated += CheckComplete;
    }
    
    protected override void DeinitializeInternal()
    {
        GameManager.GameScoreUpdated -= CheckComplete;
    }
    
    public override int GetProgress()
    {
        return GameManager.GameScore;
    }
    
    public override int GetGoalAmount()
    {
        return LowValue;
    }
    
    private void CheckComplete()
    {
        if(GameManager.GameScore >= LowValue && GameManager.GameScore <= HighValue)
        {
            Complete();
        }
    }
}
