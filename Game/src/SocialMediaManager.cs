using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JsonFx.Json;
using Prime31;
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class SocialMediaManager : MonoBehaviour
{
    public const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";

    public const string FACEBOOK_INVITE_OBJ_ID = "YOUR_FACEBOOK_INVITE_OBJECT_ID";
    public const string FACEBOOK_LIFE_OBJ_ID = "YOUR_FACEBOOK_LIFE_OBJECT_ID";
    public const string FACEBOOK_POWERUP_OBJ_ID = "YOUR_FACEBOOK_POWERUP_OBJECT_ID";

    const string swapDropURL = "http://www.game.example";
    const string bradaNoURL = "http://www.studio.example";
    const string imageURL = "http://www.studio.example/share_image.png?v=1";

    static Action onSuccess;
    static Action onFailure;
    static Func<FacebookUser, string> pm;

    private static Dictionary<string, FacebookUser> facebookUserCache = new Dictionary<string, FacebookUser>();
    public static Dictionary<string, FacebookUser> FacebookUserCache { get { return facebookUserCache; } }

    public static int currentFBUserDownloadCalls = 0;
    public static bool IsDownloadingFacebookUsers { get { return currentFBUserDownloadCalls != 0; } }

    public static event Action<GameObject> MyFacebookProfileLoadCompleted;

    public static event Action FriendsListLoadedSuccess;
    public static event Action FriendsListLoadedFailure;

    public static event Action FacebookLoginStarted;
    public static event Action FacebookLoginSuccess;
    public static event Action<string> FacebookLoginFailure;
    public static event Action FacebookLogout;

    public static event Action<IEnumerable<FacebookUser>> FacebookInviteSuccess;
    public static event Action FacebookInviteFailure;


    #region Facebook InviteFriends Members
    public static FacebookUser MyFacebookProfile { get; set; }
    public static List<FacebookUser> FriendsList { get; set; }
    public static bool FacebookIsBeingInitialized { get; set; }
    public static bool FacebookHasBeenInitialized { get; set; }
    #endregion

    #region Unity Methods
    void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            CheckForOpenFromFacebook_PlatformSpecific();
        }
    }

    private void Awake()
    {
        CheckForOpenFromFacebook_PlatformSpecific();
    }
    #endregion

    #region Login/Logout
    public static void InitializeFacebook()
    {
        OnFacebookLoginStarted();

        if (CheatManager.ForceFacebookCallsToFail)
        {
            OnFacebookLoginFailed("Failure forced through CheatManager");
            return;
        }

        if (FacebookHasBeenInitialized)
        {
            // notify the handlers that we've already been logged in
            OnFacebookLoginSuccess();
        }
        else
        {
            InitializeFacebook_PlatformSpecific();
        }
    }

    public static void CancelInitializeFacebook()
    {
        if (FacebookHasBeenInitialized == false)
        {
            CancelInitializeFacebook_PlatformSpecific();
        }
    }

    private static void OnFacebookLoginStarted()
    {
        FacebookIsBeingInitialized = true;
        if (FacebookLoginStarted != null)
        {
            FacebookLoginStarted();
        }
    }

    private static void OnFacebookLoginSuccess()
    {
        FacebookIsBeingInitialized = false;
        FacebookHasBeenInitialized = true;
        if (FacebookLoginSuccess != null)
        {
            FacebookLoginSuccess();
        }
    }

    private static void OnFacebookLoginFailed(string error = "")
    {
        if (string.IsNullOrEmpty(error))
        {
            error = "No error message provided";
        }
        Debug.Log("Facebook Login Failed - " + error);
        FacebookIsBeingInitialized = false;
        FacebookHasBeenInitialized = false;

        AnalyticsManager.LogFacebookLoginFailed();

        if (FacebookLoginFailure != null)
        {
            FacebookLoginFailure(error);
        }
    }

    private static void GetMeSuccessHandler(FacebookUser user)
    {
        Debug.Log(user);
        AnalyticsManager.LogFacebookLogin(UserData.OverallScenarioProgress);
        MyFacebookProfile = user;
        if (!FacebookUserCache.ContainsKey(user.Id))
        {
            FacebookUserCache.Add(user.Id, user);
        }
        OnFacebookLoginSuccess();
    }

    private static void GetMeFailureHandler()
    {
        OnFacebookLoginFailed(string.Empty);
    }

    public static void SignOutOfFacebook()
    {
        if (FacebookHasBeenInitialized)
        {
            MyFacebookProfile = null;

            FacebookUserCache.Clear();
            FriendsList = null;
            FacebookHasBeenInitialized = false;
            FacebookIsBeingInitialized = false;

            WebServiceManager.ExecuteUncheckedCommand<DtoBase>(new LogOutCommand { UserId = UserData.UserID }, null, false, 5, 1);

            SignOutOfFacebook_PlatformSpecific();

            if (FacebookLogout != null)
            {
                FacebookLogout();
            }
        }
    }
    #endregion

    #region Friends List
    public static void RetrieveFriendsList()
    {
        ++currentFBUserDownloadCalls;

        if (CheatManager.ForceFacebookCallsToFail)
        {
            Debug.Log("RetrieveFriendsList failure forced by CheatManager");
            GetFriendsListFailure();
            return;
        }
        RetrieveFriendsList_PlatformSpecific();
    }

    private static void GetFriendsListSuccess(IEnumerable<FacebookUser> friendsList)
    {
        if (friendsList != null)
        {
            --currentFBUserDownloadCalls;

            if (FriendsList == null)
            {
                FriendsList = friendsList.ToList();
            }
            else
            {
                foreach (FacebookUser friend in friendsList)
                {
                    FacebookUser existingFriend = FriendsList.FirstOrDefault(f => { return f.Id == friend.Id; });
                    if (existingFriend == null)
                    {
                        FriendsList.Add(friend);
                    }
                }
            }

            foreach (FacebookUser user in friendsList)
            {
                if (user != null)
                {
                    FacebookUserCache[user.Id] = user;
                }
            }
            
            DetermineFacebookUsersWhoPlayCommand cmd = new DetermineFacebookUsersWhoPlayCommand
            {
                FacebookUserIds = friendsList.Select(friend => friend.Id).ToList()
            };

            WebServiceManager.ExecuteCommand<DetermineFacebookUsersWhoPlayResponse>(cmd, DetermineUsersWhoPlaySuccessHandler, DetermineUsersWhoPlayFailureHandler, false, 5, 1);

        }
    }

    private static void GetFriendsListFailure()
    {
        --currentFBUserDownloadCalls;
        Debug.Log("GetFriendsList web command failed.");

        if (FriendsListLoadedFailure != null)
        {
            FriendsListLoadedFailure();
        }
    }

    private static void DetermineUsersWhoPlaySuccessHandler(DetermineFacebookUsersWhoPlayResponse response)
    {
        if (response != null && response.Users != null && FriendsList != null)
        {
            foreach (FacebookUser fbUser in FriendsList)
            {
                if (response.Users.ContainsKey(fbUser.Id))
                {
                    fbUser.HasPlayed = response.Users[fbUser.Id];
                }
            }

            if (FriendsListLoadedSuccess != null)
            {
                FriendsListLoadedSuccess();
            }
        }
    }

    private static void DetermineUsersWhoPlayFailureHandler(string errMsg)
    {
        Debug.Log("DetermineUsersWhoPlay web command failed.");
    
        if (FriendsListLoadedFailure != null)
        {
            FriendsListLoadedFailure();
        }
    }
    #endregion

    #region Invite Friends

    public static void InviteFriendsWithRequest(string title, string message, AppRequestType requestType, List<string> suggestions)
    {
        if (CheatManager.ForceFacebookCallsToFail)
        {
            Debug.Log("InviteFriendsWithRequest failure forced by CheatManager");
            InviteFriendsWithRequestFailure();
            return;
        }

        InviteFriendsWithRequest_PlatformSpecific(title, message, requestType, suggestions);
    }

    private static void InviteFriendsWithRequestSuccess(IEnumerable<FacebookUser> invited)
    {
        var verifiedInvited = invited.ToList();
        if (FriendsList == null)
        {
            FriendsList = verifiedInvited;
        }
        else
        {
            for (int i = 0; i < verifiedInvited.Count; i++)
            {
                var cacheData = FriendsList.FirstOrDefault(f => { return f.Id == verifiedInvited[i].Id; });
                if (cacheData == null)
                {
                    FriendsList.Add(verifiedInvited[i]);
                }
                else
                {
                    verifiedInvited[i] = cacheData;
                }
            }
        }

        foreach (FacebookUser user in verifiedInvited)
        {
            if (user != null)
            {
                FacebookUserCache[user.Id] = user;
            }
        }

        if (FacebookInviteSuccess != null)
        {
            FacebookInviteSuccess(verifiedInvited);
        }
    }

    private static void InviteFriendsWithRequestFailure()
    {
        if (FacebookInviteFailure != null)
        {
            FacebookInviteFailure();
        }
    }

    static private string GetAppRequestObjectID(AppRequestType type)
    {
        switch ( type )
        {
            case AppRequestType.PowerupRequest:
                return FACEBOOK_POWERUP_OBJ_ID;

            case AppRequestType.LifeRequest:
                return FACEBOOK_LIFE_OBJ_ID;

            case AppRequestType.TableInvite:
                return FACEBOOK_INVITE_OBJ_ID;
        }
        
        return string.Empty;
    }
    
    static private string GetAppRequestActionType(AppRequestType type)
    {
        switch ( type )
        {
            case AppRequestType.PowerupRequest:
            case AppRequestType.LifeRequest:
                return "askfor";

            case AppRequestType.Nudge:
                return "turn";

            case AppRequestType.TableInvite:
                return "send";
        }

        return string.Empty;
    }
    
    static private void AddObjectIDAndActionTypeOptionsIfNecessary(AppRequestType type, Dictionary<string, string> options)
    {
        string action_type = GetAppRequestActionType(type);
        if ( action_type != string.Empty ) options.Add("action_type", action_type);
    
        string object_id = GetAppRequestObjectID(type);
        if ( object_id != string.Empty ) options.Add("object_id", object_id);
    }

    static List<string> ParseFriendsListFromURL(string url)
    {
        url = url.Replace('&', ' ');
        url = url.Replace('%', ' ');

        List<string> friends = new List<string>();
        foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(url, "5D=([0-9]+)"))
        {
            if (match.Groups.Count > 1)
            {
                string id = match.Groups[1].Value;
                friends.Add(id);
            }
        }
        return friends;
    }
    #endregion

    #region Facebook API Interaction

    /// <summary>
    /// Sends an app request dialog.
    /// </summary>
    public static void SendAppRequestToFriends(string title, string message, List<string> suggestions, AppRequestType requestType, Action onSuccess = null, Action onFailure = null)
    {
        if (FacebookHasBeenInitialized)
        {
            if (CheatManager.ForceFacebookCallsToFail)
            {
                Debug.Log("SendAppRequestToFriends failure forced by CheatManager");
                PostFailedHandler(onFailure, "SendAppRequestToFriends failure forced by CheatManager");
                return;
            }
            SendAppRequestToFriends_PlatformSpecific(title, message, suggestions, requestType, onSuccess, onFailure);
        }
        else
        {
            PostFailedHandler(onFailure, null);
        }
    }

    /// <summary>
    /// Sends a message to a friend.
    /// </summary>
    public static void SendMessageToFriend(string userId, string title, string description, string linkUrl, Action onSuccess = null, Action onFailure = null)
    {
        if (FacebookHasBeenInitialized)
        {
            if (CheatManager.ForceFacebookCallsToFail)
            {
                Debug.Log("SendMessageToFriend failure forced by CheatManager");
                PostFailedHandler(onFailure, "SendMessageToFriend failure forced by CheatManager");
                return;
            }

            SendMessageToFriend_PlatformSpecific(userId, title, description, linkUrl, onSuccess, onFailure);
        }
        else
        {
            PostFailedHandler(onFailure, null);
        }
    }

    /// <summary>
    /// Posts a message to the user's wall.
    /// </summary>
    public static void PostMessageToFacebook(string message, FacebookPostType type, Action onSuccess = null, Action onFailure = null)
    {
        if (FacebookHasBeenInitialized)
        {
            if (CheatManager.ForceFacebookCallsToFail)
            {
                PostFailedHandler(onFailure, "PostMessageToFacebook failure forced by CheatManager");
                return;
            }

            PostMessageToFacebook_PlatformSpecific(message, type, onSuccess, onFailure);
        }
        else
        {
            PostFailedHandler(onFailure, null);
        }
    }

    public static string LastPostingError { get; private set; }

    private static void PostSuccessHandler(Action onSuccess)
    {
        if (onSuccess != null)
        {
            onSuccess();
        }

        ProcessQueue();
    }

    private static void PostFailedHandler(Action onFailure, string error)
    {
        LastPostingError = error;
        if (onFailure != null)
        {
            onFailure();
        }

        ProcessQueue();
    }

    private static void LogP31Error(P31Error p31Error)
    {
        if (string.IsNullOrEmpty(p31Error.message))
        {
            Debug.Log("Facebook dialog failed. Probably user cancelled. Code: " + p31Error.code);
        }
        else
        {
            Debug.Log("Facebook dialog failed.\nCode: " + p31Error.code + "\nDomain: " + p31Error.domain + "\nMessage: " + p31Error.message);
        }
    }

    #endregion

    #region Download a Facebook User
    /// <summary>
    /// Gets an FB users name and profile by ID and passes the data back.
    /// Now takes an ID list and returns multiple users from that list
    /// </summary>
    public static void RetrieveFacebookUsers(IList<string> IDsToRetrieve, Action<IEnumerable<FacebookUser>> onSuccess, Action onFailure)
    {
        ++currentFBUserDownloadCalls;

        if (CheatManager.ForceFacebookCallsToFail)
        {
            Debug.Log("RetrieveFacebookUsers failure forced through CheatManager.");
            FacebookUsersRetrievedFailureHandler(onFailure);
            return;
        }
        
        List<FacebookUser> facebookUsersAlreadyRetrieved = new List<FacebookUser>(IDsToRetrieve.Count);
        IList<string> usersToRetrieveFromFacebook = new List<string>();
        foreach (var id in IDsToRetrieve)
        {
            if (FacebookUserCache.ContainsKey(id))
            {
                facebookUsersAlreadyRetrieved.Add(FacebookUserCache[id]);
            }
            else
            {
                usersToRetrieveFromFacebook.Add(id);
            }
        }

        Action<IEnumerable<FacebookUser>> facebookCallSuccessHandler = (users) =>
        {
            FacebookUsersRetrievedSuccessHandler(users.Concat(facebookUsersAlreadyRetrieved), onSuccess);
        };
        Action facebookCallFailureHandler = () =>
        {
            FacebookUsersRetrievedFailureHandler(onFailure);
        };

        if (usersToRetrieveFromFacebook.Count > 0)
        {
            FacebookLoader.GetUserData(usersToRetrieveFromFacebook, facebookCallSuccessHandler, facebookCallFailureHandler);
        }
        else
        {
            FacebookUsersRetrievedSuccessHandler(facebookUsersAlreadyRetrieved, onSuccess);
        }
    }

    private static void FacebookUsersRetrievedSuccessHandler(IEnumerable<FacebookUser> retrievedUsers, Action<IEnumerable<FacebookUser>> onSuccess)
    {
        --currentFBUserDownloadCalls;

        foreach (FacebookUser user in retrievedUsers)
        {
            FacebookUserCache[user.Id] = user;
        }

        if (onSuccess != null)
        {
            onSuccess(retrievedUsers);
        }
    }

    private static void FacebookUsersRetrievedFailureHandler(Action onFailure)
    {
        --currentFBUserDownloadCalls;

        Debug.Log("RetrieveFacebookUsers web command failed.");

        if (onFailure != null)
        {
            onFailure();
        }
    }

    private struct Command
    {
        public Action onFailure;
        public Action Execute;
        public Command(Action onFailure, Action function)
        {
            this.onFailure = onFailure;
            this.Execute = function;
        }
    }

    private static void PromptToLogin()
    {
        var facebookLoginPrompt = ReferenceManager.Object.FacebookLoginPrompt;
        FacebookLoginPrompt.PromptComplete += LoginPromptComplete;
        facebookLoginPrompt.Show();
    }

    private static void LoginPromptComplete(FacebookLoginPrompt.Result result)
    {
        FacebookLoginPrompt.PromptComplete -= LoginPromptComplete;
        switch (result)
        {
            case FacebookLoginPrompt.Result.Succeeded:
                ProcessQueue();
                break;
            case FacebookLoginPrompt.Result.Failed:
                ClearQueue();
                break;
            case FacebookLoginPrompt.Result.Cancelled:
                ClearQueue();
                break;
            default:
                Debug.LogError("Unhandled FacebookLoginPrompt.Result type: " + result + ". Defaulting to failure.");
                ClearQueue();
                break;
        }
    }

    static Queue<Command> commandQueue = new Queue<Command>();

    static void ProcessQueue()
    {
        if (commandQueue.Count > 0)
            commandQueue.Dequeue().Execute();        
    }

    static void ClearQueue()
    {
        while (commandQueue.Count > 0)
        {
            var command = commandQueue.Dequeue();
            if (command.onFailure != null)
                command.onFailure();
        }
    }
    #endregion

    private static void MyProfilePicLoaded(GameObject profilePicGameObject)
    {
        if (MyFacebookProfileLoadCompleted != null)
        {
            MyFacebookProfileLoadCompleted(profilePicGameObject);
        }
    }

    #region Platform Specific

    private static void InitializeFacebook_PlatformSpecific()
    {
#if UNITY_ANDROID
        FacebookAndroid.init(true);
        if (!FacebookAndroid.isSessionValid())
        {
            FacebookManager.sessionOpenedEvent += SessionOpenedEventHandler;
            FacebookManager.loginFailedEvent += LoginFailedHandler;
            FacebookManager.reauthorizationFailedEvent += LoginFailedHandler;
            FacebookAndroid.login();
        }
        else
        {
            SessionOpenedEventHandler();
        }
#endif
    }
    
    private static void CancelInitializeFacebook_PlatformSpecific()
    {
        FacebookManager.sessionOpenedEvent -= SessionOpenedEventHandler;
        FacebookManager.loginFailedEvent -= LoginFailedHandler;
        FacebookManager.reauthorizationFailedEvent -= LoginFailedHandler;
        
        OnFacebookLoginFailed("Timeout");
    }
    
    private static void SessionOpenedEventHandler()
    {
        FacebookManager.sessionOpenedEvent -= SessionOpenedEventHandler;
        FacebookManager.loginFailedEvent -= LoginFailedHandler;
        FacebookManager.reauthorizationFailedEvent -= LoginFailedHandler;

        FacebookLoader.GetMeAsync(GetMeSuccessHandler, GetMeFailureHandler);
    }
    
    private static void LoginFailedHandler(P31Error error)
    {
        FacebookManager.sessionOpenedEvent -= SessionOpenedEventHandler;
        FacebookManager.loginFailedEvent -= LoginFailedHandler;

        OnFacebookLoginFailed(error.ToString());
    }

    private static void SignOutOfFacebook_PlatformSpecific()
    {
#if UNITY_ANDROID
        if (FacebookAndroid.isSessionValid())
        {
            FacebookAndroid.logout();
        }
#endif
    }

    private static void CheckForOpenFromFacebook_PlatformSpecific()
    {
#if UNITY_ANDROID
        var url = FacebookAndroid.getAppLaunchUrl();
        if (!string.IsNullOrEmpty(url))
        {
            var unescaped = WWW.UnEscapeURL(url);
            unescaped = WWW.UnEscapeURL(unescaped);
   
            string requestID_param = "?request_ids=";
            if (unescaped.Contains(requestID_param))
            {
                if (FacebookAndroid.isSessionValid())
                {
                    // request_ids will be everything after request_ids=
                    var request_ids = unescaped.Substring(unescaped.IndexOf(requestID_param) + requestID_param.Length);
                    var endResult = request_ids.Split(new char[] { '&' })[0];

                    string[] requestIdArray = endResult.Split(new char[] { ',' });
   
                    foreach (var requestID in requestIdArray)
                    {
                        LogAndClearFacebookRequest(requestID);
                    }
                }
                else
                {
                    AnalyticsManager.LogApplicationOpenedFromFacebookRequest(AppRequestType.Unknown.ToString());
                }
            }
            else
            {
                Debug.Log("Facebook URL Doesn't Contain request_ids");
            }
        }
#endif
    }

    private static void RetrieveFriendsList_PlatformSpecific()
    {
#if UNITY_ANDROID
        FacebookLoader.GetFriendsList(0, 0, GetFriendsListSuccess, GetFriendsListFailure);
#endif
    }
    private static void LogAndClearFacebookRequest(string requestID)
    {
#if UNITY_ANDROID
        Facebook.instance.graphRequest(requestID, Prime31.HTTPVerb.GET, (string error, object requestObject) =>
        {
            if (error != null)
            {
                Debug.Log(string.Format("Failed to get request with ID {0}. Error: {1}", requestID, error));
            }
            else
            {
                if (requestObject != null)
                {
                    System.Collections.IDictionary dict = requestObject as System.Collections.IDictionary;
                    if (dict.Contains("data"))
                    {
                        string requestType = dict["data"] as string;
                        Debug.Log("App Opened From Facebook From Request Type - " + requestType);

                        AnalyticsManager.LogApplicationOpenedFromFacebookRequest(requestType);
                    }
                    else
                    {
                        Debug.Log("Request didn't contain data field.");
                        AnalyticsManager.LogApplicationOpenedFromFacebookRequest(AppRequestType.Unknown.ToString());
                    }
                    DeleteFacebookRequest(requestID);
                }
                else
                {
                    Debug.Log(string.Format("Failed to get request with ID {0}. No error message provided.", requestID));
                }
            }
        });
#endif
    }

    private static void DeleteFacebookRequest(string requestID)
    {
#if UNITY_ANDROID
        if (UserData.FacebookData != null)
        {
            var endPoint = requestID + "_" + UserData.FacebookData.Id;
            Debug.Log("Deleting Request: " + endPoint);
            Facebook.instance.graphRequest(endPoint, Prime31.HTTPVerb.DELETE, (string error, object requestObject) =>
            {
                if (error != null)
                {
                    Debug.Log(string.Format("Failed to delete request with ID {0}. Error: {1}", requestID, error));
                }
                else
                {
                    Debug.Log(string.Format("Request {0} successfuly deleted.", requestID));
                }
            });
        }
#endif
    }
    
    private static void InviteFriendsWithRequest_PlatformSpecific(string title, string message, AppRequestType requestType, List<string> suggestions)
    {
#if UNITY_ANDROID
        // create a dict for our options
        var suggestionsArray = new StringBuilder();
        foreach (var i in suggestions)
        {
            suggestionsArray.Append(i + ", ");
        }

        var options = new Dictionary<string,string>()
        {
            { "app_id", FACEBOOK_APP_ID },
            { "title", title },
            { "message", message }
        };
        
        AddObjectIDAndActionTypeOptionsIfNecessary(requestType, options);

        FacebookManager.dialogFailedEvent += InviteFriendsWithRequest_DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent += InviteFriendsWithRequest_DialogCompletedWithUrlHandler;
        FacebookAndroid.showDialog("apprequests", options);
#endif
    }

    private static void InviteFriendsWithRequest_DialogFailedHandler(P31Error p31Error)
    {
        FacebookManager.dialogFailedEvent -= InviteFriendsWithRequest_DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent -= InviteFriendsWithRequest_DialogCompletedWithUrlHandler;

        LogP31Error(p31Error);
        DialogFailed(p31Error.message);
        InviteFriendsWithRequestFailure();
    }

    private static void InviteFriendsWithRequest_DialogCompletedWithUrlHandler(string response)
    {
        FacebookManager.dialogFailedEvent -= InviteFriendsWithRequest_DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent -= InviteFriendsWithRequest_DialogCompletedWithUrlHandler;

        if (string.IsNullOrEmpty(response))
        {
            Debug.Log("Facebook dialog failed. Probably user cancelled.");
            InviteFriendsWithRequestFailure();
        }
        else
        {
            var invitedList = ParseFriendsListFromURL(response);
            FacebookLoader.GetRandomUsersAsync(invitedList, InviteFriendsWithRequestSuccess, InviteFriendsWithRequestFailure);
        }
    }

    private static void SendAppRequestToFriends_PlatformSpecific(string title, string message, List<string> suggestions, AppRequestType requestType, Action onSuccess, Action onFailure)
    {
#if UNITY_ANDROID
        // create a dict for our options
        var suggestionsArray = new StringBuilder();
        foreach (var i in suggestions)
        {
            suggestionsArray.Append(i + ", ");
        }

        var options = new Dictionary<string,string>()
        {
            { "app_id", FACEBOOK_APP_ID },
            { "title", title },
            { "message", message },
            { "suggestions", suggestionsArray.ToString() }
        };
        
        AddObjectIDAndActionTypeOptionsIfNecessary(requestType, options);

        SocialMediaManager.onSuccess = onSuccess;
        SocialMediaManager.onFailure = onFailure;

        FacebookManager.dialogFailedEvent += DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent += DialogCompletedWithUrlHandler;
        FacebookAndroid.showDialog("apprequests", options);
#endif
    }

    private static void SendMessageToFriend_PlatformSpecific(string userId, string title, string description, string linkUrl, Action onSuccess, Action onFailure)
    {
#if UNITY_ANDROID
        var options = new Dictionary<string, string>()
        {
            { "to", userId },
            { "name", title },
            { "description", description },
            { "link", linkUrl },
        };

        SocialMediaManager.onSuccess = onSuccess;
        SocialMediaManager.onFailure = onFailure;

        FacebookManager.dialogFailedEvent += DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent += DialogCompletedWithUrlHandler;
        FacebookAndroid.showDialog("feed", options);
#endif
    }

    private static void PostMessageToFacebook_PlatformSpecific(string message, FacebookPostType type, Action onSuccess, Action onFailure)
    {
#if UNITY_ANDROID
        var options = new Dictionary<string, string>()
        {
            { "picture", imageURL },
            { "caption", "Swap Drop Poker" },
            { "ref", type.ToString() },
        };

        SocialMediaManager.onSuccess = onSuccess;
        SocialMediaManager.onFailure = onFailure;
        FacebookManager.dialogFailedEvent += DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent += DialogCompletedWithUrlHandler;
        FacebookAndroid.showDialog("stream.publish", options);
#endif
    }

    private static void DialogCompletedWithUrlHandler(string response)
    {
        FacebookManager.dialogFailedEvent -= DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent -= DialogCompletedWithUrlHandler;

        if (string.IsNullOrEmpty(response))
        {
            Debug.Log("Facebook dialog failed. Probably user cancelled.");
            DialogFailed(null);
        }
        else
        {
            Action OnSuccessRef = onSuccess;
            onSuccess = null;
            PostSuccessHandler(OnSuccessRef);
        }
    }

    private static void DialogFailedHandler(P31Error p31Error)
    {
        FacebookManager.dialogFailedEvent -= DialogFailedHandler;
        FacebookManager.dialogCompletedWithUrlEvent -= DialogCompletedWithUrlHandler;

        LogP31Error(p31Error);
        DialogFailed(p31Error.message);
    }

    private static void DialogFailed(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            error = Localization.Get("375");
        }

        Action OnFailureRef = onFailure;
        onFailure = null;
        PostFailedHandler(OnFailureRef, error);
    }
#endregion
    #region Constants and Enums
    public enum FacebookPostType
    {
        None,
        HighScore,
        Levelup,
        TableRank1,
        TableRank2,
        WonTable,
    }

    public enum AppRequestType
    {
        TableInvite,
        PowerupRequest,
        LifeRequest,
        Nudge,
        Unknown
    }
    #endregion
}
