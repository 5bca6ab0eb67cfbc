using UnityEngine;

/// <summary>
/// Asks for a rating after gamesBeforeAsking non-scenario games, only outside gameplay and results
/// and only if the player hasn't rated.
/// </summary>
public class RateUsPopup : MonoBehaviour
{
    [SerializeField] private GameObject root;
    [SerializeField] private Animation animator;

    [SerializeField] private bool disableFeature = false;
    [SerializeField] private int gamesBeforeAsking = 20;

    void Awake()
    {
        GameplayScreen.GameCompleted += GameCompleted;
        ScreenManager.ScreenChangeComplete += ScreenChanged;
    }

    private void GameCompleted(int score, int multiplier, PowerupType[] pows)
    {
        // increase game counter if it's not a scenario
        if (ScenarioManager.CurrentScenario == null)
            UserData.GameRatingCounter++;
    }

    private void ScreenChanged()
    {
        if (ScreenManager.CurrentScreen != GameScreenType.Gameplay
            && ScreenManager.CurrentScreen != GameScreenType.Results)
        {
            // Checked on every screen change, so the prompt keeps appearing until a button resets
            // the counter or sets the rated flag.
            ShouldWeAskUserToRate();
        }
    }

    private void ShouldWeAskUserToRate()
    {
        if (!disableFeature
            && !UserData.HasRatedTheGame
            && ScenarioManager.CurrentScenario == null
            && UserData.GameRatingCounter >= gamesBeforeAsking)
        {
            Activate();
        }
    }
	
	/// <summary>
	/// The dark input blocker stays up until Deactivate; every way out must reach it.
	/// </summary>
	private void Activate()
    {
        // prevent user input
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);

        // run activity
        this.root.SetActive(true);
        
        // start animation
        this.animation.PlayQueued("RateUsPopupIntro");

        // log that we've seen it
        AnalyticsManager.RateUsPopupShown();
	}
	
	private void Deactivate()
    {
        // allow user input
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);

        // end activity
        this.root.SetActive(false);
	}
	
	private void AnimateOut()
    {
        // start animation
        this.animation.PlayQueued("RateUsPopupOuttro");
	}
	
	public bool IsActive()
    {
		return this.root.activeInHierarchy;
	}

	/// <summary>
	/// Expected to be called at the end of the outro animation; it removes the blocker and hides
	/// the root.
	/// </summary>
	public void DoneAnimating()
    {
		Deactivate();
	}

    //
    // Button Callbacks
    //
    public void RateNowButton()
    {
        // log that user decide to rate now
        AnalyticsManager.RateNowButtonClicked(UserData.OverallScenarioProgress);

        // flag that it has been rated
        UserData.HasRatedTheGame = true;

        // set last ratingCounter to 0
        UserData.GameRatingCounter = 0;

        // save user data
        UserData.SaveUserData(true);

        // deactivate the rate us popup
        Deactivate();

        // open the App Store to the game page
        Application.OpenURL( GameManager.GameUrl );
    }
	
	/// <summary>
	/// Counts as rated, so the prompt never appears again.
	/// </summary>
	public void NeverRateButton()
    {
        // log that user decide to never rate
        AnalyticsManager.NeverRateButtonClicked(UserData.OverallScenarioProgress);

        // animate popup out
		AnimateOut();

        // flag that it has been rated
        UserData.HasRatedTheGame = true;

        // set last rating counter to 0
        UserData.GameRatingCounter = 0;

        // save user data
        UserData.SaveUserData(true);
	}
	
	/// <summary>
	/// Only resets the counter, so the prompt returns after another gamesBeforeAsking games.
	/// </summary>
	public void RemindMeButton()
    {
        // log that user decided to remind them later
        AnalyticsManager.RateLaterButtonClicked(UserData.OverallScenarioProgress);

        // animate popup out
		AnimateOut();

        // set last rating counter to 0
        UserData.GameRatingCounter = 0;

        // save user data
        UserData.SaveUserData(true);
	}
}
