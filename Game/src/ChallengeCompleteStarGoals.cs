/*
 * Completes when the current game score earns all three stars from scoreGoals, checked on each
 * GameScoreUpdated. Progress is the star count so far, from 0 to 3. It uses GetStarsNoCompletion,
 * so the count does not depend on Completed.
 */
using UnityEngine;

public class ChallengeCompleteStarGoals : Challenge
{
    void Awake()
    {
        Text = Localization.Get("827");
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
        return GetStarsNoCompletion(GameManager.GameScore);
    }

    public override int GetGoalAmount()
    {
        return 3;
    }

    void CheckComplete()
    {
        if (Completed) return;
        if (GetProgress() >= GetGoalAmount())
        {
            Complete();
        }
    }
}
