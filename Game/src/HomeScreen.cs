/*
 * Home screen that routes to solo play, multiplayer tables, options and a quit confirmation, and
 * shows the Facebook sign-in button only while the player is not online. Enabling the screen
 * subscribes to connection-state and save-success events, both of which just refresh that button,
 * and disabling it removes them. A sign-in press adds load success and failure handlers for that
 * one attempt and shows the loading screen. Whichever outcome fires removes both handlers and
 * hides it.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public sealed class HomeScreen : GameScreen {

    public GameObject facebookButton;

    protected override void OnEnableScreen() {
        SetupFacebookButton();
        UserData.ServerConnectionStateChanged += ServerConnectionStateChangedHandler;
        UserData.UserDataSaveSuccess += UserDataSavedSuccessfully;
        // Called once directly so the button matches the current state without waiting for the
        // next event.
        ServerConnectionStateChangedHandler(UserData.ServerConnectionEstablished);

        //We set this to null just in case the player entered the game via a table invite notification
        GameManager.CurrentTable = null;

        ScenarioManager.QuitCurrentScenario();

        // Music is only started when nothing is playing, so returning to this screen does not
        // restart the track.
        if (!GameManager.SoundManager.MusicIsPlaying) {
            GameManager.SoundManager.FadeMusicIn(0.5f);
            GameManager.SoundManager.PlayMusic(1);
        }
    }

    protected override void OnDisableScreen() {
        UserData.ServerConnectionStateChanged -= ServerConnectionStateChangedHandler;
        UserData.UserDataSaveSuccess -= UserDataSavedSuccessfully;
    }

    public override void CreateSpaceForBannerAds() {
        ShrinkScrollingListsForBannerAds();
    }

    public override void RemoveSpaceForBannerAds() {
        RestoreScrollingListsFromBannerAds();
    }
    
    public void QuitGame() {
        // Ignored while UI input is blocked or the purchase popup's blocker is up; otherwise it
        // only opens a confirmation popup.
        if (!UIManager.IsInputBlocked && !ReferenceManager.Object.PurchaseChipsPopup.InputBlockerActive) {
            const uint buttonResponse = 3u;
            MessagePopup.Activate(Localization.Get("424"), Localization.Get("1092"), buttonResponse, QuitGameResponseCB, Localization.Get("444"), Localization.Get("346"));
        }
    }

    private void SetupFacebookButton() {
        // The button is hidden once the player is online, which is re-checked after connection
        // changes, saves and loads.
        if (UserData.IsOnlinePlayer) {
            facebookButton.SetActive(false);
        } else {
            facebookButton.SetActive(true);
        }
    }
    
    public void GoToOptions() {
        ScreenManager.GoToScreen(GameScreenType.MainMenu, true);
    }

    private void QuitGameResponseCB(MessagePopup.Responses response) {
        // Only Ok quits; any other response just closes the popup.
        if (response == MessagePopup.Responses.Ok) Application.Quit();
    }

    private void ServerConnectionStateChangedHandler(bool isConnected) {
        SetupFacebookButton();
    }

    private void UserDataSavedSuccessfully() {
        SetupFacebookButton();
    }

    //================================================================================
    // Callbacks
    // ================================================================================

    public void SingleplayerButtonPressed() {
        AnalyticsManager.LogPlaySoloClicked();

        // Clears any selected table so the map starts without one.
        GameManager.CurrentTable = null;
        ScreenManager.GoToScreen(GameScreenType.Map, true);
    }

    public void MultiplayerButtonPressed() {
        AnalyticsManager.LogPlayMultiClicked();

        GameManager.CurrentTable = null;
        ScreenManager.GoToScreen(GameScreenType.Tables, true);
    }

    public void SignIntoFacebookButtonPressed() {
        // Presses are ignored unless the home screen is current.
        if (ScreenManager.CurrentScreen == GameScreenType.Home) {
            AnalyticsManager.LogConnectToFacebookClicked();

            // Handlers are attached before the link call so a result raised during that call still
            // reaches them.
            UserData.UserDataLoadSuccess += OnUserDataLoadSuccess;
            UserData.UserDataLoadFailure += OnUserDataLoadFailure;

            UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

            UserData.LinkFacebookAccount(true);
        }
    }

    private void OnUserDataLoadSuccess() {
        // Both handlers are removed on either outcome so repeated presses do not stack
        // subscriptions.
        UserData.UserDataLoadSuccess -= OnUserDataLoadSuccess;
        UserData.UserDataLoadFailure -= OnUserDataLoadFailure;

        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        SetupFacebookButton();
    }

    private void OnUserDataLoadFailure() {
        UserData.UserDataLoadSuccess -= OnUserDataLoadSuccess;
        UserData.UserDataLoadFailure -= OnUserDataLoadFailure;

        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
    }
}
