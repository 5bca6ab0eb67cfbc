/*
 * Works out the menu's OnlineState from UserData flags, hands it to the social-account panel and
 * refreshes every menu entry. The state is recomputed when the screen is enabled and on each
 * UserData event while the screen is enabled. The music and sound toggles write volume straight
 * into UserData.
 */
using UnityEngine;

public class MainMenuScreen : GameScreen {
    #region Enums
	public enum OnlineState {
		None,
		Offline,
		Connecting,
		Online,
		OnlineUnsynced,
		OnlineSyncing,
	}
    #endregion

    #region Inspector Vars
	[SerializeField] FacebookInfoItem fbInfoItem = null;
    [SerializeField]
    private MainMenuEntry[] menuEntries;
    [SerializeField]
    private UIToggle musicToggle;
    [SerializeField]
    private UIToggle sfxToggle;
    #endregion

    public OnlineState State {
        get;
        private set;
	}

    protected override void OnEnableScreen() {
        DetermineCurrentState();
        musicToggle.value = (UserData.MusicVolume > 0.0f);
        sfxToggle.value = (UserData.SoundCueVolume > 0.0f);

		// Each subscription here must have a matching removal in OnDisableScreen; otherwise the
		// static events keep calling this screen after it is disabled.
		UserData.UserDataDownloading += DetermineCurrentState;
		UserData.UserDataLoadStarted += DetermineCurrentState;
		UserData.UserDataLoadFailure += DetermineCurrentState;
		UserData.UserDataLoadSuccess += DetermineCurrentState;
		UserData.UserDataSaveStarted += DetermineCurrentState;
		UserData.UserDataSaveFailure += DetermineCurrentState;
		UserData.UserDataSaveSuccess += DetermineCurrentState;
		UserData.UserDataUnloaded    += DetermineCurrentState;

		// These events carry a bool, so they go through the wrapper, which ignores it.
		UserData.SyncStateChanged += DetermineStateWrapper;
		UserData.ServerConnectionStateChanged += DetermineStateWrapper;
		UserData.ProfileChanged += DetermineCurrentState;
	}
	protected override void OnDisableScreen() {
		UserData.UserDataDownloading -= DetermineCurrentState;
		UserData.UserDataLoadStarted -= DetermineCurrentState;
		UserData.UserDataLoadFailure -= DetermineCurrentState;
		UserData.UserDataLoadSuccess -= DetermineCurrentState;
		UserData.UserDataSaveStarted -= DetermineCurrentState;
		UserData.UserDataSaveFailure -= DetermineCurrentState;
		UserData.UserDataSaveSuccess -= DetermineCurrentState;
		UserData.UserDataUnloaded    -= DetermineCurrentState;
		
		UserData.SyncStateChanged -= DetermineStateWrapper;
		UserData.ServerConnectionStateChanged -= DetermineStateWrapper;
		UserData.ProfileChanged -= DetermineCurrentState;
	}
	private void DetermineStateWrapper(bool unused) {
		DetermineCurrentState();
	}
	/// <summary>
	/// Precedence for a connected online player: synced beats saving, which beats unsynced. A
	/// player who is not connected, or not an online player, is Connecting while data downloads and
	/// Offline otherwise. For example, connected, unsynced and saving gives OnlineSyncing.
	/// </summary>
	private void DetermineCurrentState() {
		bool isOnlinePlayer  = UserData.IsOnlinePlayer;
		bool isDataDownload  = UserData.IsUserDataDownloading;
        bool isOnline        = UserData.ServerConnectionEstablished;
        bool isSynced        = UserData.IsSynced;
		bool isSaving        = UserData.IsUserDataSaving;

		if(isOnlinePlayer) {
			if(isOnline) {
				if(isSynced) {
					GoToState(OnlineState.Online);
				} else if(isSaving) {
					GoToState(OnlineState.OnlineSyncing);
				} else {
					GoToState(OnlineState.OnlineUnsynced);
				}
			} else {
				if(isDataDownload) {
					GoToState(OnlineState.Connecting);
				} else {
					GoToState(OnlineState.Offline);
				}
			}
		} else {
			if(isDataDownload) {
				GoToState (OnlineState.Connecting);
			} else {
				GoToState (OnlineState.Offline);
			}
		}
	}
	
	/// <summary>
	/// State is set before the panel updates. The entries refresh afterwards, because UpdateDisplay
	/// reads UserData directly rather than this state.
	/// </summary>
	private void GoToState(OnlineState newState) {
        State = newState;
        fbInfoItem.GoToState(newState);

        for (int i = 0; i < menuEntries.Length; i++) {
            menuEntries[i].UpdateDisplay();
        }
	}

	#region Control Callbacks
	public void MusicToggle() {
        // The toggle maps to full or zero volume. OnEnableScreen reads any volume above 0 as on.
        UserData.MusicVolume = musicToggle.value ? 1 : 0;
	}
	public void SfxToggle() {
        UserData.SoundCueVolume = sfxToggle.value ? 1 : 0;
	}
	#endregion
}
