using UnityEngine;

/// <summary>
/// Drives the Home-screen button that either starts a social-account login (offline) or opens the
/// Invite screen to create a table (online), tracking login and table-refresh progress.
/// </summary>
public class NewTableButton : MonoBehaviour {
	#region Fields & Properties
	
	private enum State {
		Offline,
		LoggingIn,
		Online,
		Updating
	}
	
	[SerializeField]
	private HomeScreen homeScreen;
	[SerializeField]
	private UIButton button;
	[SerializeField]
	private UILabel label;
	
	private State state;
	private bool goToInviteScreen;
	#endregion
	
	#region Event Handlers
	
	/// <summary>
	/// Events may have fired while disabled, so state is rebuilt from the current flags instead of
	/// the last handler seen; downloading takes priority over a table refresh.
	/// </summary>
	private void OnEnable() {
		UserData.UserDataDownloading += UserDataDownloadingHandler;
		UserData.UserDataUnloaded += UserDataUnloadedHandler;
		UserData.UserDataLoadSuccess += UserDataLoadSuccessHandler;
		UserData.UserDataLoadFailure += UserDataLoadFailureHandler;
		
        // subscribe to TableManager data refresh events
		TableManager.UpdatingUserTables += TablesUpdatingHandler;
		// Both success and failure of a table refresh end in Online, because a refresh only starts
		// once the player is logged in; a login still in progress keeps its own state.
		TableManager.UpdateUserTablesSuccess += TablesUpdatedHandler; // recalculate button state
		TableManager.UpdateUserTablesFailure += TablesUpdatedHandler;
		
		if (UserData.IsUserDataDownloading) {
			state = State.LoggingIn;
		} else if (TableManager.UserTablesBeingUpdated) {
			state = State.Updating;
		} else if (UserData.IsOnlinePlayer && UserData.IsUserDataLoaded) {
			state = State.Online;
		} else {
			state = State.Offline;
		}
		
		UpdateDisplay();
        // A pending login-then-invite request is dropped whenever the button is re-enabled, so a
        // later load success never jumps screens unexpectedly.
        goToInviteScreen = false;
	}
	
	private void OnDisable() {
		UserData.UserDataDownloading -= UserDataDownloadingHandler;
		UserData.UserDataUnloaded -= UserDataUnloadedHandler;
		UserData.UserDataLoadSuccess -= UserDataLoadSuccessHandler;
		UserData.UserDataLoadFailure -= UserDataLoadFailureHandler;
		
        // unsubscribe from TableManager data refresh events
		TableManager.UpdatingUserTables -= TablesUpdatingHandler;
		TableManager.UpdateUserTablesSuccess -= TablesUpdatedHandler; // recalculate button state
		TableManager.UpdateUserTablesFailure -= TablesUpdatedHandler;
	}
	
	private void OnClick() {
		switch (state) {
			case State.Offline :
                if(!ScenarioManager.GameplaySettings.ScreenTraversal.DisableFacebookButton)
                {
				// attempt to log in!
					AnalyticsManager.LogConnectToFacebookClicked();
                    // Set before linking so the success handler knows this login came from the
                    // button and should continue to the Invite screen.
                    goToInviteScreen = true;
					UserData.LinkFacebookAccount(true);
                }
				break;
			case State.LoggingIn :
			case State.Updating :
				Debug.LogWarning(GetType().ToString() + " should not be clickable in this state: " + state);
				break;
			case State.Online :
				ScreenManager.GoToScreen(GameScreenType.Invite, true);
				break;
		}
	}
	#endregion

	#region Functions

	private void UpdateDisplay() {
		switch (state) {
			case State.Offline:
				button.isEnabled = true;
				label.text = Localization.Get("321"); // Connect to Facebook
				break;
			case State.LoggingIn:
				button.isEnabled = false;

                // this happens on first load
				label.text = Localization.Get("355");
				break;
			case State.Online:
				button.isEnabled = true;
				label.text = Localization.Get("322"); // New Table
				break;
			case State.Updating:
				button.isEnabled = false;
				label.text = Localization.Get("415");
				break;
		}
	}

	private void UserDataDownloadingHandler() {
		state = State.LoggingIn;
		UpdateDisplay();
	}

	/// <summary>
	/// Must stay safe to run when no login is pending.
	/// </summary>
	private void UserDataLoadSuccessHandler() {
		state = State.Online;
		UpdateDisplay();
        
		if (goToInviteScreen) {
			UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
			
			// The jump only happens from Home, so a login finishing after the player has moved
			// elsewhere does not pull them away.
			if (ScreenManager.CurrentScreen == GameScreenType.Home) {
				ScreenManager.GoToScreen(GameScreenType.Invite, true);
			}
		}
        goToInviteScreen = false;
	}

	private void UserDataLoadFailureHandler() {
		state = State.Offline;
		UpdateDisplay();
		
		// stop waiting for the user data to load
		goToInviteScreen = false;
	}
	
	private void TablesUpdatedHandler() {
		if (state != State.LoggingIn) {
			state = State.Online;
			UpdateDisplay();
		}
	}
	
	private void TablesUpdatingHandler() {
		// A refresh starting during login must not hide the login label; the login success event
		// moves the button to Online later.
		if (state != State.LoggingIn) {
			state = State.Updating;
			UpdateDisplay();
		}
	}
	
	private void UserDataUnloadedHandler() {
		state = State.Offline;
		UpdateDisplay();
		
		// stop waiting for the user data to load
		goToInviteScreen = false;
	}
	#endregion

}
