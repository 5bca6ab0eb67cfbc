using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;
using Pathfinding.Serialization.JsonFx;


/// <summary>
/// Maintains all the data for the currently logged in player. Also has responsibility for saving it to the local storage and the
/// server.
/// 
/// Populating the data is done through the various web commands the UserData class initiates. Data is also updated via various commands 
/// from gameplay situations. The web command system is used to sync local data with the server so the user's data can't be lost by losing
/// the device or transferring the data between multiple devices. Local data is used to manage data when the user might not have access
/// to their playerprefs.
/// 
/// NOTE: User data can only be saved/loaded after setting the User ID in the login process!
/// </summary>
public static class UserData
{
	private const string SaveFilePlayerPrefsKey = "SaveFile";	// Key name in PlayerPrefs.

	// Server data includes versioning, for server data functions.
	private static bool serverConenctionEstablished = false;
	private static long leaderboardRank = -1;
	/// <summary>
	/// Base continue cost, doubled per use in KeepPlayingCost.
	/// </summary>
	private static int keepPlayingCost = 100;
	private static float keepPlayingTime = 15;
	private static bool enableBannerAds = false;
	private static bool enableInterstitialAds = false;

    private static SaveData saveData;
    private static List<string> requestedPowerupUnlocks = new List<string>();
	private static string serverVersion = "NOT CONNECTED";
    private static TimeSpan serverTimeAdjustment = new TimeSpan(0, 0, 0);
    private static bool popupOnFail; // Needs to be false when user data load commands are attempted during the start sequence. We'll leave it to the start sequence to handle errors and respond appropriately!
    private static FriendRequestData.RequestTypes askFriendRequestType;
    private static int askFriendItemId;


	// Events.
	/// <summary>
	/// Broadcast when user data load is initiated.
	/// </summary>
	public static event Action UserDataLoadStarted;
	/// <summary>
	/// Broadcast when user data download is initiated.
	/// </summary>
	public static event Action UserDataDownloading;
	/// <summary>
	/// Broadcast when user data load successfully ends.
	/// </summary>
	public static event Action UserDataLoadSuccess;
	/// <summary>
	/// Broadcast when user data load ends in failure.
	/// </summary>
	public static event Action UserDataLoadFailure;
	/// <summary>
	/// Broadcast when user data save is initiated.
	/// </summary>
	public static event Action UserDataSaveStarted;
	/// <summary>
	/// Broadcast when user data save successfully ends.
	/// </summary>
	public static event Action UserDataSaveSuccess;
	/// <summary>
	/// Broadcast when user data save ends in failure.
	/// </summary>
	public static event Action UserDataSaveFailure;
	/// <summary>
	/// Broadcast when user data is unloaded.
	/// </summary>
	public static event Action UserDataUnloaded;
	/// <summary>
	/// Broadcast when user is successfully logged in and has been connected with a server record.
	/// </summary>
	public static event Action UserRetrievedFromServer;
	/// <summary>
	/// Broadcast when the sound enabled/disabled choice is changed.
	/// </summary>
	public static event Action AudioEnabledChanged;
	/// <summary>
	/// Broadcast when the high score value changes.
	/// </summary>
	public static event Action<int> HighScoreChanged;
	/// <summary>
	/// Broadcast when chips value changes.
	/// </summary>
	public static event Action<int> ChipsChanged;
    /// <summary>
    /// Broadcast when we need to report that the sync state was changed.
    /// </summary>
    public static event Action<bool> SyncStateChanged;
	/// <summary>
	/// Broadcast when the server connection state chanes.
	/// </summary>
	public static event Action<bool> ServerConnectionStateChanged;
	/// <summary>
	/// Called whenever a new profile is selected/loaded in terms of FB login.
	/// </summary>
	public static event Action ProfileChanged;
	/// <summary>
	/// Sent when we have sent a web request for game data, and we've received it.
	/// </summary>
	public static event Action GameDataReceived;


    /// <summary>
    /// Wrapper on the main sync state.
    /// </summary>
    public static bool IsSynced
    {
        get { return profile.IsSynced; }
        set
        {
            profile.IsSynced = value;

            if (SyncStateChanged != null)
            {
                SyncStateChanged(profile.IsSynced);
            }
        }
    }
    /// <summary>
    /// Wrapper on main ID.
    /// </summary>
    public static int UserID
    {
        get { return profile.UserId; }
    }
	/// <summary>
	/// Wrapper on first-time player state.
	/// </summary>
	public static bool IsFirstTimePlayer
	{
		get { return profile.IsFirstTimePlayer; }
		set { profile.IsFirstTimePlayer = value; }
	}
    /// <summary>
    /// Wrapper on main high score.
    /// </summary>
    public static int HighScore
    {
        get { return profile.HighScore; }
        set
        {
            profile.HighScore = value;

            if (HighScoreChanged != null)
            {
                HighScoreChanged(profile.HighScore);
            }

            // Saves locally only. The server learns the high score on the next full save.
            SaveUserData(true);
        }
    }
	/// <summary>
	/// Wrapper on main high score powerups used string.
	/// </summary>
	public static string PowerupsUsedString
	{
		get { return profile.PowerupsUsedString; }	
		set { profile.PowerupsUsedString = value; }
	}
    /// <summary>
    /// Wrapper on main chip total.
    /// </summary>
    public static int Chips
    {
        get { return profile.Chips; }
        set
        {
            // Store the elta for syncing later.
            ChipDeltaSinceLastSync += (value - profile.Chips);

            // Update current chips.
            profile.Chips = value;

            if (ChipsChanged != null)
            {
                ChipsChanged(profile.Chips);
            }

            // Only a local save: chip changes reach the server on the next full SaveUserData or
            // retrieve, through the delta.
            SaveUserData(true);
        }
    }
    /// <summary>
    /// Wrapper on chip delta since last sync.
    /// </summary>
    public static int ChipDeltaSinceLastSync
    {
        get { return profile.ChipDeltaSinceLastSync; }
        set { profile.ChipDeltaSinceLastSync = value; }
    }
	/// <summary>
	/// Wrapper for alias.
	/// </summary>
	public static string Alias
	{
		get { return profile.Alias; }
		set { profile.Alias = value; }
	}
	/// <summary>
	/// Gives state on whether the public-facing alias has been chosen yet.
	/// </summary>
	public static bool HasEnteredAlias
	{
		get
		{
			return !string.IsNullOrEmpty(profile.Alias);	
		}
	}
	/// <summary>
	/// Wrapper on whether user is actually logged in.
	/// </summary>
	public static bool IsOnlinePlayer
	{
		// -1 is the user ID of a profile not tied to a server account. Server saves and level
		// progress uploads are skipped for it.
		get { return profile.UserId != -1; }
	}
	/// <summary>
	/// Whether sound is enabled in the game.
	/// </summary>
	public static bool IsAudioEnabled
	{
		get { return SaveData.IsAudioEnabled; }
		set 
		{ 
			SaveData.IsAudioEnabled = value; 
			
			if(AudioEnabledChanged != null)
			{
				AudioEnabledChanged();
			}
		}
	}
	/// <summary>
	/// Wrapper on HasBeenToLeaderboard
	/// </summary>
	public static bool HasBeenToLeaderboard
	{
		get { return profile.HasBeenToLeaderboard; }
		set { profile.HasBeenToLeaderboard = value; }
	}
	/// <summary>
	/// Wrapper on HasRatedTheGame.
	/// </summary>
	public static bool HasRatedTheGame
	{
		get { return SaveData.HasRatedTheGame; }
		set { SaveData.HasRatedTheGame = value; }
	}
	/// <summary>
	/// Wrapper on GameRatingCounter.
	/// </summary>
	public static int GameRatingCounter
	{
		get { return SaveData.GameRatingCounter; }
		set { SaveData.GameRatingCounter = value; }
	}

	/// <summary>
	/// Wrapper on user's sync number.
	/// </summary>
    public static long SyncNumber
    {
        get { return profile.SyncNumber; }
        set { profile.SyncNumber = value; }
    }
	/// <summary>
	/// Wrapper on sound cue volume. Changes affect the current sound manager (if it's been set up)
	/// </summary>
	public static float SoundCueVolume
	{
		get { return SaveData.SoundCueVolume; }
		set 
		{ 
			SaveData.SoundCueVolume = value; 
			
			if(GameManager.SoundManager != null && GameManager.SoundManager.IsInitialized)
			{
				GameManager.SoundManager.SetCueVolumes(SaveData.SoundCueVolume);
			}
		}
	}
	/// <summary>
	/// Wrapper on music volume. Changes affect the current sound manager (if it's been set up)
	/// </summary>
	public static float MusicVolume
	{
		get { return SaveData.MusicVolume; }
		set 
		{ 
			SaveData.MusicVolume = value;
			
			if(GameManager.SoundManager != null && GameManager.SoundManager.IsInitialized)
			{
				GameManager.SoundManager.SetMusicVolume(SaveData.MusicVolume);
			}
		}
	}
	/// <summary>
	/// Gets the list of tables a user has played.
	/// </summary>
	/// <value>The table histories.</value>
	public static List<TableHistory> TableHistories { get { return profile.TableHistories; } }
	/// <summary>
	/// Stores the total amount of games played.
	/// </summary>
	/// <value>The total games played.</value>
	public static int TotalGamesPlayed
	{
		get { return profile.TotalGamesPlayed; }
		set { profile.TotalGamesPlayed = value; }
	}

	/// <summary>
	/// Gets the facebook data for the currently logged in user. Can be null.
	/// </summary>
	/// <value>The user's facebook data.</value>
	public static FacebookUser FacebookData
	{
		get { return profile.FacebookData; }
		set { profile.FacebookData = value; }
	}

	/// <summary>
	/// How many incentive gold does the user have left.
	/// </summary>
	public static uint IncentivesUsed
	{
		get { return profile.IncentivesUsed; }
		set { profile.IncentivesUsed = value; }
	}

	// Split testing.
	/// <summary>
	/// Wrapper for main AutoPauseChallengePopup test.
	/// </summary>
	public static bool AutoPauseChallengePopup
	{
		get { return saveData.SplitTest.AutoPauseChalPopup; }
	}
	/// <summary>
	/// Wrapper for varioous transactional counters.
	/// </summary>
	public static int CoinsBought
	{
		get { return profile.CoinsBought; }
		set { profile.CoinsBought = value; }
	}
	/// <summary>
	/// Wrapper for varioous transactional counters.
	/// </summary>
	public static int CoinsSpent
	{
		get { return profile.CoinsSpent; }
		set { profile.CoinsSpent = value; }
	}
	/// <summary>
	/// Wrapper on AllowInterstitialAdsDuringTutorials split test setting.
	/// </summary>
	public static bool AllowInterstitialAdsInTutorial
	{
		get { return saveData.SplitTest.AllowInterstitialAdsDuringTutorials; }
	}
	/// <summary>
	/// Wrapper on DisableAllAds setting.
	/// </summary>
	public static bool DisableAllAds
	{
		get { return saveData.DisableAllAds; }
		set { saveData.DisableAllAds = value; }
	}
	/// <summary>
	/// Reports debug info for the currently unique split testing this save belongs to.
	/// </summary>
	public static string SplitTestingDebugInfo
	{
		get { return saveData.SplitTest.GetDebugInfo(); }
	}

	/// <summary>
	/// Get the total amount of scenarios the player has finished in total.
	/// </summary>
	public static int OverallScenarioProgress
	{
		get
		{
			return profile.LevelProgress.Count;
		}
	}

	/// <summary>
	/// Gets the stars value for a scenario.
	/// </summary>
    public static int ScenarioProgress(int id)
    {
        // Scenarios beyond the stored list count as not played and return 0. A negative id is not
        // guarded and would throw.
        if (id < profile.LevelProgress.Count)
        {
            return profile.LevelProgress[id].Stars;
        }
        else
        {
            return 0;
        }
    }
	/// <summary>
	/// Gets the score value for a scenario.
	/// </summary>
    public static int ScenarioScore(int id)
    {
        if (id < profile.LevelProgress.Count)
        {
            return profile.LevelProgress[id].Score;
        }
        else
        {
            return 0;
        }
    }

	/// <summary>
	/// Determines whether a map has been completed. Useful for top boss battle.
	/// </summary>
	/// <returns><c>true</c> if this instance has user passed current level; otherwise, <c>false</c>.</returns>
	public static bool HasUserPassedCurrentLevel()
	{
		// Debug cheat.
		if (Application.isEditor && CheatManager.ForceScenarioFullReplay)
		{
			return false;
		}
		
		return ScenarioProgress(ScenarioManager.CurrentScenarioNumber) > 0;
	}
	/// <summary>
	/// Marks the current scenario as completed.
	/// </summary>
	public static void CompletedCurrentScenario(int stars, int score, string powerups)
    {
		bool wasUpdated = false;
		
		// Replaying a stored scenario only raises stars and score; lower results never overwrite.
		// Powerups are replaced only together with a better score.
		if (ScenarioManager.CurrentScenarioNumber < profile.LevelProgress.Count)
		{
			if(stars > profile.LevelProgress[ScenarioManager.CurrentScenarioNumber].Stars)
			{
	            profile.LevelProgress[ScenarioManager.CurrentScenarioNumber].Stars = stars;
				wasUpdated = true;
			}

            if (score > profile.LevelProgress[ScenarioManager.CurrentScenarioNumber].Score)
            {
                profile.LevelProgress[ScenarioManager.CurrentScenarioNumber].Score = score;
                profile.LevelProgress[ScenarioManager.CurrentScenarioNumber].Powerups = powerups;
				wasUpdated = true;
            }
		}
        else if (ScenarioManager.CurrentScenarioNumber == profile.LevelProgress.Count)
        {
            profile.LevelProgress.Add(new LevelData() { Stars = stars, Score = score, Powerups = powerups });
			wasUpdated = true;
        }
        else
        {
            Debug.LogWarning("UserData::CompletedScenario - User completed a scenario out of order.");

            // It's not another play-through, so this is new progress. But the user missed a few worlds or maps and we need to fill those
			// with blanks.
            for (int i = profile.LevelProgress.Count; i < ScenarioManager.CurrentScenarioNumber; ++i)
            {
                profile.LevelProgress.Add(new LevelData() { Powerups = "None" });
            }

            // Now we have an address space to put this entry into.
            profile.LevelProgress.Add(new LevelData() { Stars = stars, Score = score, Powerups = powerups });
			wasUpdated = true;
        }
		
		// Send an update to the server.
		if(wasUpdated)
		{
			// Only changed progress is sent. The upload contains the whole list and does nothing
			// for offline players. Local disk is not saved here.
			SaveLevelProgressToServer();
		}
    }
	/// <summary>
	/// Marks all scenarios as completed.
	/// </summary>
	public static void DebugCompleteAllScenarios()
	{
		for (int i = 0; i < ScenarioManager.ScenarioCount; ++i)
		{
			if (i >= profile.LevelProgress.Count)
			{
				profile.LevelProgress.Add(new LevelData() { Stars = 1, Score = 1000, Powerups = string.Empty });
			}
		}
	}

	/// <summary>
	/// Amount of lives the user has in total.
	/// </summary>
	public static int Lives
	{
		get { return profile.Lives; }
		set
		{
			// Same delta bookkeeping as Chips. Example: lives 5 set to 3 gives a delta of -2,
			// applied on top of the server lives at the next retrieve.
			LifeDeltaSinceLastSync += value - profile.Lives;
			profile.Lives = value;
			SaveUserData(true);
		}
	}
	/// <summary>
	/// Wrapper on lives delta for syncing considerations.
	/// </summary>
	public static int LifeDeltaSinceLastSync
	{
		get { return profile.LifeDeltaSinceLastSync; }
		set { profile.LifeDeltaSinceLastSync = value; }
	}
	/// <summary>
	/// Wrapper for last time lives were recharged.
	/// </summary>
	public static DateTime LastRechargeTime
	{
		get { return profile.LastRechargeTime;	}	
		set { profile.LastRechargeTime = value;	}
	}


    /// <summary>
    /// Currently loading data state flag.
    /// </summary>
    public static bool IsUserDataLoading { get; private set; }
	/// <summary>
	/// Currently downloading data state flag.
	/// </summary>
	public static bool IsUserDataDownloading { get; private set; }
    /// <summary>
    /// Loaded data reported state.
    /// </summary>
    public static bool IsUserDataLoaded { get; private set; }
    /// <summary>
    /// Currently saving state flag.
    /// </summary>
    public static bool IsUserDataSaving { get; private set; }
	/// <summary>
	/// Whether the last retrieve from the server switched to a different player.
	/// </summary>
	public static bool DidChangePlayerOnLastRetrieve { get; private set; }
    public static bool ServerConnectionEstablished
	{ 
		get
		{
			return serverConenctionEstablished;
		}
		private set
		{
			serverConenctionEstablished = value;
			
			if(ServerConnectionStateChanged != null)
			{
				ServerConnectionStateChanged(value);
			}
		}
	}
	public static long LeaderboardRank
	{
		get { return leaderboardRank; }
		set { leaderboardRank = value; }
	}
	/// <summary>
	/// Gets the player level. Currently always 1.
	/// </summary>
	/// <value>The player level.</value>
	public static int PlayerLevel
	{
		get
		{
			return 1;
		}
		set
		{
			// Nothing.
		}
	}
	/// <summary>
	/// Wrapper for signing up for the group of games in a row test.
	/// </summary>
	public static int NumGamesForPopup
	{
		get
		{
			return profile.GamesForPopup;
		}
		set
		{
			profile.GamesForPopup = value;
		}
	}
	/// <summary>
	/// Gets keep playing cost.
	/// </summary>
	/// <value>The keep playing cost.</value>
	public static int KeepPlayingCost(int numTimes)
	{
		// Cost doubles with each continue. Example: with a base of 100, numTimes 0, 1 and 2 cost
		// 100, 200 and 400. A large numTimes overflows the int cast.
		return (int)(Mathf.Pow(2, numTimes) * keepPlayingCost);
	}
	/// <summary>
	/// Gets keep playing time.
	/// </summary>
	/// <value>The keep playing time.</value>
	public static float KeepPlayingTime
	{
		get
		{
			return keepPlayingTime;
		}
		private set
		{
			keepPlayingTime = value;
		}
	}
	/// <summary>
	/// Whether server has given us the go ahead to show banner ads.
	/// </summary>
	public static bool EnableBannerAds { get { return enableBannerAds && saveData.SplitTest.EnableBannerAds; } }
	/// <summary>
	/// Whether server has given us the go ahead to show banner ads.
	/// </summary>
	public static bool EnableInterstitialAds { get { return enableInterstitialAds && saveData.SplitTest.EnableInterstitialAds; } }


	/// <summary>
	/// Assigning a different SaveData instance counts as a profile change and runs OnProfileChanged
	/// with -1 as the old index. That also writes the new data straight to disk.
	/// </summary>
	private static SaveData SaveData
	{
		get
		{
			return saveData;
		}
		set 
		{
			// Reference comparison only: reassigning the same instance does not raise a profile
			// change.
			SaveData oldData = saveData;
			saveData = value;

			if (saveData != oldData)
			{
				OnProfileChanged(-1);
			}
		}
	}
	/// <summary>
	/// Changing the index runs OnProfileChanged, which resets leaderboard rank and connection state
	/// and saves to disk. Setting the same index does nothing.
	/// </summary>
	private static int ActiveProfile
	{
		get { return SaveData.ActiveProfileIndex; }
		set
		{
			int oldValue = SaveData.ActiveProfileIndex;
			SaveData.ActiveProfileIndex = value;

			if (SaveData.ActiveProfileIndex != oldValue)
			{
				OnProfileChanged(oldValue);
			}
		}
	}
	/// <summary>
	/// Returns the current profile of save data.
	/// </summary>
	private static ProfileData profile
	{
		// Every profile wrapper goes through this. SaveData must be loaded and ActiveProfileIndex
		// must be a valid index into Profiles, otherwise the indexer throws.
		get { return SaveData.Profiles[ActiveProfile]; }
	}
    /// <summary>
    /// List of requested powerup unlocks for the server to honor.
    /// </summary>
    public static List<string> RequestedPowerupUnlocks
    {
        get { return requestedPowerupUnlocks; }
    }
    /// <summary>
    /// Gets the server version string. Will only be sent down in the overall "getGameData" web request.
    /// </summary>
    public static string ServerVersion
    {
        get { return serverVersion; }
    }
	/// <summary>
	/// Gets the player's name if we have it. This will almost always be facebook generated.
	/// </summary>
	/// <value>The name.</value>
	public static string Name
	{
		get
		{
			if(FacebookData != null)
			{
				return FacebookData.FirstName;
			}
			else if (!string.IsNullOrEmpty(Alias))
			{
				return Alias;
			}
			else
			{
				return Localization.Get("414"); // UNKNOWN
			}
		}
	}
    /// <summary>
    /// Gets the adjustment we have to append to the local time to get true server time.
    /// </summary>
    /// <value>The server time adjustment.</value>
    public static TimeSpan ServerTimeAdjustment
    {
        get { return serverTimeAdjustment; }
    }
	/// <summary>
	/// Gets a value indicating whether the user's version data is the wrong version according to the server and they need an app update.
	/// </summary>
	/// <value><c>true</c> if user needs to update; otherwise, <c>false</c>.</value>
	public static bool UserNeedsToUpdate { get; private set; }
	/// <summary>
	/// Gets how many hours in between friend requests the user has to wait before sending another.
	/// </summary>
	public static int FriendRequestCooldownInHours { get; private set; }
	/// <summary>
	/// Gets whether user has played before on this device, NOT factoring in cloud save profiles.
	/// </summary>
	/// <value><c>true</c> if this instance is absolute new player; otherwise, <c>false</c>.</value>
	public static bool IsAbsoluteNewPlayer { get; private set; }


	// Static constructor.
	static UserData()
	{
		UserNeedsToUpdate = false;
		FriendRequestCooldownInHours = 24;

		// Never forget to unsubscribe!
		UserData.UserDataLoadSuccess += LoadGameDataOnUserDataLoadSuccess;
	}


	/// <summary>
	/// Retrieves user save file from local storage or server, then tracks sync status. Also handles retrieval of facebook data, if user 
    /// has logged in recently.
    /// 
    /// This method must be called before any other data, if data is using standard categorical save flow. Otherwise, you're just saving single variables
    /// using PlayerPrefs.
	/// </summary>
	public static void LoadUserData(bool fromDiskOnly, bool popupOnFail = true)
	{
        // Stored for the asynchronous login handlers, which read it later to decide whether to
        // show error popups.
        UserData.popupOnFail = popupOnFail;

		if (fromDiskOnly)
		{
			OnUserDataLoadStarted();
            LoadUserDataFromDisk();
			// The disk-only path completes synchronously, so success fires straight after loading
			// and triggers the game data request.
			OnUserDataLoadSuccess();
		}
		else
		{
			OnUserDataLoadStarted();

			LoadUserDataFromDisk();

			if (IsOnlinePlayer)
			{
				// For a profile with a server ID, the load stays open until Facebook login and the
				// server retrieve finish. Success or failure is signalled from those handlers.
				LinkFacebookAccount(true);
			}
			else
			{
				OnUserDataLoadSuccess();
			}
		}
	}
    /// <summary>
    /// Tries to save the local save file down to the server, then syncs with an onSuccess or onFailure event. Local saving is 
    /// handled either way.
    /// </summary>
    public static void SaveUserData(bool localOnly = false)
    {
        OnUserDataSaveStarted();

        // An online save reports success or failure only when the server responds. The local disk
        // write happens in those handlers, not here.
        if (IsOnlinePlayer && !localOnly)
        {
            SaveUserDataToServer();
        }
        else
        {
            SaveUserDataToLocalDisk();
            OnUserDataSaveSuccess();
        }
    }
    /// <summary>
    /// Starts the attempt at logging in with facebook credentials. 
    /// </summary>
    public static void LinkFacebookAccount(bool popupOnFail = true)
    {
        UserData.popupOnFail = popupOnFail;
        
		OnUserDataDownloading();

        // Both handlers are removed inside whichever one fires, so each login attempt subscribes
        // once.
        SocialMediaManager.FacebookLoginSuccess += FacebookLoginSuccessHandler;
        SocialMediaManager.FacebookLoginFailure += FacebookLoginFailureHandler;

        SocialMediaManager.InitializeFacebook();

        // Backup for an SDK that never calls back: a cancel after the timeout is expected to end
        // in one of the login handlers.
        CoroutineRunner.RunCoroutine(FacebookTimeoutWatcher(GameManager.FacebookLoginTimeout));
    }
    /// <summary>
    /// Unloads the user data without deleting the local play copy of save. Mostly just resets values.
    /// </summary>
    public static void UnloadUserData()
    {
        // Offline players have nothing to unload, so the profile and events are left untouched.
        if (!IsOnlinePlayer)
        {
            Debug.LogWarning("Attempting log out of Facebook while not logged in. Consider making this impossible to do from the UI.");
            return;
        }

		AnalyticsManager.LogLogout();

        // Clear data.
        profile.SyncTableHistory = true; // Clear table histories locally so that next sync updates from server.
        SocialMediaManager.SignOutOfFacebook();
        TableManager.ClearTables();
		// Switching to index 0 fires OnProfileChanged if the index differs, which itself saves.
		// The explicit save below covers the case where it is already 0.
		ActiveProfile = 0; // Go back to first profile.
        SaveUserDataToLocalDisk();
        OnUserDataUnloaded();
    }
	/// <summary>
	/// Checks whether a user is visiting a screen for the first time.
	/// </summary>
	/// <returns><c>true</c> if this instance is first time on current screen the specified screenType; otherwise, <c>false</c>.</returns>
	public static bool IsFirstTimeOnCurrentScreen(GameScreenType screenType)
	{
		return !saveData.ScreensVisited.Contains(screenType);
	}
	/// <summary>
	/// Logs that a user has visited this screen for the first time.
	/// </summary>
	public static void LogFirstTimeVisitOnCurrentScreen(GameScreenType screenType)
	{
		if (!saveData.ScreensVisited.Contains(screenType))
		{
			saveData.ScreensVisited.Add(screenType);
			SaveUserDataToLocalDisk();
		}
	}
	/// <summary>
	/// Checks whether a user cannot use a powerup.yet.
	/// </summary>
	/// <returns><c>true</c> if this instance can use powerup yet the specified pow; otherwise, <c>false</c>.</returns>
	public static bool IsFirstTimeSeeingPowerup(PowerupType type)
	{
		return !saveData.PowerupsFirstSeen.Contains(type);
	}
	/// <summary>
	/// Logs the that a user can use a powerup now for the first time.
	/// </summary>
	/// <param name="type">Type.</param>
	public static void LogFirstTimeSeeingPowerup(PowerupType type)
	{
		if (!saveData.PowerupsFirstSeen.Contains(type))
		{
			saveData.PowerupsFirstSeen.Add(type);
			SaveUserDataToLocalDisk();
		}
	}

	/// <summary>
	/// Resets the level progress to zero.
	/// </summary>
	public static void ResetScenarioProgress()
	{
		profile.LevelProgress.Clear();
		
		SaveUserData(true);
	}
	
	/// <summary>
	/// Completes the scenario progress.
	/// </summary>
	public static void CompleteScenarioProgress()
	{
		profile.LevelProgress.Clear();
		for (int i = 0; i < ScenarioManager.ScenarioCount; ++i)
		{
			profile.LevelProgress.Add(new LevelData() { Stars = 1, Score = 100, Powerups = "None" });
		}

		SaveUserData(true);
	}
	/// <summary>
	/// If server tells us that we're on an old version of the app, we popup a popup to tell the user they should update. If we're being
	/// forced to update, we force that popup to be a 1-button one.
	/// </summary>
	public static void AskUserToUpdateApp(bool force)
	{
		if(force)
		{
			MessagePopup.Activate(Localization.Get("785"), Localization.Get("786"), 1, AskUserToUpdateAppResponseHandler, Localization.Get("788"));
		}
		else
		{
			MessagePopup.Activate(Localization.Get("785"), Localization.Get("786"), 3, AskUserToUpdateAppResponseHandler, Localization.Get("788"), Localization.Get("789"));
		}
	}
	// ANSWER from the ask user to update shindig.
	private static void AskUserToUpdateAppResponseHandler(MessagePopup.Responses response)
	{
		if(response == MessagePopup.Responses.Ok)
		{
			Application.OpenURL(GameManager.GameUrl);
		}
	}


    /// <summary>
    /// Finds the friend Request currently matching our created criteria, but if we don't have it, we have to create a new one with the given id data.
    /// </summary>
    /// <param name="facebookId">Facebook identifier.</param>
    /// <param name="requestId">Request identifier.</param>
    /// <param name="requestType">Request type.</param>
    /// <param name="itemId">Item identifier.</param>
    public static FriendRequestData GetSentFriendRequest(string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        // Request ID is the only match key. If an ID already exists, the other arguments are
        // ignored and the stored entry is returned as is.
        FriendRequestData matchedRequest = profile.SentFriendRequests.FirstOrDefault(r => r.requestId.Equals(requestId));

        if (matchedRequest == null)
        {
            matchedRequest = new FriendRequestData()
            {
                requestId = requestId,
                facebookId = facebookId,
                requestType = requestType,
                date = DateTime.UtcNow,
                itemId = itemId
            };

            profile.SentFriendRequests.Add(matchedRequest);
        }

        return matchedRequest;
    }
    /// <summary>
    /// Finds the recieved Friend Request. If the request doesn't already exist locally, it is created using the given 
    /// criteria.
    /// </summary>
    /// <param name="facebookId">Facebook identifier.</param>
    /// <param name="requestId">Request identifier.</param>
    /// <param name="requestType">Request type.</param>
    /// <param name="itemId">Item identifier.</param>
    public static FriendRequestData GetReceivedFriendRequest(string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        FriendRequestData matchedRequest = profile.ReceivedFriendRequests.FirstOrDefault(r => r.requestId.Equals(requestId));

        if (matchedRequest == null)
        {
            matchedRequest = new FriendRequestData()
            {
                requestId = requestId,
                facebookId = facebookId,
                requestType = requestType,
                date = DateTime.UtcNow,
                itemId = itemId
            };

            profile.ReceivedFriendRequests.Add(matchedRequest);
        }

        return matchedRequest;
    }
    /// <summary>
    /// Update the remote states to the maximum value between local and remote. We can't fire and forget most of these, so we're storing them
    /// until a player is ready to recieve them.
    /// </summary>
    /// <param name="remoteList">Remote list.</param>
    private static void UpdateFriendRequests(ref List<FriendRequestData> localList, List<FriendRequestData> remoteList)
    {
        // The ref parameter lets a null list on the profile be replaced with an empty one that the
        // profile then keeps.
        if (localList == null)
        {
            localList = new List<FriendRequestData>();
        }

        if (remoteList != null && remoteList.Count > 0)
        {
            for (int i = 0; i < remoteList.Count; ++i)
            {
                if (remoteList[i] == null)
                {
                    continue;
                }

                FriendRequestData localRequest = localList.FirstOrDefault(r => r.requestId.Equals(remoteList[i].requestId));

                // Update if we have this request already.
                if (localRequest != null)
                {
                    // States only move forward: a remote state is applied only if it is greater
                    // than the local one, so an older server snapshot cannot roll back a used
                    // request.
                    if (remoteList[i].state > localRequest.state)
                    {
                        localRequest.state = remoteList[i].state;
                    }
                }
                else // Otherwise add this request to the list.
                {
                    localRequest = new FriendRequestData()
                    {
                        requestId = remoteList[i].requestId,
                        facebookId = remoteList[i].facebookId,
                        requestType = remoteList[i].requestType,
                        date = remoteList[i].date,
                        itemId = remoteList[i].itemId,
                        state = remoteList[i].state
                    };

                    localList.Add(localRequest);
                }
            }
        }
    }
    /// <summary>
    /// Updates the sent friend requests list on this client.
    /// </summary>
    /// <param name="remoteList">Remote list.</param>
    public static void UpdateSentFriendRequests(List<FriendRequestData> remoteList)
    {
        UpdateFriendRequests(ref profile.SentFriendRequests, remoteList);
    }
    /// <summary>
    /// Updates the sent friend requests list on this client.
    /// </summary>
    /// <param name="remote">Remote.</param>
    public static void UpdateSentFriendRequests(FriendRequestData remote)
    {
        if (remote != null)
        {
            UpdateFriendRequests(ref profile.SentFriendRequests, new List<FriendRequestData>() { remote });
        }
    }
    /// <summary>
    /// Updates the received friend requests list on this client.
    /// </summary>
    /// <param name="remoteList">Remote list.</param>
    public static void UpdateReceivedFriendRequests(List<FriendRequestData> remoteList)
    {
        UpdateFriendRequests(ref profile.ReceivedFriendRequests, remoteList);
    }
    /// <summary>
    /// Updates the received friend requests list on this client.
    /// </summary>
    /// <param name="remote">Remote.</param>
    public static void UpdateReceivedFriendRequests(FriendRequestData remote)
    {
        if (remote != null)
        {
            UpdateFriendRequests(ref profile.ReceivedFriendRequests, new List<FriendRequestData>() { remote });
        }
    }
    /// <summary>
    /// Gets the number of free powerups from requests. This should be called as part of every powerup activation check
    /// so that we can use that powerup for free, without the server charging us for it on the other hand. So don't call
    /// this function lightly!
    /// </summary>
    /// <returns>The num free powerups from requests.</returns>
    /// <param name="pow">Pow.</param>
    public static int GetNumFreePowerupsFromRequests(PowerupType pow)
    {
		int ret = 0;
		
        foreach (FriendRequestData req in profile.SentFriendRequests)
        {
            // A sent powerup request that a friend answered, in the Granted state, grants one
            // free use of that powerup. itemId holds the powerup as a byte.
            if (req.requestType == FriendRequestData.RequestTypes.Powerup && req.itemId == (byte)pow && req.state == FriendRequestData.RequestStates.Granted)
            {
                ret++;
            }
        }

        return ret;
    }
	/// <summary>
	/// Determines whether this instance is powerup free from requests the specified pow.
	/// </summary>
	/// <returns><c>true</c> if this instance is powerup free from requests the specified pow; otherwise, <c>false</c>.</returns>
	/// <param name="pow">Pow.</param>
	public static bool IsPowerupFreeFromRequests(PowerupType pow)
	{
		foreach (FriendRequestData req in profile.SentFriendRequests)
		{
			if (req.requestType == FriendRequestData.RequestTypes.Powerup && req.itemId == (byte)pow && req.state == FriendRequestData.RequestStates.Granted)
			{
				return true;
			}
		}

		return false;
	}
    /// <summary>
    /// Bulk action for all the given friend powerups. If one or more were finalized, user data is saved in the process.
    /// </summary>
    public static void FinalizePowerupPurchases()
    {
        PowerupType[] powerups = PowerupManager.PowerupInventory;
        bool shouldSave = false;

        for (int i = 0; i < powerups.Length; ++i)
        {
            // The call comes first so every powerup is finalized; putting shouldSave first would
            // short-circuit after the first true.
            shouldSave = FinalizePowerupPurchase(powerups[i]) || shouldSave;
        }

        if (shouldSave)
        {
            SaveUserData(true);
        }
    }
    /// <summary>
    /// For a given powerup type, if we used it, all friend requests will be updated to consider these powerups as truly used.
    /// </summary>
    private static bool FinalizePowerupPurchase(PowerupType pow)
    {
		// If the purchases are forced to be free, don't finalize anything. Why bother server with dumb requests.
		if (ScenarioManager.GameplaySettings.Powerups.ForceAllToBeFree)
		{
			return false;
		}

        // Here we grab the first request matching the given powerup type that is in the Granted state. Usually there is just one!
        FriendRequestData matchingRequest = profile.SentFriendRequests.FirstOrDefault(
                r => r.requestType == FriendRequestData.RequestTypes.Powerup && r.state == FriendRequestData.RequestStates.Granted && r.itemId == (byte)pow);

        if (matchingRequest != null)
        {
            // Only one request per powerup is consumed per call. The server update is
            // fire-and-forget, and the local state changes even without Facebook data.
            matchingRequest.state = FriendRequestData.RequestStates.Consumed;

            if (FacebookData != null)
            {
                UpdateFriendRequestCommand command = new UpdateFriendRequestCommand() { facebookId = FacebookData.Id, requestId = matchingRequest.requestId };

                WebServiceManager.ExecuteCommand<DtoBase>(
                    command,
                    (response) => { return; },
                    (errorText) => { return; },
                    true);
            }

            return true;
        }

        return false;
    }
	/// <summary>
	/// Asks your facebook friends for a powerup to use.
	/// </summary>
	public static void AskFriendForPowerup(PowerupType pow)
	{
		AnalyticsManager.LogPowerupFriendRequest(pow, ScenarioManager.CurrentScenario != null, ScenarioManager.CurrentScenarioNumber);
		AskFriend(FriendRequestData.RequestTypes.Powerup, (byte)pow);
	}
	/// <summary>
	/// Asks your facebook friends for a life.
	/// </summary>
	public static void AskFriendForLives()
	{
		AnalyticsManager.LogLivesFriendRequest(OverallScenarioProgress);
		AskFriend(FriendRequestData.RequestTypes.Lives, 0);
	}
	// Actual ask from facebook friends routine.
	private static void AskFriend(FriendRequestData.RequestTypes requestType, int itemId)
	{
        // The request type and item are kept in fields because the login prompt callback and
        // invite callbacks take no arguments.
        askFriendRequestType = requestType;
        askFriendItemId = itemId;

        if (IsOnlinePlayer && SocialMediaManager.FacebookHasBeenInitialized)
        {
            AskFriendsSignedInSuccess();
        }
        else
        {
            // The ask continues only if the login prompt invokes the callback. Otherwise nothing
            // is sent.
            ReferenceManager.Object.FacebookLoginPrompt.Show(AskFriendsSignedInSuccess);
            return;
        }
	}
    // Initial ask when user is signed in and we can guarantee all social media data.
    private static void AskFriendsSignedInSuccess()
    {
        List<FacebookUser> friends = SocialMediaManager.FriendsList;

        if (friends == null)
        {
            friends = new List<FacebookUser>();
        }

        // Open up a friend selector for getting some free points!
        SocialMediaManager.AppRequestType reqType = (askFriendRequestType == FriendRequestData.RequestTypes.Lives ? SocialMediaManager.AppRequestType.LifeRequest : SocialMediaManager.AppRequestType.PowerupRequest);
        string title = Localization.Get("510");
        // FacebookData is dereferenced here. Both routes in are expected to leave an online
        // profile with Facebook data.
        string phrase = string.Format(Localization.Get("335"), FacebookData.FullName);

        if (askFriendRequestType == FriendRequestData.RequestTypes.Lives)
        {
            title = Localization.Get("790");
            phrase = string.Format(Localization.Get("799"), FacebookData.FullName);
        }

        // Popup blocker for the duration of the request.
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);
        SocialMediaManager.FacebookInviteSuccess += AskFriendsInviteSuccess;
        SocialMediaManager.FacebookInviteFailure += AskFriendsInviteFailure;
        SocialMediaManager.InviteFriendsWithRequest(title, phrase, reqType, friends.Select(f => f.Id).ToList());
    }
	// Success to ask friends.
	private static void AskFriendsInviteSuccess(IEnumerable<FacebookUser> invited)
	{
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);

        SocialMediaManager.FacebookInviteSuccess -= AskFriendsInviteSuccess;
        SocialMediaManager.FacebookInviteFailure -= AskFriendsInviteFailure;

        List<string> friends = new List<string>();

        // Duplicate invitees are dropped so each Facebook ID is sent once.
        foreach (FacebookUser fbu in invited)
        {
            if (!friends.Contains(fbu.Id))
            {
                friends.Add(fbu.Id);
            }
        }

		if (friends != null && friends.Count > 0)
		{
            FriendRequestCommand command = new FriendRequestCommand()
            {
				name 			= Name,
                fromUserId 		= UserID,
                toFacebookIds 	= friends,
				requestType 	= askFriendRequestType,
				itemId			= askFriendItemId
            };
			
            WebServiceManager.ExecuteCommand<FriendRequestResponse>(
				command,
				(response) => 
				{ 
					if (response.overallStatus == FriendRequestResponse.Status.Successful)
					{
                        if (response.individualStatus != null && response.individualStatus.Count > 0)
						{
                            int infractionNumber = 0;

                            // See if some of the requests went out and others didn't.
							for (int i = 0; i < response.individualStatus.Count; ++i)
							{
                                string infractionName = Localization.Get("815"); // "This friend"
                                // Per-friend statuses are assumed to follow the order of the sent
                                // IDs. Past the end of the list, the generic name is used.
                                if (i < friends.Count && SocialMediaManager.FacebookUserCache != null && SocialMediaManager.FacebookUserCache.ContainsKey(friends[i]))
                                {
                                    infractionName = SocialMediaManager.FacebookUserCache[friends[i]].FirstName;
                                }

								switch (response.individualStatus[i])
								{
									case FriendRequestResponse.Status.Successful:
										AnalyticsManager.LogFriendRequestSucceeded(friends.Count, askFriendRequestType, askFriendItemId);
										// Merging the full response request list on each OK is
										// repeated per friend. This is harmless because merging by
										// request ID never duplicates entries.
										UpdateSentFriendRequests(response.requests);
                                        infractionNumber++;
										break;
									case FriendRequestResponse.Status.TooSoon:
										AnalyticsManager.LogFriendRequestFailed(friends.Count, askFriendRequestType, askFriendItemId);
										MessagePopup.Activate(Localization.Get("790"), string.Format(Localization.Get("793"), infractionName));
										break;
                                    case FriendRequestResponse.Status.OpenRequest:
                                        AnalyticsManager.LogFriendRequestFailed(friends.Count, askFriendRequestType, askFriendItemId);
                                        infractionNumber++;
                                        break;
									default:
										AnalyticsManager.LogFriendRequestFailed(friends.Count, askFriendRequestType, askFriendItemId);
										MessagePopup.Activate(Localization.Get("790"), Localization.Get("792"));
										break;
								}
							}

                            // The counter covers both sent and already-sent friends, so one
                            // confirmation popup appears if any friend ended up with a request.
                            if (infractionNumber > 0)
                            {
                                MessagePopup.Activate(Localization.Get("790"), Localization.Get("791"));
                            }
						}
                        // Completely thwarted.
                        else
                        {
                            MessagePopup.Activate(Localization.Get("790"), Localization.Get("792"));
                        }
					}
					else if (response.overallStatus == FriendRequestResponse.Status.TooSoon || response.overallStatus == FriendRequestResponse.Status.NoUser || response.overallStatus == FriendRequestResponse.Status.EmptyFriendList)
					{
						MessagePopup.Activate(Localization.Get("790"), Localization.Get("792"));
					}
				}, 
				(reason) => 
				{ 
					AnalyticsManager.LogFriendRequestFailed(friends.Count, askFriendRequestType, askFriendItemId);
					Debug.LogWarning("UserData::AskFriendsSubmitted - Command failed: " + reason);
				}, 
				true);
		}
	}
	// Failure to ask friends? Why? Heh, no friends.
	private static void AskFriendsInviteFailure()
	{
		UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);

		SocialMediaManager.FacebookInviteSuccess -= AskFriendsInviteSuccess;
		SocialMediaManager.FacebookInviteFailure -= AskFriendsInviteFailure;
	}

    /// <summary>
    /// For debug purposes, reset the friend request list.
    /// </summary>
    public static void DebugClearFriendRequestSet()
    {
        profile.SentFriendRequests.Clear();
        profile.ReceivedFriendRequests.Clear();
    }
    /// <summary>
    /// Digs into friend request details and dumps them to log.
    /// </summary>
    /// <param name="request">Request.</param>
    private static void DumpFriendRequest(FriendRequestData request)
    {
        Debug.Log("----> Request = " + request.requestId + ", Friend = " + request.facebookId + ", Date = " + request.date.ToString() + ", Type = "
            + request.requestType.ToString() + ", Item = " + request.itemId + ", State = " + request.state.ToString());
    }
    /// <summary>
    /// Debug method for dumping all the friend requests, which isn't very useful without the requests being spoofable in some way and sending to the server
    /// very dangerous thing to do. So we warn about with the debug call here.
    /// </summary>
    public static void DumpFriendRequestsLog()
    {
        Debug.Log("Sent Friend Requests:");
        for (int i = 0; i < profile.SentFriendRequests.Count; ++i)
        {
            DumpFriendRequest(profile.SentFriendRequests[i]);
        }
        Debug.Log(string.Empty);

        Debug.Log("Received Friend Requests:");
        for (int i = 0; i < profile.ReceivedFriendRequests.Count; ++i)
        {
            DumpFriendRequest(profile.ReceivedFriendRequests[i]);
        }
    }

	/// <summary>
	/// Logs just the high score and the powerups used to get that high score.
	/// </summary>
	/// <param name="tableId">Table identifier.</param>
	/// <param name="score">Score.</param>
	/// <param name="powerups">Powerups.</param>
	public static void RecordTableHistory(int tableId, int age, int score, string powerups)
	{
		TableHistory table = profile.TableHistories.FirstOrDefault(h => h.id == tableId);

		// Make sure the table it exists in local data.
		if (table == null)
		{
			table = new TableHistory() { id = tableId, age = age };
			profile.TableHistories.Add(table);
		}

        // A newer age replaces the entry even with a lower score, since scores are per age. In the
        // same age, only a higher score is recorded.
        if (age > table.age || score > table.score)
		{
            table.score = score;
            table.powerups = powerups;
            table.age = age;
			// Negative table IDs are marked synced straight away, so they are never queued for a
			// server sync.
			table.isSynced = tableId < 0 ? true : false; // Invalidate the local table state so we try to sync again right away.

            Debug.Log("UserData::RecordTableHistory - Table " + tableId + ", High Score: " + score);
		}
	}
    /// <summary>
    /// For an age-increase reset, we reset our revorded score on the given table.
    /// </summary>
    public static void ResetSinglePlayerTableHistory(int tableId, int age)
    {
        TableHistory table = profile.TableHistories.FirstOrDefault(h => h.id == tableId);

        // Make sure the table it exists in local data.
        if (table == null)
        {
            table = new TableHistory() { id = tableId, age = age };
            profile.TableHistories.Add(table);
        }

        table.score = 0;
        table.powerups = string.Empty;
        table.age = age;
        // After an age reset, the entry is marked synced because the server resets its own record.
        table.isSynced = true; // We don't have to wrory about syncing, server will do that.
    }
    /// <summary>
    /// Marks the table history previously saved as synced with the server, so that we don't unnecessarily pump the
    /// database every time we hit the table, even when we haven't playe the table.
    /// </summary>
    /// <param name="tableId">Table identifier.</param>
    public static void TableHistorySynced(int tableId)
    {
        TableHistory table = profile.TableHistories.FirstOrDefault(h => h.id == tableId);

        if (table != null)
        {
            table.isSynced = true;
            Debug.Log("UserData::TableHistorySynced - Table " + tableId + " Synced.");
        }
        else
        {
            Debug.LogWarning("UserData::TableHistorySynced - Table getting marked as synced when it doesn't have any history. How'd that happen?");
        }
    }
	/// <summary>
	/// Logs the current table's results to history. Only stores the first <c>k<\c> places, where <c>k<\c> is <see cref="topPlacers">topPlacers.Length<\see>,
    /// and the level of the user's place.
	/// </summary>
	/// <param name="tableId">Table the user played.</param>
    /// <param name="tier">Table level the user achieved.</param>
    /// <param name="place">Level the user placed on.</param>
	/// <param name="numTop">Number of top places to save up to.</param>
	/// <param name="topPlacers">Array of place results.</param>
    public static void RecordTableResultsToHistory(int tableId, int age, int tier, int place, int numTop, int[] topPlacers, int[] topScores, int userScore)
	{
		TableHistory table = profile.TableHistories.FirstOrDefault(h => h.id == tableId);
		
		// Make sure the table it exists in local data.
		if (table == null)
		{
            table = new TableHistory() { id = tableId, age = age };
			profile.TableHistories.Add(table);
		}

		// We just played a game, so this info is unsynced.
		// Log the results.
        table.RecordResults(age, tier, place, numTop, topPlacers, topScores, userScore);

        // Save new data locally.
        SaveUserDataToLocalDisk();
	}
    /// <summary>
    /// Looks at a JSON return for a table's history and see if it is newer. If it is then we need to update this information
    /// locally.
    /// </summary>
    public static void CheckUnsyncedTableHistory(PokerTableResponse table)
    {
        // The table must list the current user. Otherwise nothing is merged and an error is
        // logged.
        PokerTableUserResponse user = table.Users.FirstOrDefault(u => u.UserId.Equals(UserID));

        if (user == null)
        {
            Debug.LogError("UserData::CheckUnsyncedTableHistory - Couldn't find user data on one of the tables: " + table.TableId);
            return;
        }

        TableHistory localTable = profile.TableHistories.FirstOrDefault(h => h.id == table.TableId);

        if (localTable == null)
        {
            localTable = new TableHistory(table);
            localTable.score = user.HighScore;
            localTable.powerups = user.PowerupsUsed;
            localTable.isSynced = true;
            profile.TableHistories.Add(localTable);
        }
        else
        {
            // Unsynced local scores win only for the same or an older server age. A newer server
            // age means the local score belongs to a past age and is ignored.
            if (table.Age <= localTable.age)
            {
                // Just use the max values.
                if (!localTable.isSynced && localTable.score > user.HighScore)
                {
                    // This writes into the response object, so later consumers of the response see
                    // the better local score.
                    user.HighScore = localTable.score;
                    user.PowerupsUsed = localTable.powerups;
                    Debug.Log("UserData::CheckUnsyncedTableHistory - Table " + table.TableId + ": Used local, unsynced scores instead.");
                }
            }
        }
    }
	/// <summary>
	/// Gets complete table history for user from server.
	/// </summary>
	public static void GetTableHistoryFromServer()
	{
        // This is only supposed to happen once on first login, so we have to use a tracking variable on the tables, if we need to play and we don't
        // register local history, then try again in three months.
	    if (profile.SyncTableHistory)
	    {
	        GetTableHistoryCommand command = new GetTableHistoryCommand() { UserId = UserID };

	        WebServiceManager.ExecuteCommand<GetTableHistoryResponse>(command,
	            GetTableHistoryFromServerSuccess,
	            GetTableHistoryFromServerFailure,
	            true);
	    }
	}
	private static void GetTableHistoryFromServerSuccess(GetTableHistoryResponse response)
	{
        if (response.TableHistory != null)
        {
            foreach (GetTableHistoryResponse.TableHistoryData entry in response.TableHistory)
            {
                TableHistory table = profile.TableHistories.FirstOrDefault(h => h.id == entry.TableId);

                // Make sure the table it exists in local data.
                if (table == null)
                {
                    table = new TableHistory() { id = entry.TableId, name = entry.Name, age = entry.Age };
                    profile.TableHistories.Add(table);
                }

                table.RecordServerHistory(entry.Age, entry.Tier, entry.Place, entry.Score);
                Debug.Log("UserData::GetTableHistoryFromServerSuccess - Server Table History Recorded for " + entry.Name);
            }
        }

        // Without local data saved, we don't want this piece to run again.
		profile.SyncTableHistory = false;
		// The save is needed to persist the cleared flag. Without it the fetch would repeat on the
		// next launch.
		SaveUserDataToLocalDisk();
	}
	private static void GetTableHistoryFromServerFailure(string errorText)
	{
		Debug.Log("UserData::GetTableHistoryFromServerFailure - Web Command Failed: " + errorText);
	}
	/// <summary>
	/// Gets total count of places user tables.
	/// </summary>
	/// <returns>The total table placings.</returns>
	public static int GetTotalTablePlacings()
	{
        int ret = 0;

		for (int i = 0; i < TableHistories.Count; ++i)
		{
            for (int j = 0; j < TableHistories[i].results.Count; ++j)
            {
                if (TableHistories[i].results[j].DidLocalUserPlace)
                {
                    ret++;
                }
            }
		}

		return ret;
	}
	/// <summary>
	/// Gets the history of whatever table you want. If you don't have one, this returns null.
	/// </summary>
	/// <returns>The table history.</returns>
	/// <param name="tableId">Table id.</param>
	public static TableHistory GetTableHistory(int tableId)
	{
		for (int i = 0; i < TableHistories.Count; ++i)
		{
			if(TableHistories[i].id == tableId)
			{
				return TableHistories[i];
			}
		}
		
		return null;
	}


	private static void LoadGameDataOnUserDataLoadSuccess()
	{
        GetGeneralGameDataFromServer();	
	}
    private static void GetGeneralGameDataFromServer()
	{
		GetGameDataCommand command = new GetGameDataCommand() { buildNumber = string.Empty };
		
		WebServiceManager.ExecuteCommand<GetGameDataResponse>(command,
			GetGeneralGameDataSuccess,
			GetGeneralGameDataFailure,
			false);
	}
	private static void GetGeneralGameDataSuccess(GetGameDataResponse response)
	{
        ProcessGameData(response);
	}
    private static void ProcessGameData(GetGameDataResponse response)
    {
		FriendRequestCooldownInHours = response.FriendRequestCooldownInHours;
		serverVersion = response.ServerVersion;
		enableBannerAds = response.EnableBannerAds;
		enableInterstitialAds = response.EnableInterstitialAds;
		
		if (EnableBannerAds)
		{
			// Game data arrives only after a user data load, so the banner can be turned on no
			// earlier than this.
			AdManager.TurnOnAd("GameScreenBannerAds"); // There is no better spot to actually toggle this flag. This is pretty late in the game, I'm afraid.
		}
		
		KiipAdManager.AllowKiipAds = response.EnableKiip;
		
		if (response.EnableKiip)
		{
			KiipAdManager.InitializeKiip();
		}
		
		PowerupManager.SetupPowerupsFromServer(response.PowerupData, response.DiscountedPowerups);

        // Positive when the device clock is ahead of the server. The fallback path uses the
        // current time, giving a zero adjustment.
        serverTimeAdjustment = DateTime.UtcNow - response.ServerTime;
		
		ProgressionManager.RequestLivesAmount = response.LivesRequestAmount;
		
		GameManager.MaxTableSize = response.MaxPlayerCountOnTables;
		
		if (GameDataReceived != null)
		{
			GameDataReceived();
		}
    }
	private static void GetGeneralGameDataFailure(string message)
	{
		Debug.Log("UserData::GetGeneralGameDataFailure - Couldn't connect to server to get game data: " + message);
		
        GetGameDataResponse gameData = new GetGameDataResponse();
        gameData.ServerVersion = "NOT CONNECTED";
        gameData.EnableKiip = false;
        gameData.FriendLockCode = -1;
        gameData.PowerupData = new List<GetGameDataResponse.PowData>();
        gameData.DiscountedPowerups = new List<int>();
        gameData.ServerTime = DateTime.UtcNow;
        // Offline fallback keeps whatever ad flags were last received, instead of switching them
        // off.
        gameData.EnableBannerAds = enableBannerAds;
        gameData.EnableInterstitialAds = enableInterstitialAds;
		
		for(int i = 0; i < 2; ++i)
		{
			// The upper bound excludes the last two enum values. Random.Range with ints excludes
			// its maximum, so the two picks come from the first count minus two types and may be
			// equal.
			gameData.DiscountedPowerups.Add(UnityEngine.Random.Range(0, Enum.GetNames(typeof(PowerupType)).Length - 2)); // NOTE: We cannot offer discounts of VISION_ORB or FRIEND_TOKEN, so we're subtracting two entries.
		}
		
		gameData.FriendLockedPowerup = 16;
		
        ProcessGameData(gameData);
	}


    // Sometimes the Facebook SDK never calls back with success or failure, so we have to have this backup mechanism.
    private static IEnumerator FacebookTimeoutWatcher(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        // The cancel is issued only if initialization is still running, so a login that already
        // finished is left alone.
        if (SocialMediaManager.FacebookIsBeingInitialized)
        {
            SocialMediaManager.CancelInitializeFacebook();
        }
    }
	// Logging in success!
    private static void FacebookLoginSuccessHandler()
    {
        SocialMediaManager.FacebookLoginSuccess -= FacebookLoginSuccessHandler;
        SocialMediaManager.FacebookLoginFailure -= FacebookLoginFailureHandler;

        CreateOrRetrieveUser();
    }
	// Logging in failure.
    private static void FacebookLoginFailureHandler(string error)
    {
        SocialMediaManager.FacebookLoginSuccess -= FacebookLoginSuccessHandler;
        SocialMediaManager.FacebookLoginFailure -= FacebookLoginFailureHandler;

        if (popupOnFail)
        {
            MessagePopup.Activate(Localization.Get("288"), Localization.Get("375"));
        }

        OnUserDataLoadFailure();
    }
    private static void CreateOrRetrieveUser()
    {
        // Setup a command to create a user if it doesn't exist and retrieve the user's values.
        CreateOrRetrieveUserCommand command = new CreateOrRetrieveUserCommand() {FacebookId = SocialMediaManager.MyFacebookProfile.Id, Version = "SAGA_MODE_2.1"};
        
        WebServiceManager.ExecuteCommand<RetrieveUserResponse>(command, 
            CreateOrRetrieveUserSuccessHandler, 
            CreateOrRetrieveUserFailureHandler,
			false);
    }
    private static void CreateOrRetrieveUserSuccessHandler(RetrieveUserResponse response)
    {
		// A null response is routed through the failure path so the load-failure event still fires
		// and listeners waiting on the load are released.
		if (response == null)
		{
			Debug.LogWarning("UserData::CreateOrRetrieveUserSuccessHandler - Web response is null, how did that happen?");
		    CreateOrRetrieveUserFailureHandler("Unable to communicate with the server.");
			return;
		}

		UserNeedsToUpdate = response.UpgradeNecessary;
		
		if(UserNeedsToUpdate)
		{
			AskUserToUpdateApp(false);
		}
		
		// Despite the name, this is true when the local sync number is ahead of the server's and
		// the profile was already online. In that case the local copy is pushed up instead of
		// being overwritten by server values.
		bool onlineIsFresher = SyncNumber > response.SyncNumber && IsOnlinePlayer;
        bool didChangePlayer = false;
        int beforeUserId = UserID;
		bool didFind = false;
		
		// See if we can find the profile locally. If we already have the profile locally, update the data, otherwise set the data to server values and
		// create a new profile.
		for(int i = 0; i < SaveData.Profiles.Count; ++i)
		{
			if(SaveData.Profiles[i].UserId == response.ID)
			{
				SaveData.Profiles[i].FacebookData = SocialMediaManager.MyFacebookProfile;
				ActiveProfile = i;
				didFind = true;
				break;
			}
		}

		if (!didFind)
		{
            // A brand-new server account on a device that has never been online adopts the current
            // local profile under the new ID. That keeps offline progress and incentive state.
            if (response.IsNewUser && !IsOnlinePlayer)
            {
                // If this is the first time logging in, but we already have local data, we want to use that
                // data as the login. This also means that the incentive player stuff is preserved.
                SaveData.Profiles.Add(new ProfileData(response.ID, profile));
            }
            else
            {
                // Otherwise we want a fresh set of data from the server, including using the incentives all up.
                SaveData.Profiles.Add(new ProfileData() { UserId = response.ID, FacebookData = SocialMediaManager.MyFacebookProfile, IncentivesUsed = IncentivesUsed });
                didChangePlayer = true;
            }

			// The new profile is always appended, so it sits at the last index. Setting
			// ActiveProfile fires OnProfileChanged when the index differs.
			ActiveProfile = SaveData.Profiles.Count - 1;
		}

        // Marked synced before the branch below, because either branch leaves local and server in
        // agreement: one by pushing, the other by pulling.
        IsSynced = true; // If we're here, we know local copy matches the server.

        // New users need to save their data to the server.
        if (response.IsNewUser || onlineIsFresher)
        {
            SaveUserDataToServer();
        }
        else
        {
            HighScore = response.HighScore;
            PowerupsUsedString = response.PowerupsUsed;
            // The unsynced local chip delta is added on top of the server balance so coins earned
            // or spent offline are not lost. Example: server 500 plus a local delta of -30 gives
            // 470. Setting Chips here adds to the delta again, which is why it is zeroed further
            // down.
            Chips = response.NumberOfCoins + ChipDeltaSinceLastSync; // Make sure to leave delta in.
            Alias = response.Alias;
            LeaderboardRank = response.LeaderboardRank;
			// Lives follow the same rule as chips: server value plus the local unsynced delta,
			// with the delta reset to zero once the merge is done.
			Lives = response.Lives + LifeDeltaSinceLastSync;

			// We want to take the max of all the histories for scenarios, since we could have saved progress which failed to sync when
			// we last exited.
			if (response.LevelProgress != null && response.LevelProgress.Count > 0)
			{
				// Per-scenario merge keeps the maximum of stars and of score separately. Powerups
				// always travel with the score they belong to. Server entries beyond the local
				// count are appended.
				for(int i = 0; i < response.LevelProgress.Count; ++i)
				{
					if (i < profile.LevelProgress.Count)
					{
						if(response.LevelProgress[i].Stars > profile.LevelProgress[i].Stars)
						{
							profile.LevelProgress[i].Stars = response.LevelProgress[i].Stars;
						}
						
						if(response.LevelProgress[i].Score > profile.LevelProgress[i].Score)
						{
							profile.LevelProgress[i].Score = response.LevelProgress[i].Score;
							profile.LevelProgress[i].Powerups = response.LevelProgress[i].Powerups;
						}
					}
					else
					{
						profile.LevelProgress.Add(new LevelData() { Stars = response.LevelProgress[i].Stars, Score = response.LevelProgress[i].Score, Powerups = response.LevelProgress[i].Powerups });
					}
				}
			}

            // If this is a new profile change, don't let them have any incentives.
            if (didChangePlayer)
            {
                // The maximum uint marks every incentive as used, so a switched-in account cannot
                // claim device-level incentives again.
                IncentivesUsed = uint.MaxValue;

                // Turn off main menu screen powerups currently.
                FirstPressIncentiveScript script = ScreenManager.MainMenuScreen.gameObject.GetComponentInChildren<FirstPressIncentiveScript>();

                if (script != null)
                {
                    script.TurnOffAllIncentives();
                }

                // Turn off screens visited.
                saveData.ScreensVisited.AddRange((GameScreenType[])Enum.GetValues(typeof(GameScreenType)));
            }

            UpdateSentFriendRequests(response.sentRequests);
            UpdateReceivedFriendRequests(response.receivedRequests);

			// FacebookData is dereferenced without a null check. It relies on the profile having
			// Facebook data after the lookup or creation above: a found profile gets it assigned
			// at 1712, and a freshly created one gets it at 1730. A profile adopted at 1725 only
			// carries whatever the copied profile held.
			FacebookData.HasPlayed = true;
			// Both deltas must be cleared after the merge. The Chips and Lives setters above added
			// their own change to the deltas, and leaving them would count that change twice on
			// the next sync.
			ChipDeltaSinceLastSync = 0;
			LifeDeltaSinceLastSync = 0;
        }

        // Compared by user ID before and after the retrieve, not by profile index. Adopting local
        // data under a new ID therefore also counts as a change.
        DidChangePlayerOnLastRetrieve = !(beforeUserId == UserID);

		// Event triggering success.
		if (UserRetrievedFromServer != null)
		{
			UserRetrievedFromServer();
		}

        // Local save happens after the retrieved event, so listeners that modify data during the
        // event are captured.
        SaveUserDataToLocalDisk();

        // Load success is reported only after user tables come back. A table failure turns the
        // whole load into a failure even though the profile was already merged.
        RetrieveUserTables();

        // Get our table histories from the server.
        GetTableHistoryFromServer();
    }
    private static void CreateOrRetrieveUserFailureHandler(string errMsg)
    {
        Debug.Log("CreateOrRetrieveUser web command failed.");

        // Clean up the Facebook login so the user can play the offline mode.
        if (FacebookData == null || SocialMediaManager.MyFacebookProfile.Id != FacebookData.Id)
        {
            SocialMediaManager.SignOutOfFacebook();
        }

        if (popupOnFail)
        {
            MessagePopup.Activate(Localization.Get("288"), Localization.Get("342"));
        }
        OnUserDataLoadFailure();
    }
    private static void RetrieveUserTables()
    {
        TableManager.UpdateUserTablesSuccess += RetrieveUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure += RetrieveUserTablesFailureHandler;

        TableManager.RetrieveUserTables();
    }
    private static void RetrieveUserTablesSuccessHandler()
    {
        TableManager.UpdateUserTablesSuccess -= RetrieveUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure -= RetrieveUserTablesFailureHandler;

		ServerConnectionEstablished = true;

		OnUserDataLoadSuccess();
    }
    private static void RetrieveUserTablesFailureHandler()
    {
        TableManager.UpdateUserTablesSuccess -= RetrieveUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure -= RetrieveUserTablesFailureHandler;

        OnUserDataLoadFailure();
    }

    private static void SaveUserDataToServer()
    {
        SaveUserCommand command = new SaveUserCommand()
        {
            Id = profile.UserId,
            HighScore = HighScore,
            NumberOfCoins = Chips,
            PowerupsUsed = PowerupsUsedString,
            Level = PlayerLevel,
            Language = Application.systemLanguage.ToString(),
            CoinsBought = CoinsBought,
            CoinsSpent = CoinsSpent,
			DoneChallengesAtCurrentTier = "none",	// These aren't used in saga mode, but they are here in case life mode wants them. Keep the parameter names blank so they are ignored.
			Lives = Lives,
			Version = "SAGA_MODE_2.1" // Legacy value, for server-side save file checking. This server-side save data is mostly obsolete and unused now, but still here in case we need it in the future.
        };

        WebServiceManager.ExecuteCommand<SaveUserResponse>(command, SaveUserDataToServerSuccessHandler, SaveUserDataToServerFailureHandler, false);
    }
    private static void SaveUserDataToServerSuccessHandler(SaveUserResponse response)
    {
		UserNeedsToUpdate = response.UpgradeNecessary;
        // The server-issued sync number is what CreateOrRetrieveUserSuccessHandler compares
        // against to decide which side is fresher.
        SyncNumber = response.SyncNumber;
		LeaderboardRank = response.LeaderboardRank;
        // The server now holds the absolute balance, so the pending delta must not be applied
        // again.
        ChipDeltaSinceLastSync = 0; // Always trust server value for updates, because they take priority over this spotty client.
        LifeDeltaSinceLastSync = 0; // Always trust server value for updates, because they take priority over this spotty client.
        IsSynced = true;

        SaveUserDataToLocalDisk();

        OnUserDataSaveSuccess();

        Debug.Log("UserData saved to server, Sync Number: " + SyncNumber);
    }
    private static void SaveUserDataToServerFailureHandler(string errMsg)
    {
        Debug.Log("SaveUserCommand web command failed.");

        // A failed server save marks the profile unsynced and still keeps the data on disk. The
        // deltas are kept for the next retrieve.
        IsSynced = false;
		SaveUserDataToLocalDisk();
        OnUserDataSaveFailure();
    }
	/// <summary>
	/// Saves the scenario progress on current profile to the server.
	/// </summary>
	private static void SaveLevelProgressToServer()
	{
		// Don't bother with test accounts or users that haven't logged in before.
		if(IsOnlinePlayer)
		{
			SaveUserLevelProgressCommand command = new SaveUserLevelProgressCommand()
			{
				Id = profile.UserId,
				LevelProgress = profile.LevelProgress.ToList()
			};
			
			WebServiceManager.ExecuteCommand<DtoBase>(command, SaveLevelProgressToServerSuccessHandler, SaveLevelProgressToServerFailureHandler, true);	
		}
	}
	private static void SaveLevelProgressToServerSuccessHandler(DtoBase response)
	{
		Debug.Log("UserData::SaveLevelProgressToServerSuccessHandler - Saving level progress a success.");
	}
	private static void SaveLevelProgressToServerFailureHandler(string errMsg)
	{
		Debug.LogWarning("UserData::SaveLevelProgressToServerFailureHandler - Saving level progress a failure: " + errMsg);
	}


    private static void OnUserDataLoadStarted()
    {
        IsUserDataLoading = true;

        if (UserDataLoadStarted != null)
        {
            UserDataLoadStarted();
        }
    }
	private static void OnUserDataDownloading()
	{
		IsUserDataDownloading = true;

		if (UserDataDownloading != null)
		{
			UserDataDownloading();
		}
	}
    private static void OnUserDataLoadSuccess()
    {
        IsUserDataLoading = false;
        // Success also clears the downloading flag, since the online path sets it in
        // LinkFacebookAccount.
        IsUserDataDownloading = false;
        IsUserDataLoaded = true;
        
		if (UserDataLoadSuccess != null)
        {
            UserDataLoadSuccess();
        }
    }
    private static void OnUserDataLoadFailure()
    {
        IsUserDataLoading = false;
        IsUserDataDownloading = false;

        if (UserDataLoadFailure != null)
        {
            UserDataLoadFailure();
        }
    }
    private static void OnUserDataSaveStarted()
    {
        IsUserDataSaving = true;

        if (UserDataSaveStarted != null)
        {
            UserDataSaveStarted();
        }
    }
    private static void OnUserDataSaveSuccess()
    {
        IsUserDataSaving = false;

        if (UserDataSaveSuccess != null)
        {
            UserDataSaveSuccess();
        }
    }
    private static void OnUserDataSaveFailure()
    {
        IsUserDataSaving = false;

        if (UserDataSaveFailure != null)
        {
            UserDataSaveFailure();
        }
    }
    private static void OnUserDataUnloaded()
    {
        IsUserDataLoaded = false;

        if (UserDataUnloaded != null)
        {
            UserDataUnloaded();
        }
    }
	/// <summary>
	/// User home toggling amongst various profiles. Usually just need to reload menus.
	/// </summary>
	/// <param name="oldProfile">Old profile.</param>
	private static void OnProfileChanged(int oldProfile)
	{
		// This version stamp is written on every profile change, before listeners run and before
		// the save below.
		profile.LastPlayedVersion = "Vers. 3 - 7-18-2014";
        // Rank belongs to the previous account. -1 is the same value the field starts with before
        // any rank is known.
        LeaderboardRank = -1; // Otherwise we show a CachedLeaderboardRank which doesn't belong to this account, but not the log in. We'll just wait and load it again.
        // The connection flag is re-established only in RetrieveUserTablesSuccessHandler, after
        // this profile's tables are loaded.
        ServerConnectionEstablished = false; // Will be left false until we know we have just retrieved this profiles data.
		RequestedPowerupUnlocks.Clear(); // No more old requests.
        TableManager.RebuildTableIDMap();

		if(ProfileChanged != null)
		{
			ProfileChanged();
		}

		// Saving at the end persists the new active index. During first load from disk this also
		// writes the freshly read or newly created data back to PlayerPrefs.
		SaveUserDataToLocalDisk();
	}


    /// <summary>
    /// Searches PlayerPrefs for an existing SaveFile to retrieve the User data from. If the file isn't found, then it uses the default SaveData properties.
    /// </summary>
    private static void LoadUserDataFromDisk()
    {
		// A missing key and an empty stored string are both treated as a first launch on this
		// device.
		if (PlayerPrefs.HasKey(SaveFilePlayerPrefsKey) && !string.IsNullOrEmpty(PlayerPrefs.GetString(SaveFilePlayerPrefsKey)))
        {
            SaveData = GetSaveDataFromPlayerPrefs();
			IsAbsoluteNewPlayer = false;
			
			// If there was a failure to retrieve this data, then we need to use a new save file!
			if (SaveData == null)
			{
				Debug.LogWarning("UserData::LoadUserDataFromDisk - Error loading save data from disk. Will have to use new data. How did this happen?");
				SaveData = new SaveData();
				// Split test is set up only for newly created saves. Loaded saves keep their
				// stored assignment.
				SaveData.InitSplitTest();
			}
        }
        else
        {
            // Start a new save file
            SaveData = new SaveData();
			SaveData.InitSplitTest();
			IsAbsoluteNewPlayer = true;
        }
    }
    /// <summary>
    /// Serializes and saves the SaveData to the player preferences file on the local machine.
    /// </summary>
    private static void SaveUserDataToLocalDisk()
    {
        string saveDataJSON = SerializeSaveData(SaveData);
        PlayerPrefs.SetString(SaveFilePlayerPrefsKey, saveDataJSON);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Reads a JSON string from PlayerPrefs and attempts to convert it to a SaveData object.
    /// </summary>
    /// <returns>A SaveData object if the file can be deserialized, or null if it cannot</returns>
    private static SaveData GetSaveDataFromPlayerPrefs()
    {
        string savedDataJSON = PlayerPrefs.GetString(SaveFilePlayerPrefsKey);

        // The as cast gives null instead of throwing when the result is not a SaveData. Exceptions
        // from a malformed string are not caught here.
        return JsonReader.Deserialize(savedDataJSON, typeof(SaveData)) as SaveData;
    }
    /// <summary>
    /// Attempts to serialize SaveData to a JSON string.
    /// </summary>
    /// <param name="saveData">Save data to serialize.</param>
    /// <returns>Serialized JSON string</returns>
    private static string SerializeSaveData(SaveData saveData)
    {
        return JsonWriter.Serialize(saveData);
    }
}
