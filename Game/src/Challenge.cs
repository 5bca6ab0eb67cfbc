using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Base for one goal. Subclasses watch game events between Initialize and Deinitialize and call
/// Complete once their goal is met.
/// </summary>
public abstract class Challenge : MonoBehaviour
{
    public int[] scoreGoals = {1000, 2000, 3000}; // should be three elements

	public static event System.Action<Challenge> ChallengeCompleted;

    public string Text { get; protected set; }

    public bool Completed { get; private set; }
	
	/// <summary>
	/// Percentage of completion calculated from GetProgress() and GetGoalAmount()
	/// </summary>
	public int GetPercentageComplete()
	{
		// Computed in float so the ratio is not cut to 0 by integer division, then truncated. For
		// example, 3 of 4 gives 75.
		return (int)(100.0f * ((float)GetProgress() / (float)GetGoalAmount()));
	}

    // gives you the number of stars from this challenge alone
    public int GetStars(int userScore)
    {
        // An incomplete challenge earns no stars, whatever the score.
        if (!Completed) return 0;
        return GetStarsNoCompletion(userScore);
    }

    // gives you the number of stars from allow all star goals reached
    public int GetStarsNoCompletion(int userScore)
    {
        // Checked highest first, so scoreGoals needs at least three entries in rising order. With
        // 1000/2000/3000, a score of 2500 gives 2.
        if (userScore >= scoreGoals[2])
        {
            return 3;
        }
        else if (userScore >= scoreGoals[1])
        {
            return 2;
        }
        else if (userScore >= scoreGoals[0])
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
	/// Definition of progress on this Challenge, e.g. Cards cleared
	/// </summary>
	public abstract int GetProgress();
	
	public abstract int GetGoalAmount();
	
	public void Initialize()
	{
		Completed = false;
		InitializeInternal();
	}

    protected abstract void InitializeInternal();

    public void Deinitialize()
    {
        Completed = false;
        DeinitializeInternal();
    }

    public void Reinitialize()
    {
        Completed = false;
        // Unsubscribing first keeps handlers from being added twice when this is already
        // initialized.
        DeinitializeInternal();
        InitializeInternal();
    }

    protected abstract void DeinitializeInternal();
	
    public void CompleteThisChallenge()
    {
        // Has an effect only in the editor.
        if (Application.isEditor)
        {
            Complete();
        }
    }
	
	protected virtual void OnEnable()
	{
		// this is important because Challenges will get reinstantiated on Unity
		// update, e.g. hit the Editor's Play button and this object will get reset
		// so I forcibly reset Completed to false and let the rest of the system continue to function
		Completed = false;
	}
	
	protected void Complete()
	{
		// Completion fires once. The event, popup and forced end repeat only after Initialize,
		// Reinitialize or OnEnable clears Completed.
		if (!Completed)
		{
			Completed = true;
			if(ChallengeCompleted != null)
				ChallengeCompleted.Invoke(this);

			// challenges can be completed on the Results screen, to avoid a bug with
			// multiple Popups showing at one time, we limit this Popup display to during
			// gameplay itself
			if ((ScreenManager.CurrentScreen == GameScreenType.Gameplay || ScreenManager.CurrentScreen == GameScreenType.Results))
			{
				ChallengeCompletePopup.Display(this);
			}

            // if timer game/normalgame, call end
		    if (ScenarioManager.GameplaySettings.Game.InfiniteTimeMode && ScreenManager.CurrentScreen == GameScreenType.Gameplay)
		    {
		        ScreenManager.GameplayScreen.ForceGameComplete();
		    }
		}
	}
}
