using UnityEngine;
using System;
using System.Collections.Generic;

using BradaNo.SwapDrop.Web.Contracts;

using P31RestKit;

/// <summary>
/// Logs events to the appropriate analytics platforms
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Per-view revenue estimates are passed to Adjust as they are, with no scaling. Purchases are
	/// scaled by 100 instead.
	/// </summary>
	private static double chartboostEstimatedRevenuePerView = 0.0015;
	private static double adColonyEstimatedRevenuePerView = 0.0043;
	private static double flurryVideoEstimatedRevenuePerView = 0.0047;
	
	private string FLURRY_API = "YOUR_FLURRY_API_KEY";

	public bool initializeAds;

	/// <summary>
	/// Static, so the setting is shared by every instance and every static Log method. It is read
	/// on each call, so changing it takes effect on the next event.
	/// </summary>
	private static bool analyticsEnabled = true; //Should analytics be logged to flurry?
	/// <summary>
	/// Passed to FlurryAndroid.setLogEnabled only when a session starts, so changing it later has
	/// no effect until the next StartFlurrySession.
	/// </summary>
	private static bool logAnalyticsEventsToAndroidLogFile = false;
	
	/// <summary>
	/// These dictionaries are static and reused by every call of their method. Keys are overwritten
	/// but never removed, so a key set by an earlier call stays in later events until it is written
	/// again.
	/// </summary>
	private static Dictionary<string, string> specialCardParams = new Dictionary<string, string>();
	private static Dictionary<string, string> matchClearedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> usedPowerupParams = new Dictionary<string, string>();
	private static Dictionary<string, string> gameEndedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> powerupBoughtParams = new Dictionary<string, string>();
	private static Dictionary<string, string> challengeCompletedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> addChipsClickedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> chipsPurchasedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> tableCreatedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> tablePlayedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> facebookShareParams = new Dictionary<string, string>();
	private static Dictionary<string, string> invitePlayersParams = new Dictionary<string, string>();
	private static Dictionary<string, string> timeOverParams = new Dictionary<string, string>();
	private static Dictionary<string, string> timeExtendedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> levelUpParams = new Dictionary<string, string>();
	private static Dictionary<string, string> lockRequestSentParams = new Dictionary<string, string>();
	private static Dictionary<string, string> watchAddForCoinsParams = new Dictionary<string, string>();
	private static Dictionary<string, string> adColonyCompleteParams = new Dictionary<string, string>();
	private static Dictionary<string, string> finalDrawParams = new Dictionary<string, string>();
	private static Dictionary<string, string> facebookLoginParams = new Dictionary<string, string>();
	private static Dictionary<string, string> adColonyUnavailableParams = new Dictionary<string, string>();
	private static Dictionary<string, string> scenarioEndedParams = new Dictionary<string, string>();
	private static Dictionary<string, string> notEnoughChipsParams = new Dictionary<string, string>();
	private static Dictionary<string, string> beatScenarioScoreParams = new Dictionary<string, string>();
	private static Dictionary<string, string> flurryCompleteParams = new Dictionary<string, string>();
	
	
	/// <summary>
	/// Shared by LogTutorialEventReached and LogTutorialPopupReached. Each event therefore also
	/// carries the keys last written by the other method, such as "State" or "Number_Of_Games".
	/// </summary>
	private static Dictionary<string, string> tutorialAnalyticsParams = new Dictionary<string, string>();

	//** LIFETIME OF CLASS **//

	/// <summary>
	/// Called when the object is initialized
	/// </summary>
	void Awake()
	{
		// The session is started and the log hook is attached only if analytics was enabled at
		// Awake. Enabling it later starts no session here until the app resumes.
		if (analyticsEnabled)
		{
			StartFlurrySession();
			
			// Subscribing here must be matched by the unsubscribe in OnDestroy. Otherwise the
			// event keeps a reference to this destroyed component.
			LogManager.LogCallback += HandleLog;
		}

	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	void OnDestroy()
	{
		// Runs even when analytics was off at Awake. Removing a handler that was never added has
		// no effect on a C# event.
		LogManager.LogCallback -= HandleLog;
	}

	/// <summary>
	/// Called when app is resumed or paused
	/// </summary>
	/// <param name="pauseStatus">If set to <c>true</c> app is paused.</param>
	void OnApplicationPause(bool pauseStatus)
	{
		// Every pause ends the Flurry session and every resume starts a new one with the same key
		// and ad settings used in StartFlurrySession. The two branches must keep matching
		// arguments.
		if (analyticsEnabled)
		{
			if(pauseStatus)
			{
				FlurryAndroid.onEndSession();
			}
			else
			{
				// Unlike StartFlurrySession, this does not call setLogEnabled again, so the log
				// setting from the first start is kept.
				FlurryAndroid.onStartSession(FLURRY_API, initializeAds, AdManager.EnableTestAds);
			}
		}
	}

	/// <summary>
	/// Called when the application is quit.
	/// </summary>
	void OnApplicationQuit()
	{
		if (analyticsEnabled)
		{
			// The session is ended only if analytics is still enabled at quit. Turning it off
			// mid-run skips this call.
			FlurryAndroid.onEndSession();
		}
	}
	
	/// <summary>
	/// Activates/Deactivates sharing with Flurry.
	/// </summary>
	/// <param name="setting">Setting.</param>
	public static void ActivateSharing(bool setting)
	{
		// Changes the global switch for every Log method and for error reporting in HandleLog.
		AnalyticsManager.analyticsEnabled = setting;
	}
	
	/// <summary>
	/// Determines whether sharing is active.
	/// </summary>
	/// <returns><c>true</c> if this instance is sharing active; otherwise, <c>false</c>.</returns>
	public static bool IsSharingActive()
	{
		return analyticsEnabled;
	}
	
	/// <summary>
	/// Logs the split testing info.
	/// </summary>
	public static void LogSplitTestInfo(int startCoins, bool autoPauseChalPopup,
		bool allowInterstitialsInTutorial, bool enableBannerAds, bool enableInterstitialAds)
	{
		// The event goes to Flurry only when enabled, but the Debug.Log below runs either way, so
		// the split values always reach the Unity log.
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			// Values are sent as strings. A bool becomes "True" or "False" through ToString.
			dict["StartCurrency"] = startCoins.ToString();
			dict["AutoPauseChalPopup"] = autoPauseChalPopup.ToString();
			dict["AllowInterstitialsInTutorial"] = allowInterstitialsInTutorial.ToString();
			dict["EnableBannerAds"] = enableBannerAds.ToString();
			dict["EnableInterstitialAds"] = enableInterstitialAds.ToString();
			AnalyticsManager.LogFlurryEvent("Split_Testing_Info", dict);
		}
		
		Debug.Log("AnalyticsManager::LogSplitTestInfo - Start Coins = " + startCoins.ToString() +
		          ", Auto Pause Chal Popup = " + autoPauseChalPopup.ToString() +
		          ", Allow Interstitials in Tutorial = " + allowInterstitialsInTutorial.ToString() +
		          ", Enable Ads = " + enableBannerAds.ToString() +
		          ", Enable Interstitial Ads = " + enableInterstitialAds.ToString());
	}

	/// <summary>
	/// Log game start
	/// </summary>
	/// <param name="mode">GameMode</param>
	public static void LogPlay(GameModes mode)
	{
		if (analyticsEnabled)
		{
		    // Only the three table modes are logged. Any other GameModes value falls to default
		    // and sends nothing.
		    switch (mode)
		    {
		    	case GameModes.SPTable:
		            AnalyticsManager.LogFlurryEvent("SinglePlayerTable_Game_Started");
		            break;
		    	case GameModes.MPTable:
		            AnalyticsManager.LogFlurryEvent("MultiPlayerTable_Game_Started");
		            break;
		    	case GameModes.MPPublicTable:
		            AnalyticsManager.LogFlurryEvent("MultiPlayerTable_Public_Game_Started");
		            break;
		    	default:
		    		break;
		    }
		}
	}

	/// <summary>
	/// (DEPRECATED) Log when they player clicks on the 'Play Solo' button
	/// </summary>
	public static void LogPlaySoloClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Play_Solo_Clicked");
		}
	}

	/// <summary>
	/// (DEPRECATED) Logs when they player clicks on the 'Play Multiplayer' button
	/// </summary>
	public static void LogPlayMultiClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Play_Multi_Clicked");
		}
	}

	/// <summary>
	/// Logs clicking on the level icon to start the gameplay.
	/// </summary>
	public static void LogLevelClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
		    dict["Level"] = level.ToString();
		    AnalyticsManager.LogFlurryEvent("Level_Clicked", dict);
		}
	}
	
	/// <summary>
	/// Logs auto starting gameplay on level selection scren
	/// </summary>
	/// <param name="level">Level.</param>
	public static void LogLevelAutoSelected(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
		    dict["Level"] = level.ToString();
		    AnalyticsManager.LogFlurryEvent("Level_Auto_Selected", dict);
		}
	}

	/// <summary>
	/// (DEPRECATED) Logs hitting the back button on the powerup screen
	/// </summary>
	/// <param name="level">Level.</param>
	public static void LogPowerupScreenBackClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
		    dict["Level"] = level.ToString();
		    AnalyticsManager.LogFlurryEvent("PowerupScreenBack_Clicked", dict);
		}
	}

	/// <summary>
	/// (DEPRECATED) Logs hitting the play button on the powerup screen
	/// </summary>
	public static void LogPowerupScreenPlayClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
		    dict["Level"] = level.ToString();
		    AnalyticsManager.LogFlurryEvent("PowerupScreenPlay_Clicked", dict);
		}
	}

	/// <summary>
	/// (DEPRECATED) Logs hitting the play button on the challenge popup
	/// </summary>
	public static void LogChallengePopupPlayClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
		    dict["Level"] = level.ToString();
		    AnalyticsManager.LogFlurryEvent("ChallengePopupPlay_Clicked", dict);
		}
	}

	/// <summary>
	/// Log when someone clicks on the leaderboards button
	/// </summary>
	public static void LogLeaderboardsClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Leaderboards_Clicked");
		}
	}
	
	/// <summary>
	/// Log when someone clicks on the connect to facebook button
	/// </summary>
	public static void LogConnectToFacebookClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Connect_to_Facebook_Clicked");
		}
	}

	/// <summary>
	/// Logs when someone clicks on the awards button
	/// </summary>
	public static void LogAwardsClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("View_Awards_Clicked");
		}
	}

	/// <summary>
	/// Logs when someone hits the pause button in the game
	/// </summary>
	public static void LogPauseClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Pause_Clicked");
		}
	}

	/// <summary>
	/// Logs when someone goes to the challenge page
	/// </summary>
	public static void LogChallengesClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Connect_to_Facebook_Clicked");
		}
	}

	/// <summary>
	/// Logs when sound is toggled
	/// </summary>
	public static void LogSoundClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Sound_Clicked");
		}
	}

	/// <summary>
	/// Logs when opening the How to Play screen
	/// </summary>
	public static void LogHowToPlayClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("How_to_Play_Clicked");
		}
	}

	/// <summary>
	/// Logs opening the poker hands screen
	/// </summary>
	public static void LogPokerHandsClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Poker_Hands_Clicked");
		}
	}

	/// <summary>
	/// Logs pressing the 'Quit' button
	/// </summary>
	public static void LogQuitClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Quit_Clicked");
		}
	}

	/// <summary>
	/// Log when 'Restart Game' button is clicked.
	/// </summary>
	public static void LogRestartGameClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Restart_Game_Clicked");
		}
	}

	/// <summary>
	/// Log when 'View Challenges' button is clicked.
	/// </summary>
	public static void LogViewChallengesClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("View_Challenges_Clicked");
		}
	}

	/// <summary>
	/// notificationType is stored as given. A null value goes into the dictionary, since Dictionary
	/// allows null values.
	/// </summary>
	public static void LogApplicationOpenedFromPushNotification(string notificationType)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Notification_Type"] = notificationType;
			AnalyticsManager.LogFlurryEvent("Application_Opened_From_Push_Notification", dict);
		}
	}

	public static void LogApplicationOpenedFromFacebookRequest(string requestType)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Request_Type"] = requestType;
			AnalyticsManager.LogFlurryEvent("Application_Opened_From_Facebook_Request", dict);
		}
	}

	/// <summary>
	/// Logs when you press the 'Rate Now!' button
	/// </summary>
	/// <param name="level">Level.</param>
	public static void RateNowButtonClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Level"] = level.ToString();
			AnalyticsManager.LogFlurryEvent("Rate_Now_Button_Click", dict);
		}
	}

	/// <summary>
	/// Logs when you press the 'Never' button
	/// </summary>
	/// <param name="level">Level.</param>
	public static void NeverRateButtonClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Level"] = level.ToString();
			AnalyticsManager.LogFlurryEvent("Never_Rate_Button_Click", dict);
		}
	}

	/// <summary>
	/// Logs when you press 'Rate Later' button.
	/// </summary>
	/// <param name="level">Level.</param>
	public static void RateLaterButtonClicked(int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Level"] = level.ToString();
			AnalyticsManager.LogFlurryEvent("Rate_Later_Button_Click", dict);
		}
	}

	/// <summary>
	/// Logs when the rate us popup is shown
	/// </summary>
	public static void RateUsPopupShown()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Rate_Popup_Shown");
		}
	}
	
	/// <summary>
	/// Log when someone logs out
	/// </summary>
	public static void LogLogout()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("User_Logged_Out");
		}
	}

	/// <summary>
	/// Logs when a scenario is started
	/// </summary>
	/// <param name="scenarioIndex">Scenario index</param>
	public static void LogScenarioStarted(int scenarioIndex)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Scenario"] = scenarioIndex.ToString();
			AnalyticsManager.LogFlurryEvent("ScenarioStarted", dict);
		}
	}
	
	/// <summary>
	/// Log a scenario is passed
	/// </summary>
	/// <param name="scenarioIndex">Scenario index</param>
	public static void LogScenarioComplete(int scenarioIndex, int attempts, int attemptsBeforePassing,
		int challengePercentComplete, int numScoreGoalsPassed, string powerups, bool isFirstTimePass)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Attempts"] = attempts.ToString();
			dict["Attempts_Before_Passing"] = attemptsBeforePassing.ToString();
			dict["Challenge_Percent_Complete"] = challengePercentComplete.ToString();
			dict["Num_Score_Goals_Passed"] = numScoreGoalsPassed.ToString();
			// powerups is passed through unchanged and may be null or empty.
			dict["Powerups"] = powerups;
			dict["First_Time_Pass"] = isFirstTimePass.ToString();
			
			// The scenario index becomes part of the event name, padded to three digits. For
			// example, 7 gives "Scenario_007_Complete" and 1234 gives "Scenario_1234_Complete".
			// Each scenario is therefore a separate Flurry event.
			AnalyticsManager.LogFlurryEvent(string.Format("Scenario_{0:D3}_Complete", scenarioIndex), dict);
		}
	}
	
	/// <summary>
	/// Logs when the user is out of lives
	/// </summary>
	public static void LogOutOfLives()
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			// Reads the scenario number at the moment of the call, not when the popup was opened.
			dict["Scenario"] = ScenarioManager.CurrentScenarioNumber.ToString();
			AnalyticsManager.LogFlurryEvent("User_Out_of_Lives", dict);
		}
	}
	
	/// <summary>
	/// Logs when the out of lives popup is activated at the end of a scenario
	/// </summary>
	public static void LogOutOfLivesPopupActivated()
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Scenario"] = ScenarioManager.CurrentScenarioNumber.ToString();
			AnalyticsManager.LogFlurryEvent("Out_of_Lives_Popup_Activated", dict);
		}
	}

	/// <summary>
	/// If someone uses the dialog to go to the store, which is where they can purchase more lives
	/// </summary>
	public static void LogUserWentToStoreFromOutOfLivesPopup()
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Scenario"] = ScenarioManager.CurrentScenarioNumber.ToString();
			AnalyticsManager.LogFlurryEvent("User_Went_To_Store_From_Out_of_Lives_Popup", dict);
		}
	}
	
	/// <summary>
	/// Called when someone signs into facebook
	/// </summary>
	/// <param name="userLevel">User level</param>
	public static void LogFacebookLogin(int userLevel)
	{
		if (analyticsEnabled)
		{	
			// The same dictionary is sent to both Flurry and Facebook, so both get identical
			// parameters.
			facebookLoginParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Facebook_Login", facebookLoginParams);
			FacebookInterface.LogAppEvent("Facebook_Login", facebookLoginParams);
			// Adjust receives only the event token, not the parameters.
			Adjust.trackEvent("y3nvcv");
		}
	}
    
	/// <summary>
	/// Logs when a table is created
	/// </summary>
	/// <param name="totalFriendsInvited">Total friends invited.</param>
	/// <param name="numSwapDropPlayers">Swap drop players.</param>
	/// <param name="noobs">Noobs.</param>
	/// <param name="userLevel">User level</param>
	public static void LogTableCreated(int totalFriendsInvited, int numSwapDropPlayers, int noobs, int userLevel)
	{
		if (analyticsEnabled)
		{
			tableCreatedParams["Total_Friends_Invited"] = totalFriendsInvited.ToString();
			tableCreatedParams["Swap_Drop_Players"] = numSwapDropPlayers.ToString();
			// The noobs count is reported under the key "Invited_Players".
			tableCreatedParams["Invited_Players"] = noobs.ToString();
			tableCreatedParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Table_Created", tableCreatedParams);
			FacebookInterface.LogAppEvent("Table_Created", tableCreatedParams);
			Adjust.trackEvent("as3dxx");
		}
	}

	/// <summary>
	/// Log when you invite more players to your MP table
	/// </summary>
	/// <param name="totalFriendsInvited">Total Friends in the game now</param>
	/// <param name="numSwapDropPlayers">Swap Drop Players in the game</param>
	/// <param name="noobs">Invited Players in the game</param>
	/// <param name="numFriendsBeforeInvite">Num friends before invite</param>
	/// <param name="userLevel">User level</param>
	public static void LogInvitePlayersToTable(int totalFriendsInvited, int numSwapDropPlayers, int noobs,
		int numFriendsBeforeInvite, int userLevel)
	{
		if (analyticsEnabled)
		{
			invitePlayersParams["Number_of_Friends_Before_Invite"] = numFriendsBeforeInvite.ToString();
			invitePlayersParams["Total_Friends_Invited"] = totalFriendsInvited.ToString();
			invitePlayersParams["Swap_Drop_Players"] = numSwapDropPlayers.ToString();
			invitePlayersParams["Invited_Players"] = noobs.ToString();
			invitePlayersParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Invited_Player_to_Table", invitePlayersParams);
			FacebookInterface.LogAppEvent("Invited_Player_to_Table", invitePlayersParams);
			Adjust.trackEvent("1nwjdc");
		}
	}
	
	/// <summary>
	/// Logs when a game is played on a table
	/// </summary>
	/// <param name="numPlayers">Number of total players</param>
	/// <param name="daysRemaining">Game duration</param>
	/// <param name="tableRank">User's rank in the table</param>
	/// <param name="userLevel">User level</param>
	public static void LogPlayTableGame(int numPlayers, int daysRemaining, int tableRank, int userLevel)
	{
		if (analyticsEnabled)
		{
			// tablePlayedParams is sent to Flurry only, not to Facebook or Adjust.
			tablePlayedParams["Number_of_Players"] = numPlayers.ToString();
			tablePlayedParams["Days_Remaining"] = daysRemaining.ToString();
			tablePlayedParams["Table_Rank"] = tableRank.ToString();
			tablePlayedParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Played_Table_Game", tablePlayedParams);
		}
	}

	/// <summary>
	/// Logs when a facebook post is made to the wall (share option)
	/// </summary>
	/// <param name="screen">Screen which sharing occurred on</param>
	/// <param name="score">Score of player while sharing</param>
	/// <param name="userLevel">User level when sharing</param>
	public static void LogFacebookShare(GameScreenType screen, int score, int userLevel)
	{
		if (analyticsEnabled)
		{
			// The screen is sent as its enum member name.
			facebookShareParams["Screen_Shared_From"] = screen.ToString();
			facebookShareParams["Score"] = score.ToString();
			facebookShareParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Facebook_Share", facebookShareParams);
			FacebookInterface.LogAppEvent("Facebook_Share", facebookShareParams);
			Adjust.trackEvent("w1mzdd");
		}
	}

	/// <summary>
	/// Log a Friend Request sent for additional lives.
	/// </summary>
	/// <param name="numOfFriends">Number of friends in request</param>
	/// <param name="userLevel">User level when sending request</param>
	public static void LogLockRequestSent(int numOfFriends, int userLevel)
	{
		if (analyticsEnabled)
		{
			lockRequestSentParams["Number_Of_Friends_Requested"] = numOfFriends.ToString();
			lockRequestSentParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Lock_Request_Sent", lockRequestSentParams);
			FacebookInterface.LogAppEvent("Lock_Request_Sent", lockRequestSentParams);
			Adjust.trackEvent("t70xe8");
		}
	}

	/// <summary>
	/// Log a user hitting a 'request friends' button (for lives, powerups)
	/// Can be from end of a game popup, or from the store.
	/// </summary>
	/// <param name="location">Location on application of the button</param>
	public static void LogFriendRequestButtonClicked(string location)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Location"] = location;
			AnalyticsManager.LogFlurryEvent("Friend_Request_Button_Clicked", dict);
		}
	}

	/// <summary>
	/// Log user not having enough chips to afford a powerup and requesting friends for it
	/// </summary>
	/// <param name="pow">Powerup Type</param>
	/// <param name="isSingleplayer">If the game was Singleplayer</param>
	/// <param name="level">User level when sending request</param>
	public static void LogPowerupFriendRequest(PowerupType pow, bool isSingleplayer, int level)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Powerup"] = pow.ToString();
			// The key is spelled "Is_Singeplayer". Changing the spelling creates a new parameter
			// on the analytics side.
			dict["Is_Singeplayer"] = isSingleplayer.ToString();
			dict["Level"] = level.ToString();
			AnalyticsManager.LogFlurryEvent("Powerup_Friend_Request", dict);
		}
	}

	/// <summary>
	/// Log user not having enough chips to afford additional lives, and requesting friends for it
	/// </summary>
	/// <param name="levelProgress">Level progress when sending request</param>
	public static void LogLivesFriendRequest(int levelProgress)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Level_Progress"] = levelProgress.ToString();
			AnalyticsManager.LogFlurryEvent("Lives_Friend_Request", dict);
		}
	}

	/// <summary>
	/// Log friends request succeeded
	/// </summary>
	/// <param name="numFriends">Number of friends in request</param> 
	/// <param name="requestType">Request type (ex. 'powerup XX')</param>
	/// <param name="itemId">Item ID, if there is one</param>
	public static void LogFriendRequestSucceeded(int numFriends, FriendRequestData.RequestTypes requestType, int itemId)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Num_Friends"] = numFriends.ToString();
			dict["Request_Type"] = requestType.ToString();
			// The key contains a space, unlike the underscore style of the other keys.
			dict["Item ID"] = itemId.ToString();
			AnalyticsManager.LogFlurryEvent("Friend_Request_Succeeded", dict);
		}
	}

	/// <summary>
	/// Log friends request failed
	/// </summary>
	/// <param name="numFriends">Number of friends in request</param>
	/// <param name="requestType">Request type (ex. 'powerup XX')</param>
	/// <param name="itemId">Item ID, if there is one</param>
	public static void LogFriendRequestFailed(int numFriends, FriendRequestData.RequestTypes requestType, int itemId)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Num_Friends"] = numFriends.ToString();
			dict["Request_Type"] = requestType.ToString();
			dict["Item ID"] = itemId.ToString();
			AnalyticsManager.LogFlurryEvent("Friend_Request_Failed", dict);
		}
	}

	/// <summary>
	/// Log friend request from a receiver
	/// </summary>
	/// <param name="requestType">Request type (ex. 'powerup XX')</param>
	public static void LogFriendRequestGranted(FriendRequestData.RequestTypes requestType)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Request_Type"] = requestType.ToString();
			AnalyticsManager.LogFlurryEvent("Friend_Request_Granted", dict);
		}
	}

	/// <summary>
	/// Log the first tutorial was started.
	/// </summary>
	public static void LogTutorialStarted()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Game_Launched_First_Tutorial_Started");
		}
	}
	
	/// <summary>
	/// Logs when you join a public table
	/// </summary>
	public static void LogJoinedPublicTable()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Joined_Public_Table");
		}
	}

	/// <summary>
	/// Log a player quiting their table
	/// </summary>
	public static void LogQuitTable()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("User_Quit_Table");
		}
	}
	
	/// <summary>
	/// Log when a player nudges other players to complete their turn
	/// </summary>
	public static void LogNudgedUsers()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Nudged_Users");
		}
	}

	/// <summary>
	/// Logs a match being cleared
	/// </summary>
	/// <param name="type">MatchType</param>
	/// <param name="timeLeft">Time Remaining</param>
	/// <param name="matchValue">Score per match</param>
	/// <param name="bonusMuliplier">Bonuses</param>
	/// <param name="meterMultiplier">Multiplier meter multiplier</param>
	/// <param name="wasHotHand">If it was a hot hand</param>
	public static void LogMatchCleared(MatchType type, float timeLeft, float matchValue, float bonusMuliplier, float meterMultiplier, bool wasHotHand)
	{
		if (analyticsEnabled)
		{
			matchClearedParams["Match_Type"] = type.ToString();
			// Time is rounded to a whole number before formatting. For example, 12.6 gives "13".
			// Mathf.Round rounds .5 to even, so 2.5 gives "2".
			matchClearedParams["Time_Remaining"] = Mathf.Round(timeLeft).ToString();
			// Float values are formatted with the current culture, so the decimal separator
			// depends on the device locale.
			matchClearedParams["Match_Value"] = matchValue.ToString();
			matchClearedParams["Bonus_Multiplier"] = bonusMuliplier.ToString();
			matchClearedParams["Meter_Multiplier"] = meterMultiplier.ToString();
			// Sent as readable text instead of True/False so the parameter is self-describing in
			// the report.
			if(wasHotHand)
			{
				matchClearedParams["Was_Hot_Hand"] = "Was A Hot Hand";
			}
			else
			{
				matchClearedParams["Was_Hot_Hand"] = "Was Not A Hot Hand";
			}

			AnalyticsManager.LogFlurryEvent("Match_Cleared", matchClearedParams);
		}
	}

	/// <summary>
	/// Logs when a powerup is used
	/// </summary>
	/// <param name="type">Powerup type used</param>
	/// <param name="timeLeft">Time remaining when using powerup</param>
	/// <param name="score">Score when using powerup</param>
	public static void LogUsedPowerup(PowerupType type, float timeLeft, int score)
	{
		if (analyticsEnabled)
		{
			usedPowerupParams["Powerup_Type"] = type.ToString();
			usedPowerupParams["Time_Remaining"] = Mathf.Round(timeLeft).ToString();
			usedPowerupParams["Current_Score"] = score.ToString();
			AnalyticsManager.LogFlurryEvent("Powerup_Used", usedPowerupParams);
		}
	}

	/// <summary>
	/// Logs when a challenge is completed
	/// </summary>
	/// <param name="name">Challenge name</param>
	/// <param name="timeLeft">Time left when completed challenge</param>
	/// <param name="playerLevel">User level when completed challenge</param>
	public static void LogChallengeCompleted(string name, float timeLeft, int playerLevel)
	{
		if (analyticsEnabled)
		{
			challengeCompletedParams["Challenge_Name"] = name;
			challengeCompletedParams["Time_Remaining"] = Mathf.Round(timeLeft).ToString();
			challengeCompletedParams["Player_Level"] = playerLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Challenge_Completed", challengeCompletedParams);
		}
	}

	/// <summary>
	/// Log the activation of a special card.
	/// </summary>
	/// <param name="name">Name of the card</param>
	public static void LogSpecialCardActivated(string name)
	{
		if (analyticsEnabled)
		{
			specialCardParams["Special_Card_Name"] = name;
			AnalyticsManager.LogFlurryEvent("Special_Card_Activated", specialCardParams);
		}
	}

	/// <summary>
	/// Logs when a game has ended
	/// </summary>
	/// <param name="score">Ending score</param>
	/// <param name="powerupsUsed">Powerups used</param>
	/// <param name="soloGame">If it was a solo game</param>
	public static void LogGameEnded(int score, PowerupType[] powerupsUsed, bool soloGame)
	{
		if (analyticsEnabled)
		{
			gameEndedParams["Score"] = score.ToString();
			if(soloGame)
			{
				gameEndedParams["Game_Type"] = "Solo";
			}
			else
			{
				gameEndedParams["Game_Type"] = "Table";
			}
			// One key per powerup, numbered from 0. For example, two powerups give Powerup_Used_0
			// and Powerup_Used_1 plus Number_Of_Powerups "2". powerupsUsed must not be null, or
			// the Length access throws.
			for(int i = 0; i < powerupsUsed.Length; i++)
			{
				gameEndedParams["Powerup_Used_" + i.ToString()] = powerupsUsed[i].ToString();
			}
			gameEndedParams["Number_Of_Powerups"] = powerupsUsed.Length.ToString();
			AnalyticsManager.LogFlurryEvent("Game_Ended", gameEndedParams);
		}
	}

	/// <summary>
	/// Logs when time is over
	/// </summary>
	/// <param name="score">Score</param>
	/// <param name="multiplier">Multiplier</param>
	public static void LogTimeOver(int score, float multiplier)
	{
		if (analyticsEnabled)
		{
			timeOverParams["Current_Score"] = score.ToString();
			timeOverParams["Multiplier_Meter"] = multiplier.ToString();
			AnalyticsManager.LogFlurryEvent("Time_Over", timeOverParams);
		}
	}

	/// <summary>
	/// Logs when the user extends their time
	/// </summary>
	/// <param name="numUses">Number Extended</param>
	/// <param name="isSingleplayer">If it was singleplayer</param>
	/// <param name="scenario">What scenario it occurred on</param>
	public static void LogTimeExtended(int numUses, bool isSingleplayer, int scenario)
	{
		if (analyticsEnabled)
		{
			timeExtendedParams["Num_Uses"] = numUses.ToString();
			// The key is spelled "Is_Sigleplayer". Keep it unchanged to stay in the same analytics
			// series.
			timeExtendedParams["Is_Sigleplayer"] = isSingleplayer.ToString();
			timeExtendedParams["Scenario"] = scenario.ToString();
			AnalyticsManager.LogFlurryEvent("Time_Extended", timeExtendedParams);
		}
	}
	
	/// <summary>
	/// Logs when leveling up
	/// </summary>
	/// <param name="newLevel">New level</param>
	public static void LogLevelUp(int newLevel)
	{
		if (analyticsEnabled)
		{
			levelUpParams["New_Level"] = newLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Level_Up", levelUpParams);
		// Only the Facebook call is guarded. An exception from it is logged as a warning and does
		// not stop the caller. A failure in the Flurry call above still propagates.
		try
		{
			FacebookInterface.LogAppEvent("Level_Up", levelUpParams);
		}
		catch(Exception e)
		{
			// LogWarning is not Error or Exception, so HandleLog does not forward this message to
			// Flurry.
			Debug.LogWarning("AnalyticsManager::LogLevelUp - Facebook interface exception: " + e.Message);
		}
		}
	}

	/// <summary>
	/// Logs the final draw
	/// </summary>
	/// <param name="multiplierValue">Multiplier value</param>
	/// <param name="scoreGained">Score gained</param>
	public static void LogFinalDraw(int multiplierValue, int scoreGained)
	{
		if (analyticsEnabled)
		{
			finalDrawParams["Multiplier_Value"] = multiplierValue.ToString();
			finalDrawParams["Score_Gained"] = scoreGained.ToString();
			AnalyticsManager.LogFlurryEvent("Final_Draw", finalDrawParams);
		}
	}

	/// <summary>
	/// Logs when a scenario has ended
	/// </summary>
	/// <param name="characterName">Character name</param>
	/// <param name="didWin">If they won the scenario or not</param>
	public static void LogScenarioEnded(string characterName, bool didWin)
	{
		if (analyticsEnabled)
		{
			// The characterName argument is stored under the key "Scenario_Number".
			scenarioEndedParams["Scenario_Number"] = characterName;
			scenarioEndedParams["Did_User_Win"] = didWin.ToString();
			AnalyticsManager.LogFlurryEvent("Scenario_Ended", scenarioEndedParams);
		}
	}

	/// <summary>
	/// Log when 'Wait' button is pressed on the Challenge Popup.
	/// </summary>
	public static void LogChallengePopupWait()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Challenge_Wait_Button_Pressed");
		}
	}

	/// <summary>
	/// Logs when a scenario score is beaten
	/// </summary>
	/// <param name="characterName">Character name</param>
	/// <param name="numOfGames">Games until win</param>
	/// <param name="targetScore">Target score</param>
	/// <param name="playerScore">Player score</param>
	public static void LogScenarioScoreBeaten(string characterName, int numOfGames, int targetScore, int playerScore)
	{
		if (analyticsEnabled)
		{
			beatScenarioScoreParams["Character_Name"] = characterName;
			// Key names include '#' and an apostrophe. They are sent as they are.
			beatScenarioScoreParams["#_Of_Games_Until_Win"] = numOfGames.ToString();
			beatScenarioScoreParams["Target_Score"] = targetScore.ToString();
			beatScenarioScoreParams["Player's_Score"] = playerScore.ToString();
			AnalyticsManager.LogFlurryEvent("Scenario_Score_Beaten", beatScenarioScoreParams);
		}
	}

	/// <summary>
	/// Log when the 'Add Chips' button is clicked.
	/// </summary>
	/// <param name="chipsOwned">Chips owned</param>
	/// <param name="currentScreen">Current screen</param>
	/// <param name="userLevel">User level</param>
	public static void LogAddChipsClicked(int chipsOwned, GameScreenType currentScreen, int userLevel)
	{
		if (analyticsEnabled)
		{
			addChipsClickedParams["Chips_Owned"] = chipsOwned.ToString();
			addChipsClickedParams["Current_Screen"] = currentScreen.ToString();
			addChipsClickedParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Add_Chips_Clicked", addChipsClickedParams);
		}
	}

	/// <summary>
	/// Log a life bought in the store
	/// </summary>
	/// <param name="livesBought">The number of lives bought</param>
	/// <param name="moneySpentInUSD">How much money was spent in USD</param>
	/// <param name="moneySpentAsString">How much money was spent as string</param>
	/// <param name="userLevel">User level when buying lives</param>
	public static void LogLivesBought(int livesBought, decimal moneySpentInUSD, string moneySpentAsString, int userLevel)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Lives_Purchased"] = livesBought.ToString();
			dict["Money_String"] = moneySpentAsString;
			// decimal.ToString uses the current culture, so the separator may be a comma on some
			// devices.
			dict["Money_In_USD"] = moneySpentInUSD.ToString();
			dict["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Lives_Bought", dict);
			// The USD amount is multiplied by 100 before going to Adjust. For example, 0.99
			// becomes 99.0. Facebook gets the unscaled 0.99 with the "USD" code.
			Adjust.trackRevenue((double)moneySpentInUSD * 100.0, "m87ip8");
			FacebookInterface.LogPurchase((double)moneySpentInUSD, "USD");
		}
	}

	/// <summary>
	/// Log purchasing ads disabled
	/// </summary>
	/// <param name="moneySpentInUSD">How much money was spent in USD</param>
	/// <param name="moneySpentAsString">How much money was spent as string</param>
	/// <param name="userLevel">User who bought the no ads</param>
	public static void LogDisableAdsBought(decimal moneySpentInUSD, string moneySpentAsString, int userLevel)
	{
		if (analyticsEnabled)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["Money_String"] = moneySpentAsString;
			dict["Money_In_USD"] = moneySpentInUSD.ToString();
			dict["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Disable_Ads_Bought", dict);
			// Same scaling as the other purchases: 2.99 USD becomes 299.0 for Adjust.
			Adjust.trackRevenue((double)moneySpentInUSD * 100.0, "oh5p4w");
			FacebookInterface.LogPurchase((double)moneySpentInUSD, "USD");
		}
	}

	/// <summary>
	/// Log a powerup being bought for a multiplayer table
	/// </summary>
	/// <param name="type">Powerup Type</param>
	/// <param name="chipsSpent">Chips Spent</param>
	/// <param name="userChips">Chips User has</param>
	public static void LogMultiplayerPowerUpPurchase(PowerupType type, int chipsSpent, int userChips)
	{
		if (analyticsEnabled)
		{
			// powerupBoughtParams is shared with the singleplayer purchase. A "Scenario" key
			// written there stays in later multiplayer events.
			powerupBoughtParams["Item_Bought"] = type.ToString();
			powerupBoughtParams["Chips_Spent"] = chipsSpent.ToString();
			powerupBoughtParams["User_Chips"] = userChips.ToString();
			AnalyticsManager.LogFlurryEvent("Multiplayer_Powerup_Bought", powerupBoughtParams);
		}
	}

	/// <summary>
	/// Log powerup purchased in singleplayer mode
	/// </summary>
	/// <param name="type">Item type purchased</param>
	/// <param name="chipsSpent">Chips spent</param>
	/// <param name="userChips">User chips</param>
	/// <param name="scenario">Scenario purchased on</param>
	public static void LogSingleplayerPowerUpPurchase(PowerupType type, int chipsSpent,
		int userChips, int scenario)
	{
		if (analyticsEnabled)
		{
			powerupBoughtParams["Item_Bought"] = type.ToString();
			powerupBoughtParams["Chips_Spent"] = chipsSpent.ToString();
			powerupBoughtParams["User_Chips"] = userChips.ToString();
			powerupBoughtParams["Scenario"] = scenario.ToString();
			AnalyticsManager.LogFlurryEvent("Singleplayer_Powerup_Bought", powerupBoughtParams);
		}
	}

	/// <summary>
	/// Logs chips purchased
	/// </summary>
	/// <param name="chipsBeforePurchase">Chips balance before purchase</param>
	/// <param name="chipsPurchased">Chips purchased</param>
	/// <param name="moneySpentInUSD">Money spent in USD</param>
	/// <param name="moneySpentAsString">Money spent as string</param>
	/// <param name="userLevel">User level</param>
	public static void LogChipPurchase(int chipsBeforePurchase, int chipsPurchased, decimal moneySpentInUSD,
		string moneySpentAsString, int userLevel)
	{
		if (analyticsEnabled)
		{
			chipsPurchasedParams["Chips_Before_Purchase"] = chipsBeforePurchase.ToString();
			chipsPurchasedParams["Chips_Purchased"] = chipsPurchased.ToString();
			chipsPurchasedParams["Money_String"] = moneySpentAsString;
			chipsPurchasedParams["Money_In_USD"] = moneySpentInUSD.ToString();
			chipsPurchasedParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Chips_Purchased", chipsPurchasedParams);
			// Adjust gets cents-style scaling (4.99 becomes 499.0). Facebook gets the dollar
			// amount. Flurry gets both the USD value and the store's display string.
			Adjust.trackRevenue((double)moneySpentInUSD * 100.0, "s71drb");
			FacebookInterface.LogPurchase((double)moneySpentInUSD, "USD");
		}
	}

	/// <summary>
	/// Log when someone clicks on the "Watch an Ad for Coins" button
	/// </summary>
	/// <param name="screenClickedOn">Screen Type</param>
	/// <param name="userLevel">User level</param>
	public static void LogWatchAdForCoinsClicked(string screenClickedOn, int userLevel)
	{
		if (analyticsEnabled)
		{
			watchAddForCoinsParams["Screen_Clicked_On"] = screenClickedOn;
			watchAddForCoinsParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Watch_Ad_For_Coins_Clicked", watchAddForCoinsParams);
		}
	}

	/// <summary>
	/// Log when the user completes an Ad Colony video, clicking the Claim button
	/// </summary>
	/// <param name="screenCompletedOn">Screen completed on</param>
	/// <param name="userLevel">User level</param>
	public static void LogAdColonyAdCompleted(string screenCompletedOn, int userLevel)
	{
		if (analyticsEnabled)
		{
			adColonyCompleteParams["Screen_Completed_On"] = screenCompletedOn;
			adColonyCompleteParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Ad_Colony_Ad_Completed", adColonyCompleteParams);
			FacebookInterface.LogAppEvent("WATCHED_AD_COLONY");
			
			// A fixed per-view estimate is reported as revenue, not the actual payout. The value
			// is sent without the ×100 scaling used for purchases.
			Adjust.trackRevenue(AnalyticsManager.adColonyEstimatedRevenuePerView, "r4rr2y");
		}
	}

	/// <summary>
	/// Log when the user attempts an Ad Colony video, but one is not available
	/// </summary>
	/// <param name="userLevel">User level</param>
	public static void LogAdColonyAdNotAvailable(int userLevel)
	{
		if (analyticsEnabled)
		{
			adColonyUnavailableParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Ad_Colony_Ad_Not_Available", adColonyUnavailableParams);
		}
	}

	/// <summary>
	/// Log when the user attempts an Flurry video, but one is not available
	/// </summary>
	public static void LogFlurryVideoAdNotAvailable()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Flurry_Video_Ad_Not_Available");
		}
	}

	/// <summary>
	/// Log when the user completes an Flurry video, clicking the Claim button
	/// </summary>
	/// <param name="screenCompletedOn">Screen completed on</param>
	/// <param name="userLevel">User level</param>
	public static void LogFlurryVideoAdCompleted(string screenCompletedOn, int userLevel)
	{
		if (analyticsEnabled)
		{
			flurryCompleteParams["Screen_Completed_On"] = screenCompletedOn;
			flurryCompleteParams["User_Level"] = userLevel.ToString();
			AnalyticsManager.LogFlurryEvent("Flurry_Ad_Completed", flurryCompleteParams);
			FacebookInterface.LogAppEvent("WATCHED_FLURRY");
			
			// Uses the Flurry video estimate, again sent unscaled.
			Adjust.trackRevenue(AnalyticsManager.flurryVideoEstimatedRevenuePerView, "r7lpvn");
		}
	}
	
	/// <summary>
	/// Log when a KIIP ad is shown
	/// </summary>
	public static void LogKiipAdShown()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("KIIP_Ad_Displayed");
			FacebookInterface.LogAppEvent("KIIP_Ad_Displayed");
			Adjust.trackEvent("c2032z");
		}
	}

	/// <summary>
	/// Log when the user attempts to buy a powerup but doesn't have the chips
	/// </summary>
	/// <param name="totalGamesPlayed">Total games played</param>
	/// <param name="powerup">Powerup</param>
	public static void LogNotEnoughChipsPowerup(int totalGamesPlayed, PowerupType powerup)
	{
		if (analyticsEnabled)
		{
			// notEnoughChipsParams is shared with the time-extension event. Keys from one, such as
			// "Powerup" or "Current_Scenario", stay in the other.
			notEnoughChipsParams["Total_Games_Played"] = totalGamesPlayed.ToString();
			notEnoughChipsParams["Powerup"] = powerup.ToString();
			AnalyticsManager.LogFlurryEvent("Not_Enough_Chips_Powerup", notEnoughChipsParams);
		}
	}

	/// <summary>
	/// Log when the user attempts to buy a time extension but doesn't have the chips
	/// </summary>
	/// <param name="currentScenario">Current scenario</param>
	/// <param name="totalGamesPlayed">Total games played</param>
	public static void LogNotEnoughChipsTimeExtension(int currentScenario, int totalGamesPlayed)
	{
		if (analyticsEnabled)
		{
			notEnoughChipsParams["Current_Scenario"] = currentScenario.ToString();
			notEnoughChipsParams["Total_Games_Played"] = totalGamesPlayed.ToString();
			AnalyticsManager.LogFlurryEvent("Not_Enough_Chips_Time_Extension", notEnoughChipsParams);
		}
	}
	
	/// <summary>
	/// Log anytime the tutorial reaches an important event
	/// </summary>
	/// <param name="stepName">Step name</param>
	/// <param name="stepNumber">Step number</param>
	public static void LogTutorialEventReached(string stepName, string stepNumber)
	{
		// The event name is built from stepName, so each step is a separate Flurry event. For
		// example, "Intro" gives "Tutorial_Intro".
		string eventName = "Tutorial_" + stepName;
		
		if (analyticsEnabled)
		{
			tutorialAnalyticsParams["Scenario_Number"] = ScenarioManager.CurrentScenarioNumber.ToString();
			// Reads the game count at call time from UserData.
			tutorialAnalyticsParams["Number_Of_Games"] = UserData.TotalGamesPlayed.ToString();
			AnalyticsManager.LogFlurryEvent(eventName, tutorialAnalyticsParams);
		}
	}
	
	/// <summary>
	/// Log anytime the tutorial reaches an important popup
	/// </summary>
	/// <param name="popupName">Popup name</param>
	/// <param name="isShowing">If the popup is being shown</param>
	public static void LogTutorialPopupReached(string popupName, bool isShowing)
	{
		string eventName = "Tutorial_Popup_" + popupName;
		
		if (analyticsEnabled)
		{
			tutorialAnalyticsParams["Scenario_Number"] = ScenarioManager.CurrentScenarioNumber.ToString();
			// The popup's state is a parameter, so showing and dismissing share one event name.
			tutorialAnalyticsParams["State"] = isShowing ? "Shown" : "Dismissed";
			AnalyticsManager.LogFlurryEvent(eventName, tutorialAnalyticsParams);
		}
	}

	/// <summary>
	/// Log a banner ad shown
	/// </summary>
	public static void LogBannerAdShown()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("BannerAdShown");
		}
	}

	/// <summary>
	/// Log a banner ad failing to load
	/// </summary>
	public static void LogBannerAdFailed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("BannerAdFailed");
		}
	}

	/// <summary>
	/// Log a banner ad being clicked
	/// </summary>
	public static void LogBannerAdClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("BannerAdClicked");
		}
	}

	/// <summary>
	/// Log an interstitial ad shown
	/// </summary>
	public static void LogInterstitialAdShown()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("InterstitialAdShown");
			// Interstitial views are reported to Adjust at the chartboost estimate, unscaled.
			Adjust.trackRevenue(chartboostEstimatedRevenuePerView, "xujr8r");
		}
	}

	/// <summary>
	/// Log an interstitial ad failing to load
	/// </summary>
	public static void LogInterstitialAdFailed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("InterstitialAdFailed");
		}
	}

	/// <summary>
	/// Log an interstitial ad being clicked
	/// </summary>
	public static void LogInterstitialAdClicked()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("InterstitialAdClicked");
		}
	}

	/// <summary>
	/// Log an interstitial ad dismissed
	/// </summary>
	public static void LogInterstitialAdDismissed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("InterstitialAdDismissed");
		}
	}

	/// <summary>
	/// Logs the disable ads pressed.
	/// </summary>
	public static void LogDisableAdsPressed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Disable_Ads_Pressed");
		}
	}

	/// <summary>
	/// Logs the disable ads success.
	/// </summary>
	public static void LogDisableAdsSuccess()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Disable_Ads_Success");
		}
	}

	/// <summary>
	/// Logs the restore purchases pressed.
	/// </summary>
	public static void LogRestorePurchasesPressed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Restore_Purchases_Pressed");
		}
	}

	/// <summary>
	/// Logs the restore purchases success.
	/// </summary>
	public static void LogRestorePurchasesSuccess()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Restore_Purchases_Success");
		}
	}
	
	/// <summary>
	/// Logs the chip discount shown.
	/// </summary>
	public static void LogChipDiscountShown()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Chip_Discount_Shown");
		}
	}

	/// <summary>
	/// Logs the chip discount purchased.
	/// </summary>
	public static void LogChipDiscountPurchased()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Chip_Discount_Purchased");
		}
	}
	
	/// <summary>
	/// Logs the chip discount dismissed.
	/// </summary>
	public static void LogChipDiscountDismissed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Chip_Discount_Dismissed");
		}
	}
	
	/// <summary>
	/// Logs the facebook login failed.
	/// </summary>
	public static void LogFacebookLoginFailed()
	{
		if (analyticsEnabled)
		{
			AnalyticsManager.LogFlurryEvent("Facebook_Login_Failed");
		}
	}
	
	//** HELPER FUNCTIONS **//
	
	private void HandleLog(String message, String stackTrace, LogType type)
	{
		if (analyticsEnabled)
		{
		    // Only errors and exceptions are forwarded. Warnings and plain logs are ignored. The
		    // stack trace goes as Flurry's error class argument with an empty string for the third
		    // argument.
		    if (type == LogType.Exception || type == LogType.Error)
		    {
		        FlurryAndroid.onError(message, stackTrace, string.Empty);
		    }
		}
	}

	/// <summary>
	/// Log output must be configured before the session starts so the setting applies to this
	/// session.
	/// </summary>
	private void StartFlurrySession()
	{
			Debug.Log("AnalyticsManager::StartFlurrySession");
			FlurryAndroid.setLogEnabled(logAnalyticsEventsToAndroidLogFile);
			// initializeAds is a public field set in the Inspector. It must be set before Awake
			// for the first session to use it.
			FlurryAndroid.onStartSession(FLURRY_API, initializeAds, AdManager.EnableTestAds);
	}
	
	/// <summary>
	/// These wrappers do not check analyticsEnabled. Callers must check it themselves, as every Log
	/// method above does.
	/// </summary>
	public static void LogFlurryEvent(string name, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAndroid.logEvent(name, parameters, isTimed);
	}
	
	/// <summary>
	/// Always logs an untimed event.
	/// </summary>
	public static void LogFlurryEvent(string name, Dictionary<string, string> parameters)
	{
		FlurryAndroid.logEvent(name, parameters, false);
	}
	
	/// <summary>
	/// The parameterless overload calls the Flurry logEvent variant with no dictionary, also
	/// untimed.
	/// </summary>
	public static void LogFlurryEvent(string name)
	{
		FlurryAndroid.logEvent(name, false);
	}
	
	public static void LogFlurryEvent(string name, bool isTimed)
	{
		FlurryAndroid.logEvent(name, isTimed);
	}
}
