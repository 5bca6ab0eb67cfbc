/*
 * Adds up FinalClearedScore from cleared matches whose type is listed in matchTypes and completes
 * once the total reaches requiredPoints. Any cleared match of an unlisted type zeroes the total,
 * so the points must come from an unbroken run of listed hands. The end of gameplay also zeroes
 * it.
 */
using System.Collections.Generic;

public class ChallengeScorePointsWithSpecificHands : Challenge
{
    public MatchType[] matchTypes;
    public int requiredPoints;
    public string localizedTextId;
    private int pointsEarned;
    
    private void Awake()
    {
        // The text id comes from each instance, so one class serves different hand sets. The id is
        // formatted with requiredPoints.
        Text = string.Format(Localization.Get(localizedTextId), requiredPoints);
    }
    
    protected override void InitializeInternal()
    {
        pointsEarned = 0;
        
        GameManager.CardManager.CardsHaveBeenCleared += CheckProgress;
        GameplayScreen.GameplayEnded += Reset;
    }
    
    protected override void DeinitializeInternal()
    {
        GameManager.CardManager.CardsHaveBeenCleared -= CheckProgress;
        GameplayScreen.GameplayEnded -= Reset;
    }
    
    public override int GetProgress()
    {
        return pointsEarned;
    }
    
    public override int GetGoalAmount()
    {
        return requiredPoints;
    }
    
    private void CheckProgress(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        foreach(MatchBase match in matches)
        {
            bool different = true; 
            // A linear scan for this match's type. With an empty matchTypes, every match counts as
            // unlisted.
            for(int i = 0; i < matchTypes.Length; i++)
            {
                if(match.Type == matchTypes[i])
                {
                    different = false;
                    break;
                }
            }
            
            if(!different)
            {
                pointsEarned += match.FinalClearedScore;
            }
            else
            {
                // A reset can happen partway through one batch of matches.
                pointsEarned = 0;
            }
        }
        
        // The check runs once, after the whole batch. For example, with a goal of 300 and listed
        // Flush 300, unlisted Pair, listed Flush 200 in one batch, the total goes 300, then 0,
        // then 200, and the challenge does not complete.
        if(pointsEarned >= requiredPoints)
        {
            Complete();
        }
    }
    
    private void Reset()
    {
        pointsEarned = 0;
    }
}
