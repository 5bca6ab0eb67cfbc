/*
 * Subscribes to no events. Progress is 1 once Completed is true and 0 otherwise, against a fixed
 * goal of 1.
 */
using UnityEngine;

public class ChallengeFinishTutorial : Challenge
{
	
	public ChallengeFinishTutorial()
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
        return Completed ? 1 : 0;
    }

    public override int GetGoalAmount()
    {
        return 1;
    }
}
