/*
 * Shows the player's social-account panel in one of six online states by switching which child
 * roots are active, what the name and alias labels say and which profile picture is displayed.
 * MainMenuScreen drives it through GoToState. GoToState runs the exit method for the stored state,
 * then the enter method for the new one, then stores the new state, so each Enter/Exit pair must
 * undo what the other sets up. The button callbacks forward the player's choices to UserData or
 * open the alias popup.
 */
using UnityEngine;

public class FacebookInfoItem : MonoBehaviour {
	#region Inspector Vars
		#region Root Object References
		[SerializeField] GameObject offlineRoot = null;
		[SerializeField] GameObject connectingRoot = null;
		[SerializeField] GameObject onlineRoot = null;
		[SerializeField] GameObject onlineUnsyncedRoot = null;
		[SerializeField] GameObject onlineSyncingRoot = null;
		#endregion
		
		#region Specific Control References
		[SerializeField] UIButton connectButton = null;
		[SerializeField] UIButton retrySyncButton = null;
		#endregion
		
		#region Player Data
		[SerializeField] ProfilePicture profilePicture = null;
		[SerializeField] GameObject nameTextRoot = null;
		[SerializeField] UILabel nameLabel = null;
		[SerializeField] UILabel aliasLabel = null;
		[SerializeField] AliasPopup aliasPopup = null;
		#endregion
	#endregion

    /// <summary>
    /// Starts at None, so the first GoToState call has nothing to exit.
    /// </summary>
    private MainMenuScreen.OnlineState state = MainMenuScreen.OnlineState.None;
    [SerializeField]
    private string nameTextWhileConnecting = "...";

	public void GoToState(MainMenuScreen.OnlineState newState) {
        // The exit must run before the enter: Connecting and Offline both use offlineRoot, so
        // entering Offline and then exiting Connecting would hide the panel that was just shown.
        switch (state) {
            case MainMenuScreen.OnlineState.None:
                break;

            case MainMenuScreen.OnlineState.Offline:
                ExitOfflineState();
                break;

            case MainMenuScreen.OnlineState.Connecting:
                ExitConnectingState();
                break;

            case MainMenuScreen.OnlineState.Online:
                ExitOnlineState();
                break;

            case MainMenuScreen.OnlineState.OnlineUnsynced:
                ExitOnlineUnsyncedState();
                break;

            case MainMenuScreen.OnlineState.OnlineSyncing:
                ExitOnlineSyncingState();
                break;

            default:
                Debug.LogError(this.GetType() + " exiting unimplemented state: " + state);
                break;
        }

        switch (newState) {
            case MainMenuScreen.OnlineState.None:
                break;

            case MainMenuScreen.OnlineState.Offline:
                EnterOfflineState();
                break;

            case MainMenuScreen.OnlineState.Connecting:
                EnterConnectingState();
                break;

            case MainMenuScreen.OnlineState.Online:
                EnterOnlineState();
                break;

            case MainMenuScreen.OnlineState.OnlineUnsynced:
                EnterOnlineUnsyncedState();
                break;

            case MainMenuScreen.OnlineState.OnlineSyncing:
                EnterOnlineSyncingState();
                break;

            default:
                Debug.LogError(this.GetType() + " entering unimplemented state: " + state);
                break;
        }

        // Stored only after both switches, and nothing skips a repeat, so GoToState(Online) while
        // already Online hides and re-shows onlineRoot and refreshes the name labels.
        state = newState;
	}
	
	#region Specific State Controls
	#region 	OFFLINE   ..........
	/// <summary>
	/// Offline hides the name text and clears the picture, because no profile is known in this
	/// state.
	/// </summary>
	private void EnterOfflineState() {
		offlineRoot.SetActive(true);
		nameTextRoot.SetActive(false);
		profilePicture.SetEmptyProfilePicture();
	}
	private void ExitOfflineState() {
		offlineRoot.SetActive(false);
		nameTextRoot.SetActive(false);
	}
	#endregion

	#region 	CONNECTING   ..........
	/// <summary>
	/// Connecting reuses the offline view with the connect button disabled, overlays connectingRoot
	/// and puts the placeholder text into both labels.
	/// </summary>
	private void EnterConnectingState() {
		offlineRoot.SetActive(true);
		connectButton.isEnabled = false;
		connectingRoot.SetActive(true);
        nameLabel.text = nameTextWhileConnecting;
		aliasLabel.text = nameTextWhileConnecting;
		profilePicture.SetEmptyProfilePicture();
	}
	private void ExitConnectingState() {
		offlineRoot.SetActive(false);
		// Re-enabling the button lets the offline view accept a new connect attempt.
		connectButton.isEnabled = true;
		connectingRoot.SetActive(false);
	}
	#endregion

	#region 	ONLINE   ..........
	private void EnterOnlineState() {
		onlineRoot.SetActive(true);
		UpdateNameText();
		nameTextRoot.SetActive(true);
		profilePicture.SetPlayerPicture();
	}
	private void ExitOnlineState() {
		onlineRoot.SetActive(false);
		// nameTextRoot stays active here, so the next Enter method decides whether it is visible:
		// Offline hides it and Connecting leaves it as it is.
		nameTextRoot.SetActive(true);
	}
	#endregion

	#region 	ONLINE UNSYNCED   ..........
	private void EnterOnlineUnsyncedState() {
		onlineUnsyncedRoot.SetActive(true);
		// The retry button can be pressed only in this state; OnlineSyncing shows it disabled
		// while a save is running.
		retrySyncButton.isEnabled = true;
		retrySyncButton.gameObject.SetActive(true);
		UpdateNameText();
		nameTextRoot.SetActive(true);
		profilePicture.SetPlayerPicture();
	}
	private void ExitOnlineUnsyncedState() {
		onlineUnsyncedRoot.SetActive(false);
		retrySyncButton.gameObject.SetActive(false);
		nameTextRoot.SetActive(false);
	}
	#endregion

	#region 	ONLINE SYNCING   ..........
	private void EnterOnlineSyncingState() {
		onlineSyncingRoot.SetActive(true);
		retrySyncButton.isEnabled = false;
		retrySyncButton.gameObject.SetActive(true);
		UpdateNameText();
		nameTextRoot.SetActive(true);
		profilePicture.SetPlayerPicture();
	}
	private void ExitOnlineSyncingState() {
		onlineSyncingRoot.SetActive(false);
		retrySyncButton.gameObject.SetActive(false);
		nameTextRoot.SetActive(false);
	}
	#endregion

	private void UpdateNameText() {
		nameLabel.text = UserData.FacebookData.FullName;
		// An empty or missing alias shows the fixed prompt text instead.
		aliasLabel.text = (string.IsNullOrEmpty(UserData.Alias) ? "Nick Name (alias)" : UserData.Alias);
	}
	#endregion

	#region Specific Control Callbacks
	public void ConnectButtonPressed() {
		AnalyticsManager.LogConnectToFacebookClicked();
		// Logs the click for analytics, then starts linking the account.
		UserData.LinkFacebookAccount(true);
	}
	public void RetrySyncButtonPressed() {
		UserData.SaveUserData(false);
	}
	public void LogoutButtonPressed () {
		UserData.UnloadUserData();
	}
	
	public void AliasPressed() {
		aliasPopup.Show();
	}
	#endregion
}
