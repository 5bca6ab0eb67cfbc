/*
 * Drives the welcome screen. The Facebook button shows only for players who are not online, and
 * the tutorial start is logged when there is no scenario progress yet. OK plays the scenario at
 * the stored progress. Sign-in subscribes to the user-data load events, shows the loading screen
 * and links the account. Either outcome unsubscribes both handlers and hides the loading screen.
 * Back asks whether to quit.
 */
using UnityEngine;

public class WelcomeScreen : GameScreen
{
    public GameObject facebookButton;

    protected override void OnEnableScreen()
    {
        if (UserData.IsOnlinePlayer)
        {
            facebookButton.SetActive(false);
        }
        else
        {
            facebookButton.SetActive(true);
        }

        if (UserData.OverallScenarioProgress <= 0)
        {
            AnalyticsManager.LogTutorialStarted();
            AnalyticsManager.LogTutorialEventReached("Welcome Screen Enabled", "00");
        }
    }

    public void OKButtonPressed()
    {
        // Presses are acted on only while Welcome is the current screen.
        if (ScreenManager.CurrentScreen == GameScreenType.Welcome)
        {
            ScenarioManager.PlayScenario(UserData.OverallScenarioProgress);
        }
    }

    public void BackButtonPressed()
    {
        if (!UIManager.IsInputBlocked)
        {
            uint numButtons = 3;
			// The popup has three buttons with the two trailing labels, and only an Ok response
			// quits.
			MessagePopup.Activate(Localization.Get("424") , Localization.Get("1092"), numButtons, (MessagePopup.Responses response) => QuitGameResponseCB(response), Localization.Get("444"), Localization.Get("346"));
        }
    }

    private void QuitGameResponseCB(MessagePopup.Responses response)
    {
		// When the user confirms, quit the application
		if( response == MessagePopup.Responses.Ok )
		{
			Application.Quit();
		}
    }

    public void SignIntoFacebookButtonPressed()
    {
        if (ScreenManager.CurrentScreen == GameScreenType.Welcome)
        {
            AnalyticsManager.LogTutorialEventReached("Login to Facebook Pressed", "00b");
            // Both handlers are attached just before linking and both are detached in whichever
            // callback fires, so a finished attempt leaves no subscription behind.
            UserData.UserDataLoadSuccess += OnUserDataLoadSuccess;
            UserData.UserDataLoadFailure += OnUserDataLoadFailure;
            UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
            UserData.LinkFacebookAccount(true);
        }
    }

    private void OnUserDataLoadSuccess()
    {
        AnalyticsManager.LogTutorialEventReached("Successfully logged into facebook", "00c");
        UserData.UserDataLoadSuccess -= OnUserDataLoadSuccess;
        UserData.UserDataLoadFailure -= OnUserDataLoadFailure;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        // Progress above zero sends the player to Home. Zero or less plays the scenario at that
        // progress, the same as OK does.
        if (UserData.OverallScenarioProgress > 0)
        {
            ScreenManager.GoToScreen(GameScreenType.Home);
        }
        else
        {
            ScenarioManager.PlayScenario(UserData.OverallScenarioProgress);
        }
    }

    private void OnUserDataLoadFailure()
    {
        UserData.UserDataLoadSuccess -= OnUserDataLoadSuccess;
        UserData.UserDataLoadFailure -= OnUserDataLoadFailure;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        AnalyticsManager.LogTutorialEventReached("Failed to log into facebook", "00d");
    }
}
