/*
 * Completes when any single cleared match scores at least minScore. Progress reads 0 or 1.
 */
using System.Collections.Generic;

public class ChallengeXScoreInOneHand : Challenge
{
    public int minScore = 1000;
    
    private void Awake()
    {
        Text = string.Format(Localization.Get("777"), minScore);
    }
    
    protected override void InitializeInternal()
    {
        GameManager.CardManager.CardsHaveBeenCleared += CardsHaveBeenCleared;
    }
    
    protected override void DeinitializeInternal()
    {
        GameManager.CardManager.CardsHaveBeenCleared -= CardsHaveBeenCleared;
    }
    
    public override int GetProgress()
    {
        return Completed ? 1 : 0;
    }
    
    public override int GetGoalAmount()
    {
        return 1;
    }
    
    private void CardsHaveBeenCleared(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        // After completion, later clears are ignored, so Complete is not called again.
        if(!Completed)
        {
            foreach(MatchBase match in matches)
            {
                // Each match is judged on its own, never summed. Two matches of 600 each do not
                // meet a minScore of 1000.
                if(match.FinalClearedScore >= minScore)
                {
                    Complete();
                    break;
                }
            }
        }
    }
}
