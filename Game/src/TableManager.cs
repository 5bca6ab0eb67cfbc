/*
 * Keeps the player's list of poker tables in sync with the web service and raises static events so
 * UI code can follow each request. MonitorTablesForExpiration is meant to be polled: it finds
 * tables whose reset time has passed, throttles requests by delayBetweenRetries, and sends one
 * update command, with a single immediate retry on failure. Retrieve, save, create, invite and
 * leave each send a command through WebServiceManager, and their handlers change UserTables. Most
 * of them bracket the request with OnUserTablesBeingUpdated and OnUserTablesUpdated, which set and
 * clear UserTablesBeingUpdated. GetTableByID reads tableMap, so every change to UserTables must be
 * followed by RebuildTableIDMap for lookups to see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;


public static class TableManager
{
    /// <summary>
    /// Used in seconds as the minimum gap between update requests after the last completed attempt,
    /// and also passed to ExecuteCommand for the update call.
    /// </summary>
    private const int delayBetweenRetries = 5;

    public static event Action UpdatingUserTables;
    public static event Action UpdateUserTablesSuccess;
    public static event Action UpdateUserTablesFailure;
    public static event Action<PokerTableResponse> CreateTableSuccess;
    public static event Action CreateTableFailure;
    public static event Action SaveTableUserSuccess;
    public static event Action SaveTableUserFailure;

    public static bool UserTablesBeingUpdated { get; private set; }
    /// <summary>
    /// True only while an update command from MonitorTablesForExpiration is in flight, so a polling
    /// caller doesn't send a second one.
    /// </summary>
    public static bool WaitingForTableResults { get; private set; }

    private static List<PokerTableResponse> userTables = new List<PokerTableResponse>();
    public static List<PokerTableResponse> UserTables
    {
        get { return userTables; }
        private set { userTables = value; }
    }

    /// <summary>
    /// Set on a successful update as well as on a final failure, so expiry polling waits
    /// delayBetweenRetries seconds after either before sending another request.
    /// </summary>
    private static DateTime lastUpdateFailureTime;
    /// <summary>
    /// Alternates on failures: the first failure clears it and retries at once, the next failure
    /// sets it back and reports failure.
    /// </summary>
    private static bool retryUpdateTables = true;
    /// <summary>
    /// Reused on every poll; it is cleared and refilled each time rather than reallocated.
    /// </summary>
    private static List<int> expiredTableIDs = new List<int>();

    /// <summary>
    /// Returns true only when specificTableToCheck is zero or more and that table is expired; with
    /// the default of -1 it only triggers the update and returns false. The result reflects expiry
    /// even when the throttle stops a request from being sent.
    /// </summary>
    public static bool MonitorTablesForExpiration(int specificTableToCheck = -1)
    {
        if (UserTables != null &&
            !UserTablesBeingUpdated &&
            !WaitingForTableResults)
        {
            DateTime utcNow = DateTime.UtcNow;

            expiredTableIDs.Clear();
            for (int i = 0; i < UserTables.Count; ++i)
            {
                // Tables with a non-negative id get a reset time shifted by the server clock
                // offset, and negative ids use the raw reset date. For example, with a reset at
                // 12:00 and an adjustment of +30 seconds, table 5 expires at 12:00:30, but table
                // -2 expires at 12:00.
                if ((UserTables[i].TableId >= 0 && utcNow >= UserTables[i].ResetDate + UserData.ServerTimeAdjustment) ||
                    (UserTables[i].TableId < 0 && utcNow >= UserTables[i].ResetDate))
                {
                    expiredTableIDs.Add(UserTables[i].TableId);
                }
            }

            bool updateTables = false;
            // A cheat flag forces one update even with no expired tables; it is reset so it fires
            // only once.
            if (CheatManager.ForceUpdateTables)
            {
                updateTables = true;
                CheatManager.ForceUpdateTables = false;
            }
            else if (expiredTableIDs.Count > 0)
            {
                TimeSpan timeSinceLastUpdateFailure = utcNow - lastUpdateFailureTime;
                // For example, if the last attempt finished 3 seconds ago, 3 is below 5, so no
                // request is sent and the next poll checks again.
                updateTables = (timeSinceLastUpdateFailure.TotalSeconds >= delayBetweenRetries);
            }

            if (updateTables)
            {
                WaitingForTableResults = true;
                OnUserTablesBeingUpdated();
                UpdateTablesCommand cmd = new UpdateTablesCommand()
                {
                    UserId = UserData.UserID,
                    ExpiredTables = expiredTableIDs
                };
                WebServiceManager.ExecuteCommand<UpdateTablesResponse>(cmd, UpdateTablesSuccess, UpdateTablesFailure, false, delayBetweenRetries, 1);
            }

            // Still false when the request was just sent, as long as specificTableToCheck is -1 or
            // not in the expired list.
            return (specificTableToCheck >= 0 && expiredTableIDs.Contains(specificTableToCheck));
        }
        else
        {
            return false;
        }
    }

    private static void UpdateTablesSuccess(UpdateTablesResponse response)
    {
        // Stamped on success too, which starts the same delay window before expired tables can
        // trigger another request.
        lastUpdateFailureTime = DateTime.UtcNow;
        
        WaitingForTableResults = false;
        Debug.Log("TableManager::UpdateTablesSuccess - Retrieved updated tables.");
        // Reuses the full-retrieve handler, so tables are renamed, sorted, swapped in and the map
        // rebuilt the same way as RetrieveUserTables.
        RetrieveTablesSuccessHandler(new RetrievePokerTablesResponse() { PokerTables = response.PokerTables });
        ScreenManager.InboxScreen.GetUnreadMessageCountSuccess(response.Results);
    }

    private static void UpdateTablesFailure(string errorMsg)
    {
        Debug.Log("TableManager::UpdateTablesFailure - Unable to retrieve updated tables: " + errorMsg);
        WaitingForTableResults = false;

        if (retryUpdateTables)
        {
            UnityEngine.Debug.Log("Retrying");
            retryUpdateTables = false;
            // Cleared by hand because MonitorTablesForExpiration does nothing while this flag or
            // WaitingForTableResults is set. lastUpdateFailureTime is not stamped yet, so the
            // retry is not held back by the throttle.
            UserTablesBeingUpdated = false;
            MonitorTablesForExpiration();
            return;
        }
        else
        {
            retryUpdateTables = true;
        }

        // Reached only on the second consecutive failure; listeners then get the failure event.
        lastUpdateFailureTime = DateTime.UtcNow;
        OnUserTablesUpdated(false);
    }

    private static Dictionary<int, PokerTableResponse> tableMap;

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated TableId, so table ids in UserTables
    /// must be unique. A null list leaves an empty map.
    /// </summary>
    public static void RebuildTableIDMap()
    {
        tableMap = new Dictionary<int, PokerTableResponse>();
        if (UserTables != null)
        {
            foreach (PokerTableResponse table in UserTables)
            {
                tableMap.Add(table.TableId, table);
            }
        }
    }

    /// <summary>
    /// A missing id is caught and logged, and null is returned, so callers must check the result.
    /// -1 returns null without a lookup. The map is built lazily on first use.
    /// </summary>
    public static PokerTableResponse GetTableByID(int id)
    {
        if (tableMap == null)
        {
            RebuildTableIDMap();
        }
        if (id == -1)
        {
            return null;
        }
        PokerTableResponse table = null;
        try
        {
            table = tableMap[id];
        }
        catch (Exception e)
        {
            Debug.LogWarning("TableManager::GetTableByID - Couldn't find table with id: " + id + ", exception: " + e.Message);
        }
        return table;
    }

    public static bool IsTableLoaded(int id)
    {
        if (UserTables != null)
        {
            PokerTableResponse table = UserTables.FirstOrDefault((t) => t.TableId == id);
            return table != null;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as any loaded table is public, and false for an empty or null list.
    /// </summary>
    public static bool IsOnAPublicTable()
    {
        if (userTables != null)
        {
            for (int i = 0; i < userTables.Count; ++i)
            {
                if (userTables[i].IsPublic == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the busy flag before notifying listeners, so handlers that read UserTablesBeingUpdated
    /// see true.
    /// </summary>
    private static void OnUserTablesBeingUpdated()
    {
        UserTablesBeingUpdated = true;
        if (UpdatingUserTables != null)
        {
            UpdatingUserTables();
        }
    }

    /// <summary>
    /// Always clears the busy flag first, whatever the outcome, and then raises exactly one of the
    /// two events.
    /// </summary>
    private static void OnUserTablesUpdated(bool success)
    {
        UserTablesBeingUpdated = false;
        if (success)
        {
            if (UpdateUserTablesSuccess != null)
            {
                UpdateUserTablesSuccess();
            }
        }
        else
        {
            if (UpdateUserTablesFailure != null)
            {
                UpdateUserTablesFailure();
            }
        }
    }

    /// <summary>
    /// Produces a score for descending sort. A positive high score is used as is. Otherwise recent
    /// play ranks higher: last played 3 days ago gives -300. Never played gives -1000000, which
    /// puts those users last unless another user's last play is more than 10000 days ago.
    /// </summary>
    public static int GetUserSortScore(PokerTableUserResponse user)
    {
        if (user.HighScore > 0)
        {
            return user.HighScore;
        }
        else if (user.LastPlayedDate == null)
        {
            return -1000000;
        }
        else
        {
            TimeSpan timeSinceLastAge = DateTime.UtcNow - user.LastPlayedDate.Value;
            return timeSinceLastAge.Days * -100;
        }
    }

    private static void SortTable(PokerTableResponse table)
    {
        // Lets UserData reconcile any locally recorded, unsynced history with this table before
        // its users are ordered.
        UserData.CheckUnsyncedTableHistory(table);

        table.Users = table.Users
            .OrderByDescending(user => GetUserSortScore(user))
            .ToList()
            .OrderByDescending(user => GetUserSortScore(user))
            .ToList();
    }

    /// <summary>
    /// Returns a literal fallback string when the id is not in the table map.
    /// </summary>
    public static string GetRemainingTimeString(int tableID, bool longer = false)
    {
        PokerTableResponse table = GetTableByID(tableID);
        if (table != null)
        {
            return GetRemainingTimeString(table, longer);
        }

        return "Error";
    }

    public static string GetRemainingTimeString(PokerTableResponse table, bool longer = false)
    {
        DateTime rawResetDate = table.ResetDate;
        // Applies the same rule as expiry monitoring: only non-negative ids get the server time
        // offset.
        if (table.TableId >= 0)
        {
            rawResetDate += UserData.ServerTimeAdjustment;
        }

        TimeSpan timeLeft = rawResetDate - DateTime.UtcNow;
        // Each unit is rounded on its own total. For example, 40 hours left gives TotalDays 1.67,
        // rounded to 2 days. 20 hours left gives 0 days and 20 hours. A time already past leaves
        // every unit at zero or below, so the last else branch is used.
        int daysLeft = timeLeft.TotalDays < 1 ? 0 : (int)Mathf.Round((float)timeLeft.TotalDays);
        int hoursLeft = timeLeft.TotalHours < 1 ? 0 : (int)Mathf.Round((float)timeLeft.TotalHours);
        int minutesLeft = timeLeft.TotalMinutes < 1 ? 0 : (int)Mathf.Round((float)timeLeft.TotalMinutes);
        int secondsLeft = (int)Mathf.Round((float)timeLeft.TotalSeconds);
        if (longer)
        {
            // The longer form uses separate singular and plural strings for each unit. The short
            // form has one string per unit and picks the largest unit that is above zero.
            if (daysLeft > 1) { return string.Format(Localization.Get("417"), daysLeft); }
            else if (daysLeft == 1) { return Localization.Get("416"); }
            else if (hoursLeft > 1) { return string.Format(Localization.Get("419"), hoursLeft); }
            else if (hoursLeft == 1) { return Localization.Get("418"); }
            else if (minutesLeft > 1) { return string.Format(Localization.Get("421"), minutesLeft); }
            else if (minutesLeft == 1) { return Localization.Get("420"); }
            else if (secondsLeft > 1) { return string.Format(Localization.Get("423"), secondsLeft); }
            else if (secondsLeft == 1) { return Localization.Get("422"); }
            else { return Localization.Get("329"); }
        }
        else
        {
            if (daysLeft > 0) { return string.Format(Localization.Get("325"), daysLeft); }
            else if (hoursLeft > 0) { return string.Format(Localization.Get("326"), hoursLeft); }
            else if (minutesLeft > 0) { return string.Format(Localization.Get("327"), minutesLeft); }
            else if (secondsLeft > 0) { return string.Format(Localization.Get("328"), secondsLeft); }
            else { return Localization.Get("329"); }
        }
    }

    /// <summary>
    /// Rebuilding right after clearing keeps the id map empty in step with the list.
    /// </summary>
    public static void ClearTables()
    {
        userTables.Clear();
        RebuildTableIDMap();
    }
  
    /// <summary>
    /// Throws if the table or the current user is not in UserTables, because First requires a
    /// match. The local high score only ever rises, but the command always sends the score just
    /// played.
    /// </summary>
    public static void SaveTableUser(int tableId, int age, int highScore, string powerupsUsedString)
    {
        OnUserTablesBeingUpdated();

        PokerTableUserResponse user = UserTables.First(t => t.TableId == tableId).Users.First(u => u.UserId == UserData.UserID);
        if (highScore > user.HighScore)
        {
            user.HighScore = highScore;
        }

        SaveTableUserCommand cmd = new SaveTableUserCommand()
        {
            Name = UserData.Name,
            UserId = UserData.UserID,
            TableId = tableId,
            HighScore = highScore,
            PowerupsUsed = powerupsUsedString,
            Version = "SAGA_MODE_2.1",
        };

        // The play is recorded locally before the request is sent, so the history exists even if
        // the save fails; the success handler later marks it synced.
        UserData.RecordTableHistory(tableId, age, highScore, powerupsUsedString);

        WebServiceManager.ExecuteCommand<SavePokerTableResponse>(cmd, SavePokerTableSuccessHandler, SavePokerTableFailureHandler, false, 5, 1);
    }

    private static void SavePokerTableSuccessHandler(SavePokerTableResponse response)
    {
        // A null response is treated like a failure, so listeners still see the update end.
        if (response == null)
        {
            Debug.LogWarning("Response from saving poker table is null.");
            OnUserTablesUpdated(false);
            return;
        }

        PokerTableResponse table = GetTableByID(response.TableId);
        table.ResetDate = response.ResetDate;
        UserData.TableHistorySynced(response.TableId);

        // Works on a copy of the user list and assigns it back at the end, so the table's list is
        // replaced in one step after the merge.
        List<PokerTableUserResponse> users = table.Users.ToList();
        List<string> newFacebookUserIds = new List<string>();
        if (response.Users != null)
        {
            // The server list is authoritative: local users it no longer returns, and null
            // entries, are dropped.
            users.RemoveAll(u => u == null || !response.Users.Any(rU => rU.UserId == u.UserId));
            
            foreach (SavePokerTableUserResponse responseUser in response.Users)
            {
                PokerTableUserResponse currentUser = table.Users.FirstOrDefault(user => user.UserId == responseUser.UserId);
                if (currentUser != null)
                {
                    currentUser.HighScore = responseUser.HighScore;
                    currentUser.PowerupsUsed = responseUser.PowerupsUsed;
                }
                else
                {
                    // Users unknown locally are appended, and their Facebook ids are collected so
                    // their profiles can be fetched afterward.
                    users.Add(new PokerTableUserResponse()
                    {
                        UserId = responseUser.UserId,
                        FacebookId = responseUser.FacebookId,
                        HighScore = responseUser.HighScore,
                        PowerupsUsed = responseUser.PowerupsUsed
                    });
                    newFacebookUserIds.Add(responseUser.FacebookId);
                }
            }
        }
        table.Users = users
            .OrderByDescending(user => GetUserSortScore(user))
            .ToList()
            .OrderByDescending(user => GetUserSortScore(user))
            .ToList();

        // The save-specific event fires before the general update-finished event.
        if (SaveTableUserSuccess != null)
        {
            SaveTableUserSuccess();
        }

        SocialMediaManager.RetrieveFacebookUsers(newFacebookUserIds, null, null);
        OnUserTablesUpdated(true);
    }

    private static void SavePokerTableFailureHandler(string errMsg)
    {
        Debug.Log("SavePokerTable web command failed.");

        // A failed save marks user data as unsynced; the locally recorded history from
        // SaveTableUser is kept.
        UserData.IsSynced = false;

        if (SaveTableUserFailure != null)
        {
            SaveTableUserFailure();
        }

        OnUserTablesUpdated(false);
    }

    public static void CreateNewTable(string name, List<string> facebookUserIds, bool notifyOnFacebook)
    {
        CreatePokerTableCommand cmd = new CreatePokerTableCommand()
        {
            Name = name,
            FacebookUserIds = facebookUserIds,
            CreatorUserId = UserData.UserID,
            CreatorName = UserData.Name
        };
        // The lambda captures notifyOnFacebook so the success handler knows whether to send
        // invites.
        WebServiceManager.ExecuteCommand<PokerTableResponse>(cmd, (response) => { CreatePokerTableSuccessHandler(response, notifyOnFacebook); }, CreatePokerTableFailureHandler, false, 5, 0);
    }

    private static void CreatePokerTableSuccessHandler(PokerTableResponse response, bool notifyOnFacebook)
    {
        Debug.Log("Table Created. TableId: " + response.TableId);
        UserTables.Add(response);
        RebuildTableIDMap();

        List<string> userFacebookIDs = response.Users.Select(u => u.FacebookId).ToList();
        // For example, with 4 Facebook ids on the new table and 1 of them a friend who has played,
        // the counts are 1 and 3. The creator's own id is still in the list at this point.
        int numUsersThatHavePlayed = SocialMediaManager.FriendsList.Count(fbUser => fbUser.HasPlayed && userFacebookIDs.Contains(fbUser.Id));
        int numUsersHavenPlayed = userFacebookIDs.Count - numUsersThatHavePlayed;
        AnalyticsManager.LogTableCreated(userFacebookIDs.Count, numUsersThatHavePlayed, numUsersHavenPlayed, UserData.OverallScenarioProgress);

        string notification = string.Format(Localization.Get("351"), SocialMediaManager.MyFacebookProfile.FullName);
        string title = Localization.Get("510");

        // The creator's own id is removed so the invite request goes only to the others.
        userFacebookIDs.Remove(UserData.FacebookData.Id);
        if (notifyOnFacebook)
        {
            Action fbPostingCompleteBlock = () =>
            {
                UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
            };

            Retryable.RetryableConditionDelegate actionCallback = CreatePokerTableFBPostCheckShouldRetry;

            // Each attempt shows the loading screen. It is hidden on success, or by the retry
            // check, which may offer the request again.
            Retryable.Execute((onSuccess, onFailure) =>
            {
                UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
                SocialMediaManager.SendAppRequestToFriends(title, notification, userFacebookIDs, SocialMediaManager.AppRequestType.TableInvite, onSuccess, onFailure);
            },
            retryableCondition: actionCallback,
            onSuccess: fbPostingCompleteBlock);
        }

        if (CreateTableSuccess != null)
        {
            CreateTableSuccess(response);
        }
    }

    private static void CreatePokerTableFailureHandler(string errMsg)
    {
        Debug.Log("CreatePokerTable web command failed.");

        if (CreateTableFailure != null)
        {
            CreateTableFailure();
        }
    }

    /// <summary>
    /// Retries only when the social layer reports a posting error. That error text, plus a
    /// localized suffix, becomes the retry prompt.
    /// </summary>
    private static bool CreatePokerTableFBPostCheckShouldRetry(ref string retryText)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        bool shouldRetry = !string.IsNullOrEmpty(SocialMediaManager.LastPostingError);

        if (shouldRetry)
        {
            retryText = SocialMediaManager.LastPostingError + " " + Localization.Get("377");
        }

        return shouldRetry;
    }

    /// <summary>
    /// Returns without a request if any tracked update is already in progress, so two full
    /// retrievals never overlap.
    /// </summary>
    public static void RetrieveUserTables()
    {
        if (UserTablesBeingUpdated)
        {
            return;
        }

        OnUserTablesBeingUpdated();

        RetrievePokerTablesCommand cmd = new RetrievePokerTablesCommand()
        {
            UserId = UserData.UserID
        };
        WebServiceManager.ExecuteCommand<RetrievePokerTablesResponse>(cmd, RetrieveTablesSuccessHandler, RetrieveTablesFailureHandler, false, 5, 1);
    }

    private static void RetrieveTablesSuccessHandler(RetrievePokerTablesResponse response)
    {
        foreach (PokerTableResponse table in response.PokerTables)
        {
            if (table.IsPublic)
            {
                //Set the name to "Practice Mode" or whatever the server has returned for this special public table
                table.Name = Localization.Get("787");
            }
            SortTable(table);
        }
        // The server's list replaces the local one outright, so tables missing from the response
        // are dropped.
        UserTables = response.PokerTables;
        RebuildTableIDMap();

        OnUserTablesUpdated(true);
    }

    private static void RetrieveTablesFailureHandler(string errMsg)
    {
        Debug.Log("RetrievePokerTables web command failed.");
        OnUserTablesUpdated(false);
    }

    public static void InviteUsers(PokerTableResponse table, List<string> facebookUserIds, bool notifyOnFacebook)
    {
        int numUsersThatHavePlayed = SocialMediaManager.FriendsList.Count(fbUser => fbUser.HasPlayed && facebookUserIds.Contains(fbUser.Id));
        int numUsersHavenPlayed = facebookUserIds.Count - numUsersThatHavePlayed;
        AnalyticsManager.LogInvitePlayersToTable(facebookUserIds.Count, numUsersThatHavePlayed, numUsersHavenPlayed, table.Users.Count(), UserData.OverallScenarioProgress);
        InvitePlayerCommand cmd = new InvitePlayerCommand()
        {
            name = UserData.Name,
            tableId = table.TableId,
            FacebookUserIds = facebookUserIds
        };
        WebServiceManager.ExecuteCommand<PokerTableResponse>(cmd, (response) => { InvitePlayerSuccessHandler(response, notifyOnFacebook); }, InvitePlayerFailureHandler, true, 5, 0);
    }

    /// <summary>
    /// The Facebook post must run before the old table is replaced, because it finds new invitees
    /// by comparing against the table still in UserTables.
    /// </summary>
    private static void InvitePlayerSuccessHandler(PokerTableResponse response, bool notifyOnFacebook)
    {
        Debug.Log("Players were invited to the table.");

        if (notifyOnFacebook)
        {
            InvitePlayersFacebookPost(response);
        }

        SortTable(response);

        // Replaces any local copy with the server's table, or adds it if it was not loaded.
        PokerTableResponse existinTable = UserTables.FirstOrDefault(old => old.TableId == response.TableId);
        if (existinTable != null)
        {
            UserTables.Remove(existinTable);
        }

        UserTables.Add(response);
        RebuildTableIDMap();
        OnUserTablesUpdated(true);
    }

    private static void InvitePlayerFailureHandler(string errMsg)
    {
        Debug.Log("InvitePlayer web command failed.");
        OnUserTablesUpdated(false);
    }

    private static void InvitePlayersFacebookPost(PokerTableResponse response)
    {
        // Find returns null when the table is not loaded, so this assumes the table is already in
        // UserTables.
        PokerTableResponse originalTable = UserTables.Find(tbl => tbl.TableId == response.TableId);
        IEnumerable<string> currentUserFacebookIDs = originalTable.Users.Select(u => u.FacebookId);
        IEnumerable<string> responseUserFacebookIDs = response.Users.Select(u => u.FacebookId);
        // Except keeps only ids absent from the old list, with no duplicates. For example, old A
        // and B with response A, B and C leaves only C.
        List<string> userFacebookIDs = responseUserFacebookIDs.Except(currentUserFacebookIDs).ToList();
        // The old table takes the new users at once; the success handler then swaps the whole
        // table for the response anyway.
        originalTable.Users = response.Users;

        string notification = string.Format(Localization.Get("351"), SocialMediaManager.MyFacebookProfile.FullName);
        string title = Localization.Get("510");

        userFacebookIDs.Remove(UserData.FacebookData.Id);

        System.Action callSuccess = () =>
        {
            UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        };

        Retryable.RetryableConditionDelegate actionCallback = InvitePlayersFacebookPostCheckShouldRetry;

        Retryable.Execute((onSuccess, onFailure) =>
        {
            UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
            SocialMediaManager.SendAppRequestToFriends(title, notification, userFacebookIDs, SocialMediaManager.AppRequestType.TableInvite, onSuccess, onFailure);
        },
        retryableCondition: actionCallback,
        onSuccess: callSuccess);
    }

    /// <summary>
    /// Same rule as the table-creation retry check: hide the loading screen, and retry only when a
    /// posting error is recorded.
    /// </summary>
    private static bool InvitePlayersFacebookPostCheckShouldRetry(ref string retryText)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        bool shouldRetry = !string.IsNullOrEmpty(SocialMediaManager.LastPostingError);

        if (shouldRetry)
        {
            retryText = SocialMediaManager.LastPostingError + " " + Localization.Get("377");
        }

        return shouldRetry;
    }

    public static void LeaveTable(PokerTableResponse table)
    {
        OnUserTablesBeingUpdated();

        LeaveTableCommand cmd = new LeaveTableCommand()
        {
            UserId = UserData.UserID,
            TableId = table.TableId
        };
        WebServiceManager.ExecuteCommand<DtoBase>(cmd, 
            (response) => {
                // First throws if the table was already removed locally. tableMap is not rebuilt
                // here, so GetTableByID can still return the left table until the next rebuild.
                UserTables.Remove(UserTables.First((userTable) => userTable.TableId == table.TableId));
                OnUserTablesUpdated(true);
            }, LeaveTableFailureHandler, true, 5, 1);
    }
    private static void LeaveTableFailureHandler(string errMsg)
    {
        Debug.Log("LeaveTable web command failed.");
        OnUserTablesUpdated(false);
    }
}
