/*
 * Subscribes to no events and always reports progress 0. The goal comes only from
 * numGamesToComplete, and no code in this class calls Complete.
 */
using UnityEngine;

public class ChallengeCompleteXGames : Challenge
{
	public int numGamesToComplete;

    public ChallengeCompleteXGames()
	{
	}

    protected override void InitializeInternal()
    {
    }

    protected override void DeinitializeInternal()
    {
    }

    public override int GetProgress()
    {
        return 0;
    }

    public override int GetGoalAmount()
    {
        return numGamesToComplete;
    }
}
