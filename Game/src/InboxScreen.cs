/*
 * Tracks the player's inbox. While any other screen is showing, Update polls the server for an
 * unread message count, gated by several flags. It applies the friend request and table results
 * notes found in that reply, then publishes the totals through static properties and the
 * MessageCountChanged event. When the inbox screen preloads for an online player, a chain of
 * callbacks collects the notifications, sorts them newest first, reloads the user tables, loads
 * the friends list if any note needs it, and builds one note object per displayable notification.
 * A failing step in that chain ends in OnPreloadFailure. Android pushes, app resume and profile
 * changes clear hasServerBeenChecked so that a fresh count request goes out.
 */
using System;
using System.Collections.Generic;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class InboxScreen : GameScreen
{
    /// <summary>
    /// Parent for every note object created in InitializeNote; it is repositioned once after all
    /// notes are built.
    /// </summary>
    [SerializeField] UIGrid grid;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] GameObject notePrefab;
    /// <summary>
    /// Awake calls Initialize on this unconditionally, so it must be assigned before the component
    /// wakes.
    /// </summary>
    [SerializeField] AndroidParseInterface androidParseInterface;

    /// <summary>
    /// Note objects built by InitializeNotes; ClearNotes destroys and empties them before each
    /// rebuild.
    /// </summary>
    List<GameObject> noteObjects = new List<GameObject>();
    /// <summary>
    /// Sorted copy of the last collected notifications. It is read again by
    /// TableDataCollectedSuccess and InitializeNotes after the asynchronous table and friends steps
    /// finish.
    /// </summary>
    List<NotificationResponse> notifications = new List<NotificationResponse>();
    /// <summary>
    /// Scratch token buffer passed to NotificationParser.ParseNote and then read by the
    /// type-specific parsers. Every parse in this class except GetUnreadMessageCountSuccess reuses
    /// it, so tokens must be consumed before the next ParseNote call.
    /// </summary>
    List<string> tokens = new List<string>();
    /// <summary>
    /// Raised after UnreadMessageCount or TotalMessageCount is updated, from both the count request
    /// and the full collection.
    /// </summary>
    public static System.Action MessageCountChanged;

    /// <summary>
    /// Set only from the count reply, clamped to zero or more after table notes are subtracted.
    /// </summary>
    public static int TotalMessageCount { get; private set; }

    public static int UnreadMessageCount { get; private set; }

    private bool deviceTokenSent;
    /// <summary>
    /// Set when a count request is issued. Resume, an Android push, a profile change or
    /// SimulatePushNotification clears it to request another count.
    /// </summary>
    private bool hasServerBeenChecked;
    /// <summary>
    /// True while a count request is in flight. It blocks overlapping requests and stops
    /// ProfileChanged and the push callback from clearing hasServerBeenChecked mid-request.
    /// </summary>
    private bool isWaitingForMessages;
    /// <summary>
    /// Toggled by GameplayScreen events; polling is suspended while it is true.
    /// </summary>
    private bool isGameplayActive;
    /// <summary>
    /// Polling cannot start until the first UserData.GameDataReceived event has fired.
    /// </summary>
    private bool hasGeneralGameDataBeenReceived;
    /// <summary>
    /// Set once the save command has been issued, so the object id is sent at most once per
    /// instance.
    /// </summary>
    private bool parseObjectIdSent;

    /// <summary>
    /// Orders newest first by returning the later-minus-earlier gap in seconds. Example: a at
    /// 10:00:00 and b at 10:05:00 gives 300, so b sorts before a. Convert.ToInt32 rounds the
    /// double, so gaps under half a second compare as equal.
    /// </summary>
    private int NotificationSortFunc(NotificationResponse a, NotificationResponse b)
    {
        return Convert.ToInt32((b.Date - a.Date).TotalSeconds);
    }
    
    /// <summary>
    /// Offline players have no server inbox, so preload succeeds at once. Online players only
    /// finish preloading when the CheckServerForMessages callback chain ends.
    /// </summary>
    public override void OnPreloadScreen()
    {
        if (UserData.IsOnlinePlayer)
        {
            CheckServerForMessages();
        }
        else
        {
            OnPreloadSuccess();
        }
    }

    /// <summary>
    /// Shows a message popup built from two localized strings before the base class handles the
    /// failure.
    /// </summary>
    protected override void OnPreloadFailure()
    {
        MessagePopup.Activate(Localization.Get("288"), Localization.Get("342"), 0, null);
        base.OnPreloadFailure();
    }

    protected override void Awake()
    {
        base.Awake();

        // The count is static and outlives any instance, so it is zeroed whenever a new screen
        // instance wakes.
        UnreadMessageCount = 0;
        isGameplayActive = false;
        hasGeneralGameDataBeenReceived = false;

        // Gameplay start and end toggle isGameplayActive, which pauses count polling during play.
        GameplayScreen.GameplayStarted += GameplayStarted;
        GameplayScreen.GameplayEnded += GameplayEnded;
        UserData.ProfileChanged += ProfileChanged;
        // One-shot subscription; GeneralGameDataReceived removes itself after the first event.
        UserData.GameDataReceived += GeneralGameDataReceived;
        
        // The plugin is initialized before the push callback is hooked and before
        // HandleAndroidNotifications reads any pending payload from a cold start.
        androidParseInterface.Initialize();
        AndroidParseInterface.NotificationReceived += AndroidPushNotificationReceivedCB;
        HandleAndroidNotifications();
    }

    void Update()
    {
        // Polling runs only while the inbox is not the current screen; the inbox itself gets fresh
        // data through preload instead.
        if (ScreenManager.CurrentScreen != GameScreenType.Inbox)
        {
            CheckForDeviceToken();
            CheckPushNotifications();
            CheckForParseObjectId();
            CheckForWindowsChannelUri();
            // Each frame this re-checks the gating flags; at most one count request is in flight
            // at a time.
            GetUnreadMessageCount();
        }
    }

    void OnDestroy()
    {
        GameplayScreen.GameplayStarted -= GameplayStarted;
        GameplayScreen.GameplayEnded -= GameplayEnded;
        AndroidParseInterface.NotificationReceived -= AndroidPushNotificationReceivedCB;
    }
    
    /// <summary>
    /// On resume (pauseStatus false) the count is requested again, and any push payload that
    /// launched or resumed the app is handled.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            hasServerBeenChecked = false;
            HandleAndroidNotifications();
            HandleiOSNotifications();
        }
    }

    /// <summary>
    /// Only clears the checked flag. The next Update outside the inbox then sends a count request,
    /// provided the other gates in GetUnreadMessageCount pass.
    /// </summary>
    public void SimulatePushNotification()
    {
        hasServerBeenChecked = false;
    }
    
	public override void CreateSpaceForBannerAds()
	{
		ShrinkScrollingListsForBannerAds();
	}

	public override void RemoveSpaceForBannerAds()
	{
		RestoreScrollingListsFromBannerAds();
	}

    protected override void OnEnableScreen()
    {
        
    }

    /// <summary>
    /// Unsubscribes itself, so later GameDataReceived events do not touch this handler.
    /// </summary>
    void GeneralGameDataReceived()
    {
        hasGeneralGameDataBeenReceived = true;
        UserData.GameDataReceived -= GeneralGameDataReceived;
    }

	private void CheckForDeviceToken()
	{
		// Waits until a user id exists (zero or more); after that the attempt is made once per
		// instance.
		if (!deviceTokenSent && UserData.UserID >= 0)
		{
			string token = string.Empty;
			string type = string.Empty;
			// The flag is set before the token check, so a later frame does not retry even if no
			// command was sent.
			deviceTokenSent = true;
	
			if (token != string.Empty && type != string.Empty)
			{
				Debug.Log("Device token found: " + token);
				CreateInstallationCommand command = new CreateInstallationCommand();
				command.UserId = UserData.UserID;
				command.DeviceType = type;
				command.DeviceToken = token;
				WebServiceManager.ExecuteCommand<DtoBase>(command,
					response =>
					{
						Debug.Log("Registered device token with the server.");
					},
					errMsg =>
					{
								Debug.Log("Device Token failed to register with server.");
					}, false);
			}
		}
	}
    
    void CheckPushNotifications()
    {
    }
	
    /// <summary>
    /// Called by the Android plugin for pushes received while running. It reloads user tables and,
    /// unless a count request is already pending, forces a new count on the next poll.
    /// </summary>
    void AndroidPushNotificationReceivedCB()
    {
		if(!isWaitingForMessages)
		{
			hasServerBeenChecked = false;
			TableManager.RetrieveUserTables();
		}  
    }

    #region Parse Notification Functions

    private void CheckForParseObjectId()
    {
        // Only Android and WP8Player builds register an object id.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
        {
            if (!parseObjectIdSent)
            {
                string parseObjectId = null;
                parseObjectId = androidParseInterface.GetObjectId();

                // Until both the user id and the plugin's object id are available, this returns
                // and is retried next frame.
                if (UserData.UserID >= 0 && parseObjectId != null)
                {
                    Debug.Log("InboxScreen::CheckForParseObjectId - Parse Installation Id: " + parseObjectId);

                    SaveParseObjectIdCommand command = new SaveParseObjectIdCommand();
                    command.UserId = UserData.UserID;
                    command.ObjectId = parseObjectId;
                    WebServiceManager.ExecuteUncheckedCommand<DtoBase>(command,
                        response =>
                        {
                            Debug.Log("InboxScreen::CheckForParseObjectId - Saved Parse object ID to the server.");
                        }, false);

                    // Marked as sent when the command is issued, not when the server confirms, so
                    // a failed save is not retried by this instance.
                    parseObjectIdSent = true;
                }
            }
        }
    }

    #endregion

    private void CheckForWindowsChannelUri()
    {
    }

    /// <summary>
    /// Used before rebuilding the list.
    /// </summary>
    void ClearNotes()
    {
        for (int i = 0; i < noteObjects.Count; i++)
        {
            // DestroyImmediate removes the children now rather than at frame end, so the later
            // grid.Reposition in the same frame does not lay out the old notes.
            DestroyImmediate(noteObjects[i]);
        }
        
        noteObjects.Clear();

        SetBadgeIcon(-1);
    }

    void SetBadgeIcon(int badgeNumber)
    {
    }

    /// <summary>
    /// Handles an incoming request from a friend. It acts only while the stored request is still in
    /// the Sent state, then moves it to Seen. Both InitializeNote and GetUnreadMessageCountSuccess
    /// call this, so whichever sees the note first does the work and later calls do nothing.
    /// </summary>
    void FriendRequestReceived(string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        FriendRequestData request = UserData.GetReceivedFriendRequest(facebookId, requestId, requestType, itemId);
        
        // Make sure a request was found and that it's new (to prevent multiple messages from the same character)
        if (request.state == FriendRequestData.RequestStates.Sent && UserData.FacebookData != null)
        {
            // Set to read, so it doesn't get queued up again and update the server otherwise the inbox won't count correctly
            request.state = FriendRequestData.RequestStates.Seen;
            // Local state is saved before the server update and the manager notifications.
            UserData.SaveUserData(true);

            UpdateFriendRequestCommand command = new UpdateFriendRequestCommand();
            command.facebookId = UserData.FacebookData.Id;
            command.requestId = requestId;
            // The server reply is not inspected; only the request id and the player's own Facebook
            // id are sent.
            WebServiceManager.ExecuteCommand<DtoBase>(command, (response) => {}, null, true);

            if (requestType == FriendRequestData.RequestTypes.Powerup)
            {
                PowerupManager.ReceivedRequestPowerupNotification(facebookId, itemId);
            }
            
            if(requestType == FriendRequestData.RequestTypes.Lives)
            {
                ProgressionManager.ReceivedRequestLivesNotification(facebookId);
            }
        }
    }

    /// <summary>
    /// Handles a friend granting one of the player's own requests. It accepts Sent or Seen, so a
    /// request first marked Seen can still be granted, while Granted or Consumed requests are
    /// ignored and are not rewarded twice.
    /// </summary>
    void GrantFriendRequestReceived(string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        FriendRequestData request = UserData.GetSentFriendRequest(facebookId, requestId, requestType, itemId);
        
        // Make sure a request was found and that it's new (to prevent multiple messages from the same character)
        if (request.state == FriendRequestData.RequestStates.Sent || request.state == FriendRequestData.RequestStates.Seen)
        {       
            // A powerup moves to Granted. Lives are added immediately and the request becomes
            // Consumed. Any other request type keeps its state but is still saved and reported
            // below.
            if (requestType == FriendRequestData.RequestTypes.Powerup)
            {
                request.state = FriendRequestData.RequestStates.Granted;
            }
            else if (requestType == FriendRequestData.RequestTypes.Lives)
            {
                ProgressionManager.AddMoreLives(ProgressionManager.RequestLivesAmount);
                request.state = FriendRequestData.RequestStates.Consumed;
            }

            UserData.SaveUserData(true);

            UpdateFriendRequestCommand command = new UpdateFriendRequestCommand();
            command.facebookId = UserData.FacebookData.Id;
            command.requestId = requestId;
            WebServiceManager.ExecuteCommand<DtoBase>(command, (response) => {}, null, true);

            if (requestType == FriendRequestData.RequestTypes.Powerup)
            {
                PowerupManager.ReceivedGrantRequestPowerupNotification(facebookId, itemId);
            }
            
            if(requestType == FriendRequestData.RequestTypes.Lives)
            {
                ProgressionManager.ReceivedGrantRequestLivesNotification(facebookId);
            }
        }
    }

    /// <summary>
    /// Records results to history only when the data is consistent. Example: numTop 3 with
    /// topPlacers of length 3 and topScores of length 2 fails the length check, so an error is
    /// logged and nothing is recorded.
    /// </summary>
    void TableResultsReceived(int tableId, int age, 
                              int tier, int place, 
                              int numTop, int[] topPlacers, 
                              int[] topScores, int userScore)
    {
        Debug.Log("InboxScreen::TableResultsReceived - Table results note received on table: " + tableId);
        if (numTop <= 0 || topPlacers == null || topScores == null || topPlacers.Length != topScores.Length)
        {
            Debug.LogError("InboxScreen::TableResultsReceived - Table results has bad data.");
        }
        else
        {
            UserData.RecordTableResultsToHistory(tableId, age, tier, place, numTop, topPlacers, topScores, userScore);
        }
    }

    /// <summary>
    /// Final step of the preload chain, run after tables (and, if needed, friends) have loaded, so
    /// table and friend lookups in InitializeNote find current data.
    /// </summary>
    void InitializeNotes()
    {
        // Clear out the screen
        ClearNotes();
       
        
        // If there are any notes, create them
        for (int i = 0; i < notifications.Count; i++)
        {
            GameObject note = InitializeNote(notifications[i]);
            
            if( note != null )
            {
                // Zero-padded index, e.g. i = 7 gives notification0007. The index comes from the
                // notifications list, so notes skipped by InitializeNote leave gaps in the
                // numbering.
                note.name = string.Format("notification{0:0000}", i);
                noteObjects.Add(note);
            }
        }
        
        // The grid is laid out once after all children are added, and the scroll view is reset to
        // its start position.
        grid.Reposition();
        scrollView.SetDragAmount(0, 0, false);

        // Preload succeeds here even if every notification was skipped and no note object was
        // created.
        OnPreloadSuccess();
    }

    /// <summary>
    /// Parses one notification and returns a new note object under the grid, or null when the type
    /// shows nothing or its data cannot be used. Friend and table results notes also apply their
    /// side effects here, so building the inbox can change saved user data.
    /// </summary>
    GameObject InitializeNote(NotificationResponse note)
    {
        int tableId, age, tier, place, userScore, numTop;
        int[] rankList;
        int[] scoreList;
        int friendRequestId = 0;
        String facebookId = null;
        FriendRequestData.RequestTypes friendRequestType = default(FriendRequestData.RequestTypes);
        int itemId = 0;

        GameObject noteObject = null;
        
        // ParseNote fills the shared tokens field; each case below reads its fields from that same
        // list.
        NotificationParser.NotificationTypes type = NotificationParser.ParseNote(note.Text, tokens);
        switch (type)
        {

            // Table end notes produce no inbox entry.
            case NotificationParser.NotificationTypes.TableEndNote:
                Debug.Log("InboxScreen::InitializeNote -Table end note received");
                break;
            case NotificationParser.NotificationTypes.TableResultsNote:
                // Table results are recorded to history but return no note object.
                if(NotificationParser.ParseTableResultsNote(tokens,
                    out tableId, out age,
                    out tier, out place,
                    out numTop, out rankList,
                    out scoreList, out userScore))
                {
                    TableResultsReceived(tableId, age, tier, place, numTop, rankList, scoreList, userScore);
                    Debug.Log("InboxScreen::InitializeNote -Table results received for table " + tableId);
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.TableReminder:
                if(NotificationParser.ParseTableReminderNote(tokens, out tableId, out age))
                {
                    // We might have since joined another table
                    // Only show table reminders for people still on them.
                    if (TableManager.IsTableLoaded(tableId))
                    {
                        // Both IsTableLoaded and a non-null GetTableByID are required before a
                        // note is created for a table.
                        PokerTableResponse table = TableManager.GetTableByID(tableId);
    
                        if (table != null)
                        {
                            noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                            // Searching with includeInactive true finds the Notification even on
                            // inactive children of the prefab; the first match is initialized.
                            noteObject.GetComponentsInChildren<Notification>(true)[0].
                                InitializeAsReminderNote(note.Read, note.Date, table);
                        }
                        else
                        {
                            Debug.Log("InboxScreen::InitializeNote - Received Notification for a table that the user left or was deleted. Type: " + type);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.DebuggingNote:
                string notificationText;
                // Debugging notes only need their text token and do not depend on table or friend
                // data.
                if(NotificationParser.ParseDebuggingNote(tokens, out notificationText))
                {
                    noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                    noteObject.GetComponentsInChildren<Notification>(true)[0].InitializeAsDebuggingNote(note.Read, note.Date, notificationText);
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.TableInvitation:
                if(NotificationParser.ParseTableInvitationNote(tokens, out tableId, out facebookId))
                {
                    // We might have since left this table
                    // Only show table reminders for people still on them.
                    if (TableManager.IsTableLoaded(tableId))
                    {
                        PokerTableResponse table = TableManager.GetTableByID(tableId);
               
                        if (table != null)
                        {
                            noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                            noteObject.GetComponentsInChildren<Notification>(true)[0].
                                InitializeAsTableInviteNote(note.Read, note.Date, table, facebookId);
                        }
                        else
                        {
                            Debug.Log("InboxScreen::InitializeNote - Received Notification for a table that the user left or was deleted. Type: " + type);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.UserScoreWasBeat:
                if (NotificationParser.ParseUserScoreWasBeatNote(tokens, out tableId, out facebookId, out place))
                {
                    // The table may have been removed since this notification was sent
                    if (TableManager.IsTableLoaded(tableId))
                    {
                        PokerTableResponse table = TableManager.GetTableByID(tableId);
                        if (table != null)
                        {
                            noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                            noteObject.GetComponentsInChildren<Notification>(true)[0].
                                InitializeAsUserBeatScoreNote(note.Read, note.Date, table, facebookId);
                        }
                        else
                        {
                            Debug.Log("InboxScreen::InitializeNote - Received Notification for a table that the user left or was deleted. Type: " + type);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.UserNudged:
                if (NotificationParser.ParseUserNudgedNote(tokens, out tableId, out facebookId))
                {
                    // The table may have been removed since this notification was sent
                    if (TableManager.IsTableLoaded(tableId))
                    {
                        PokerTableResponse table = TableManager.GetTableByID(tableId);
                        if (table != null)
                        {
                            noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                            noteObject.GetComponentsInChildren<Notification>(true)[0].
                                InitializeAsUserNudgedNote(note.Read, note.Date, table, facebookId);
                        }
                        else
                        {
                            Debug.Log("InboxScreen::InitializeNote - Received Notification for a table that the user left or was deleted. Type: " + type);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.FriendRequest:
                // The request's state is updated before the note is shown, so the note appears
                // even when FriendRequestReceived finds the request already Seen.
                if (NotificationParser.ParseFriendRequestNote(tokens, out facebookId, out friendRequestId, out friendRequestType, out itemId))
                {
                    FriendRequestReceived(facebookId, friendRequestId, friendRequestType, itemId);

                    noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                    noteObject.GetComponentsInChildren<Notification>(true)[0].
                        InitializeAsFriendRequestNote(note.Read, note.Date, facebookId, friendRequestId, friendRequestType, itemId);
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.GrantFriendRequest:
                // Lives or powerup state is applied before the note is created, and the note is
                // shown whether or not anything was granted this time.
                if (NotificationParser.ParseGrantFriendRequestNote(tokens, out facebookId, out friendRequestId, out friendRequestType, out itemId))
                {
                    GrantFriendRequestReceived(facebookId, friendRequestId, friendRequestType, itemId);

                    noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                    noteObject.GetComponentsInChildren<Notification>(true)[0].
                        InitializeAsGrantFriendRequestNote(note.Read, note.Date, facebookId, friendRequestId, friendRequestType, itemId);
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            case NotificationParser.NotificationTypes.TableAboutToDie:
                if (NotificationParser.ParseTableAboutToDieNote(tokens, out tableId))
                {
                    // The table may have been removed since this notification was sent
                    if (TableManager.IsTableLoaded(tableId))
                    {
                        PokerTableResponse table = TableManager.GetTableByID(tableId);
                        if (table != null)
                        {
                            noteObject = NGUITools.AddChild(grid.gameObject, notePrefab);
                            noteObject.GetComponentsInChildren<Notification>(true)[0].
                                InitializeAsTableAboutToDieNote(note.Read, note.Date, table);
                        }
                        else
                        {
                            Debug.Log("InboxScreen::InitializeNote - Received Notification for a table that the user left or was deleted. Type: " + type);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("InboxScreen::InitializeNote - Error reading notification. Type: " + type);
                }
                break;
            // Unknown and unhandled types return null, so they are left out of the inbox.
            case NotificationParser.NotificationTypes.Unknown:
                Debug.LogWarning("InboxScreen::InitializeNote - Unsuccessfully attempted to parse server notification: " + note);
                break;
            default:
                 Debug.LogError("InboxScreen::InitializeNote - Unhandled notification type: " + note);
                break;
        }

        return noteObject;
    }

    #region iOS Notification Functions

    void HandleiOSNotifications()
    {
    }

    #endregion

    #region Android Notification Functions

    /// <summary>
    /// Reads a pending push payload from the Android plugin. It runs from Awake and on resume, so a
    /// cold start or a resume caused by a push is both logged to analytics and followed by a table
    /// reload.
    /// </summary>
    void HandleAndroidNotifications()
    {
        androidParseInterface.CheckForPushNotificationData();
        string pushNotificationPayload = androidParseInterface.GetPushNotificationPayload();

        // Without a payload nothing is changed and the plugin data is not cleared.
        if (!string.IsNullOrEmpty(pushNotificationPayload))
        {
	        TableManager.RetrieveUserTables();

            Debug.Log("Notification Received and Logged : " + pushNotificationPayload);
            // The note is parsed only for its type name for analytics; the tokens are not used
            // further here.
            NotificationParser.NotificationTypes type = NotificationParser.ParseNote(pushNotificationPayload, tokens);
            AnalyticsManager.LogApplicationOpenedFromPushNotification(type.ToString());

            // Clearing the plugin's data stops the next resume from handling the same payload
            // again.
            androidParseInterface.ClearNotifications();
            Debug.Log("Notification Data Cleared");
        }
    }

    #endregion

    void GameplayStarted()
    {
        isGameplayActive = true;
    }
    
    void GameplayEnded()
    {
        isGameplayActive = false;
    }

    /// <summary>
    /// A profile change forces a new count unless a request is already in flight.
    /// </summary>
    void ProfileChanged()
    {
		if(!isWaitingForMessages)
		{
			hasServerBeenChecked = false;
		}
    }

    /// <summary>
    /// Sends a count request only when no count has been requested since the last reset, none is
    /// pending, the player is online, no gameplay is running and general game data has arrived.
    /// </summary>
    void GetUnreadMessageCount()
    {
        if (!hasServerBeenChecked && !isWaitingForMessages && UserData.IsOnlinePlayer && !isGameplayActive && hasGeneralGameDataBeenReceived)
        {        
            // Both flags are set before the command is sent, so later frames skip this even if the
            // reply arrives several frames later.
            hasServerBeenChecked = true;
            isWaitingForMessages = true;

            GetUnreadMessageCountCommand command = new GetUnreadMessageCountCommand();
            command.UserId = UserData.UserID;
            WebServiceManager.ExecuteCommand<GetUnreadMessageCountResponse>(command, GetUnreadMessageCountSuccess, GetUnreadMessageCountFailure, false);
        }
    }

    /// <summary>
    /// Applies friend request side effects from the unread messages and publishes counts that
    /// exclude table end and table results notes, which are not shown as inbox items.
    /// </summary>
    public void GetUnreadMessageCountSuccess(GetUnreadMessageCountResponse response)
    {
        if (response == null)
        {
            return;
        }

        int totalMessageCount = response.NumTotal;
        int unreadMessageCount = 0;
        string facebookId = null;
        FriendRequestData.RequestTypes friendRequestType = default(FriendRequestData.RequestTypes);
        int friendRequestId = 0, itemId = 0;

        if (response.UnreadMessages != null)
        {
            unreadMessageCount = response.UnreadMessages.Count;
            // A local list, separate from the tokens field, so this reply does not overwrite
            // tokens used by the preload chain.
            List<string> tokens = new List<string>();

            foreach (var message in response.UnreadMessages)
            {
                switch (NotificationParser.ParseNote(message, tokens))
                {
                    case NotificationParser.NotificationTypes.FriendRequest:
                        if (NotificationParser.ParseFriendRequestNote(tokens, out facebookId, out friendRequestId, out friendRequestType, out itemId))
                        {
                            FriendRequestReceived(facebookId, friendRequestId, friendRequestType, itemId);
                        }

                        break;

                    case NotificationParser.NotificationTypes.GrantFriendRequest:
                        if (NotificationParser.ParseGrantFriendRequestNote(tokens, out facebookId, out friendRequestId, out friendRequestType, out itemId))
                        {
                            GrantFriendRequestReceived(facebookId, friendRequestId, friendRequestType, itemId);
                        }
                        break;
                    case NotificationParser.NotificationTypes.TableResultsNote:
                        // Table notes are removed from both counts. Example: NumTotal 5 with 3
                        // unread, one of them a table end note and one a table results note, gives
                        // TotalMessageCount 3 and UnreadMessageCount 1.
                        totalMessageCount--;
                        unreadMessageCount--;
                        int tableId, age, tier, place, numTop, userScore;
                        int[] ranks;
                        int[] scores;
                        if (NotificationParser.ParseTableResultsNote(tokens, out tableId, out age, out tier, out place, out numTop, out ranks, out scores, out userScore))
                        {
                            TableResultsReceived(tableId, age, tier, place, numTop, ranks, scores, userScore);
                        }
                        break;
                    case NotificationParser.NotificationTypes.TableEndNote:
                        totalMessageCount--;
                        unreadMessageCount--;
                        break;
                    default:

                        break;
                }
            }
        }

        // Clamped because the decrements can push a count below zero when NumTotal does not
        // include the unread table notes.
        TotalMessageCount = Mathf.Max(totalMessageCount, 0);
        UnreadMessageCount = Mathf.Max(unreadMessageCount, 0);
        // Cleared before the event fires, so listeners and later frames can trigger another
        // request.
        isWaitingForMessages = false;

        if (MessageCountChanged != null)
        {
            MessageCountChanged();
        }

        SetBadgeIcon(UnreadMessageCount);
    }

    /// <summary>
    /// Only the pending flag is cleared. hasServerBeenChecked stays true, so no retry happens until
    /// resume, a push, a profile change or SimulatePushNotification clears it.
    /// </summary>
    void GetUnreadMessageCountFailure(string errMsg)
    {
        isWaitingForMessages = false;
    }

    #region Server Summoned Note Functions

    /// <summary>
    /// Starts the preload chain for online players. Its success or failure callback decides whether
    /// the screen finishes preloading.
    /// </summary>
    void CheckServerForMessages()
    {
        CollectNotificationsCommand command = new CollectNotificationsCommand();
        command.userId = UserData.UserID;
        WebServiceManager.ExecuteCommand<CollectNotificationsResponse>(command, CheckServerForMessagesSuccess, CheckServerForMessagesFailure, false);
    }

    /// <summary>
    /// The unread count is zeroed here because collecting the notifications counts as reading them.
    /// </summary>
    void CheckServerForMessagesSuccess(CollectNotificationsResponse response)
    {
        Debug.Log("Number of Notifications received: " + response.notifications.Count);

        UnreadMessageCount = 0;
        if (MessageCountChanged != null)
        {
            MessageCountChanged();
        }

        // With no notifications, preload succeeds without loading tables or friends and without
        // rebuilding the note list.
        if (response.notifications.Count > 0)
        {
            HandleNotesFromServer(response.notifications);
        }
        else
        {
            OnPreloadSuccess();
        }
    }

    void CheckServerForMessagesFailure(string errMsg)
    {
        OnPreloadFailure();
    }

    /// <summary>
    /// The server list is copied into the field so that later callbacks read a stable, sorted set.
    /// </summary>
    void HandleNotesFromServer(List<NotificationResponse> notes)
    {
        notifications.Clear();
        for (int i = 0; i < notes.Count; i++) {
            notifications.Add(notes[i]);
        }

        // Sorted newest first using NotificationSortFunc before any note is built.
        notifications.Sort(NotificationSortFunc);

        // Handlers are attached before RetrieveUserTables so that a result reported during the
        // call is still caught.
        TableManager.UpdateUserTablesSuccess += TableDataCollectedSuccess;
        TableManager.UpdateUserTablesFailure += TableDataCollectedFailure;
        TableManager.RetrieveUserTables();
    }

    /// <summary>
    /// Detaches both table handlers first, so later table reloads, such as those from pushes, do
    /// not re-run this chain.
    /// </summary>
    private void TableDataCollectedSuccess()
    {
        TableManager.UpdateUserTablesSuccess -= TableDataCollectedSuccess;
        TableManager.UpdateUserTablesFailure -= TableDataCollectedFailure;

        bool retrieveFriends = false;
        // Scans for any note that needs the friends list; the loop stops at the first such note.
        // Example: with a reminder, a nudge and a debugging note, the scan stops at the nudge and
        // loads friends.
        for (int i = 0; i < notifications.Count; i++)
        {
            NotificationParser.NotificationTypes type = NotificationParser.ParseNote(notifications[i].Text, tokens);
            switch (type)
            {
                case NotificationParser.NotificationTypes.UserScoreWasBeat:
                case NotificationParser.NotificationTypes.TableInvitation:
                case NotificationParser.NotificationTypes.UserNudged:
                case NotificationParser.NotificationTypes.FriendRequest:
                case NotificationParser.NotificationTypes.GrantFriendRequest:
                    retrieveFriends = true;
                    break;
                case NotificationParser.NotificationTypes.Unknown:
                case NotificationParser.NotificationTypes.TableEndNote:
                case NotificationParser.NotificationTypes.TableResultsNote:
                case NotificationParser.NotificationTypes.TableReminder:
                case NotificationParser.NotificationTypes.DebuggingNote:
                case NotificationParser.NotificationTypes.UnknownUserNudged:
                case NotificationParser.NotificationTypes.UserBet:
	            case NotificationParser.NotificationTypes.CurrentServerTime:
                default:
                    break;
            }

            if (retrieveFriends)
            {
                break;
            }
        }

        // Friend-dependent notes wait for the friends list; otherwise the notes are built at once.
        if (retrieveFriends)
        {
            RetrieveFacebookFriends();
            
        }
        else
        {
            InitializeNotes();
        }
    }

    /// <summary>
    /// Detaches both table handlers, then fails the preload, which shows the popup from
    /// OnPreloadFailure.
    /// </summary>
    private void TableDataCollectedFailure()
    {
        Debug.Log("Failed to handle notifications.");

        TableManager.UpdateUserTablesSuccess -= TableDataCollectedSuccess;
        TableManager.UpdateUserTablesFailure -= TableDataCollectedFailure;

        OnPreloadFailure();
    }

    /// <summary>
    /// Attaches both handlers before requesting the friends list; each handler removes both, so
    /// only one of them runs per request.
    /// </summary>
    void RetrieveFacebookFriends()
    {
        SocialMediaManager.FriendsListLoadedSuccess += RetrieveFacebookFriendsSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure += RetrieveFacebookFriendsFailureHandler;
        SocialMediaManager.RetrieveFriendsList();
    }

    /// <summary>
    /// Once the friends list has loaded, builds the notes and completes the preload.
    /// </summary>
    void RetrieveFacebookFriendsSuccessHandler()
    {
        SocialMediaManager.FriendsListLoadedSuccess -= RetrieveFacebookFriendsSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure -= RetrieveFacebookFriendsFailureHandler;
        InitializeNotes();
    }

    /// <summary>
    /// A friends list failure fails the whole preload, and no notes are built even for notes that
    /// do not need friend data.
    /// </summary>
    void RetrieveFacebookFriendsFailureHandler()
    {
        SocialMediaManager.FriendsListLoadedSuccess -= RetrieveFacebookFriendsSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure -= RetrieveFacebookFriendsFailureHandler;

        Debug.Log("Failed to load friends list for notifications.");
        OnPreloadFailure();
    }

    #endregion
}
