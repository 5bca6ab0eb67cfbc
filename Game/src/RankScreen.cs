using JsonFx.Json;
using P31RestKit;
using BradaNo.SwapDrop.Web.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Leaderboard shown after a round on a table. The list starts in the pre-round order and items are
/// moved one at a time into the final order, updating ranks after each move.
/// </summary>
public sealed class RankScreen : GameScreen
{
    #region Inspector fields
    [SerializeField]
    private GameObject rankScreenListItem;
    [SerializeField]
    private GameObject listLoadingItem;
    [SerializeField]
    private UILabel tableNameLabel;
    [SerializeField]
    private UILabel tableResetLabel;
    [SerializeField]
    private UILabel jackpotLabel;
    [SerializeField]
    private AnimatedList animatedList;
    [SerializeField]
    private UIPanel listPanel;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private ScenarioRulesOverlay scenarioRulesOverlay;
    [SerializeField]
    private BoxCollider boxCollider;
    #endregion Inspector fields

    #region Member Fields
    /// <summary>
    /// -1 means no table; Update and OnEnableScreen skip all work while it is negative.
    /// </summary>
    private int tableId;

    /// <summary>
    /// Order of users captured when gameplay starts; it is reordered in place during the animation
    /// until it matches finalOrderedUsers.
    /// </summary>
    List<PokerTableUserResponse> initialOrderedUsers = null;
    /// <summary>
    /// Null until the table save succeeds or fails (or a solo game completes); null means the list
    /// still shows the loading item.
    /// </summary>
    List<PokerTableUserResponse> finalOrderedUsers = null;

    /// <summary>
    /// Inspector value of scrollView.restrictWithinPanel, kept so PrepareForTransition(false) can
    /// restore it after a transition turned it off.
    /// </summary>
    bool restrictWithinPanel;
    bool pulseJackpot;

    /// <summary>
    /// Kept index-aligned with initialOrderedUsers; each move reorders both lists the same way.
    /// </summary>
    List<RankScreenListItem> itemsInList = new List<RankScreenListItem>();

    /// <summary>
    /// High score before the round, compared on enable to decide whether to show the new high score
    /// popup.
    /// </summary>
    int oldHighScore;

    /// <summary>
    /// Set when an interstitial actually starts showing; controls the cancel timer and whether
    /// transitions are allowed afterwards.
    /// </summary>
    bool adShown;
    GameScreenType nextScreen;
    #endregion Member Fields

    /// <summary>
    /// The table that provides the data to populate this screen.
    /// </summary>
    PokerTableResponse Table
    {
        // Looked up by ID on every access, so it returns null once TableManager no longer holds
        // the table.
        get { return TableManager.GetTableByID(tableId); }
        set
        {
            //HACK to avoid invalid ID
            tableId = -1;
            if (value != null)
            {
                tableId = value.TableId;
            }

        }
    }

    /// <summary>
    /// Returns true if the final user ranks have been loaded into the data.
    /// </summary>
    bool finalUserRanksLoaded
    {
        get { return finalOrderedUsers != null; }
    }

    #region Unity events

    protected override void Awake()
    {
        // Subscribed in Awake, not on enable, because both events fire during gameplay while this
        // screen is inactive.
        GameplayScreen.GameplayStarted += GameplayStartedHandler;
        GameplayScreen.GameCompleted += GameCompletedHandler;

        // Read before any transition changes the setting, so the inspector value is what gets
        // restored.
        restrictWithinPanel = scrollView.restrictWithinPanel;

        pulseJackpot = false;

        base.Awake();
    }

    void Update()
    {
        // Update the reset timer while this screen is shown.
        if (ScreenManager.CurrentScreen == GameScreenType.Rank && IsSafeToTransition())
        {
            if (tableId >= 0)
            {
                if (TableManager.IsTableLoaded(tableId))
                {
                    tableResetLabel.text = TableManager.GetRemainingTimeString(tableId, false);

                    // An expired table leaves the screen through the normal ad flow.
                    if (TableManager.MonitorTablesForExpiration(tableId))
                    {
                        GoBack();
                    }
                }
                else
                {
                    // The table was unloaded while shown, so there is nothing left to display.
                    GoBack();
                }
            }
        }
    }

    void OnDestroy()
    {
        GameplayScreen.GameplayStarted -= GameplayStartedHandler;
        GameplayScreen.GameCompleted -= GameCompletedHandler;
        // SaveTableUserFailure is not removed here; it is only removed inside the save handlers.
        TableManager.SaveTableUserSuccess -= SaveTableUserSuccessHandler;
    }
    #endregion Unity events

    #region GameScreen implementation

    public override void OnPreloadScreen()
    {
        allowTransitions = true;
        base.OnPreloadScreen();
    }

    protected override void OnEnableScreen()
    {
        // Without a loaded table the screen stays empty, and the -1 keeps Update from acting on
        // it.
        if (!TableManager.IsTableLoaded(tableId) || Table == null)
        {
            tableId = -1;
            return;
        }

        pulseJackpot = false;
        tableResetLabel.text = TableManager.GetRemainingTimeString(tableId, false);

        var prevJackpot = jackpotLabel.text;
        jackpotLabel.text = Rewards.GetTotalPayout(Table).ToString();

        // The jackpot pulses only when the text changed since the previous showing of the screen.
        if (jackpotLabel.text != prevJackpot)
        {
            pulseJackpot = true;
        }

        // Disable scrolling while the list items are being moved around.
        scrollView.enabled = false;

        // oldHighScore is set in GameplayStartedHandler, so this compares against the score from
        // before the round.
        if (UserData.HighScore > oldHighScore)
        {
            ReferenceManager.Object.NewHighScorePopup.Show();
        }

        LoadInfo();

        // On failure, UserDataSaveFailureHandler offers a retry.
        this.SaveData();
    }

    protected override void OnDisableScreen()
    {
        // Clears the list so the next showing rebuilds it from fresh data; the nulls bring back
        // the loading state.
        animatedList.RemoveAllItems();
        itemsInList.Clear();

        initialOrderedUsers = null;
        finalOrderedUsers = null;

        scenarioRulesOverlay.Deactivate();

        StatManager.ClearStats();

        // false resets scroll position, momentum and clipping for the next showing.
        PrepareForTransition(false);
    }
    
    public override void CreateSpaceForBannerAds()
    {
        // Repositioned after the resize because the top offset depends on the collider height.
        ShrinkScrollingListsForBannerAds();
        RepositionAnimatedList();
    }

    public override void RemoveSpaceForBannerAds()
    {
        RestoreScrollingListsFromBannerAds();
        RepositionAnimatedList();
    }
    #endregion GameScreen implementation
    
    #region Button Callbacks
    public void ShareRank()
    {
        if (SocialMediaManager.FacebookHasBeenInitialized)
        {
            PostRankToFacebook();
        }
        else
        {
            ReferenceManager.Object.FacebookLoginPrompt.Show(() =>
            {
                // Skips posting if the login switched to another player, since the rank data
                // belongs to the previous one.
                if (!UserData.DidChangePlayerOnLastRetrieve)
                {
                    PostRankToFacebook();
                }
            }
            );
        }
    }
    private void LogAnalytics()
    {
        if (Table != null && Table.Users != null && finalOrderedUsers != null)
        {
            // This is a difference of day-of-month values, not of dates; across a month end it can
            // be zero or negative.
            int actualDaysLeft = Table.ResetDate.ToLocalTime().Day - DateTime.Now.Day;

            PokerTableUserResponse userInTable = Table.Users.FirstOrDefault(delegate (PokerTableUserResponse user) { return user.UserId == UserData.UserID; });

            if (userInTable != null)
            {
                // Relies on reference equality with the same objects from Table.Users; if the user
                // is not found, IndexOf gives -1 and the rank becomes 0.
                int rank = finalOrderedUsers.IndexOf(userInTable) + 1;
                AnalyticsManager.LogPlayTableGame(Table.Users.Count(), actualDaysLeft, rank, UserData.OverallScenarioProgress);
            }
        }
    }
    public void GoToNextScreen()
    {
        ShowAds(GameScreenType.MultPowerupSelection);
    }

    public override void GoBack()
    {
        ShowAds(GameScreenType.Tables);
    }

    #endregion Button Callbacks

    #region Public methods
    /// <summary>
    /// Checks whether it's safe to transition to another screen. Scrollview
    /// will be disabled if it's unsafe.
    /// </summary>
    /// <returns>True if it's safe, false otherwise.</returns>
    public bool IsSafeToTransition()
    {
        // Scrolling stays disabled from OnEnableScreen until TriggerNextMove finishes every move,
        // so this is false during the animation.
        return scrollView.enabled && !animatedList.IsMovingItem;
    }

    public bool IsValidToShow()
    {
        return Table != null;
    }
    #endregion Public methods

    #region Private methods
    /// <summary>
    /// Handles transition to next screen.
    /// </summary>
    private void ScreenChange(GameScreenType next)
    {
        LogAnalytics();

        PrepareForTransition(true);
        scenarioRulesOverlay.Deactivate();
        // After an ad has shown, transitions are turned off for the screen change.
        allowTransitions = !adShown;
        ScreenManager.GoToScreen(next, true);
    }

    /// <summary>
    /// Reposition the animated list to the top of the visible area caused by a banner ad screen change.
    /// </summary>
    private void RepositionAnimatedList()
    {
        // Centres the first item within the collider height. For example, height 600 and spacing
        // 100 give (600-100)/2 = 250.
        float distanceBetweenTopAndFirstItem = (boxCollider.size.y - animatedList.ItemSpacing) / 2f;
        animatedList.gameObject.transform.localPosition = new Vector3(0, distanceBetweenTopAndFirstItem, 0);
    }

    /// <summary>
    /// Loads the final user ranks info or populates the whole list if the
    /// data is already available.
    /// </summary>
    private void LoadInfo()
    {
        // No need to continue if the list is pending population.
        if (!finalUserRanksLoaded)
        {
            // The loading item stays until ProcessFinalUsers calls PopulateList.
            animatedList.AddItem(listLoadingItem);
            return;
        }

        // The one-second delay lets the screen appear before the first move. TriggerNextMove
        // returns at once if the lists are not ready.
        Invoke("TriggerNextMove", 1.0f);
    }

    void ProcessFinalUsers()
    {
        // ToList always returns a list, so the later null checks on finalOrderedUsers never
        // trigger.
        finalOrderedUsers = Table.Users.ToList();

        // If there is no initial order list, recreate it from the final order list.
        if (initialOrderedUsers == null)
        {
            if (finalOrderedUsers != null)
            {
                Debug.LogWarning("RankScreen::ProcessFinalUsers - Invalid list of initial users. Using final list.");
                initialOrderedUsers = new List<PokerTableUserResponse>(finalOrderedUsers);
            }
            else
            {
                Debug.LogWarning("RankScreen::ProcessFinalUsers - Invalid list of initial users. Bailing.");
                scrollView.enabled = true;
                ScreenManager.GoToScreen(GameScreenType.Tables, false);
                return;
            }
        }

        // If the table no longer have players, recreate the final order list from the inital order list.
        if (finalOrderedUsers == null)
        {
            Debug.LogWarning("RankScreen::ProcessFinalUsers - Invalid list of final users. Using initial list.");
            finalOrderedUsers = new List<PokerTableUserResponse>(initialOrderedUsers);
        }

        // In case the users increased, add the new users to the intial list for animation purposes.
        initialOrderedUsers.AddRange(finalOrderedUsers.Except(initialOrderedUsers));

        // In case the users decreased, remove users from the intial list since there are no list items.
        foreach (PokerTableUserResponse userInInitialOrderedUsersNotFinalOrderedUsers in initialOrderedUsers.Except(finalOrderedUsers).ToList())
        {
            initialOrderedUsers.Remove(userInInitialOrderedUsersNotFinalOrderedUsers);
        }


        // If the game was not a solo one, check if there are new users since last
        // retrieved Facebook friends. If there are, retrieve info for them.
        List<string> newUserFacebookIDs = new List<string>();
        if (!GameManager.IsSoloGame)
        {
            // After the add and remove steps above, initialOrderedUsers holds the same users as
            // the final list.
            for (int i = 0; i < initialOrderedUsers.Count; i++)
            {
                string userID = initialOrderedUsers[i].FacebookId;
                if (!SocialMediaManager.FacebookUserCache.ContainsKey(userID))
                {
                    newUserFacebookIDs.Add(userID);
                }
            }
        }

        // Retrieve if there are new users.
        if (newUserFacebookIDs.Count > 0)
        {
            StartCoroutine(RetrieveNewUsersCoroutine(newUserFacebookIDs));
        }
        else
        {
            PopulateList();
        }
    }

    /// <summary>
    /// Retrieves Facebook information for new users since loading the table list.
    /// This usually happens when another friend plays the same table during one's game.
    /// </summary>
    private IEnumerator RetrieveNewUsersCoroutine(List<string> newUserFacebookIDs)
    {
        // Pause retrieving if Facebook is already downloading users.
        if (SocialMediaManager.IsDownloadingFacebookUsers)
        {
            // Waits for any download in progress, then drops IDs that the download already cached,
            // so none are fetched twice.
            while (SocialMediaManager.IsDownloadingFacebookUsers)
            {
                yield return null;
            }
            
            // Check if the data has already been downloaded.
            for (int i = newUserFacebookIDs.Count - 1; i >= 0; i--)
            {
                if (SocialMediaManager.FacebookUserCache.ContainsKey(newUserFacebookIDs[i]))
                {
                    newUserFacebookIDs.Remove(newUserFacebookIDs[i]);
                }
            }
        }

        // Retrieve if there are new ones that still need their info.
        if (newUserFacebookIDs.Count > 0)
        {
            SocialMediaManager.RetrieveFacebookUsers(newUserFacebookIDs,
                                                                    delegate (IEnumerable<FacebookUser> retrievedUsers)
                                                                    {
                                                                        PopulateList();
                                                                    },
                                                                    () => RetrievingNewUsersFailedHandler(newUserFacebookIDs));
        }
        else
        {
            PopulateList();
        }
    }

    void RetrievingNewUsersFailedHandler(List<string> newUserFacebookIDs)
    {
        Debug.Log("Failed to retrieve Facebook data for users that were added to this table while playing a game.");

        // Cleanup the ordered user lists manually.
        for (int i = 0; i < newUserFacebookIDs.Count; i++)
        {
            // Users without Facebook data are dropped from both lists so they stay the same set
            // for the animation.
            initialOrderedUsers.RemoveAll(u => u.FacebookId == newUserFacebookIDs[i]);
            finalOrderedUsers.RemoveAll(u => u.FacebookId == newUserFacebookIDs[i]);
        }

        PopulateList();
    }

    /// <summary>
    /// Populates the scroll list with UI list items representing the users.
    /// </summary>
    private void PopulateList()
    {
        // Clear the list of any placeholders and/or previous items.
        animatedList.RemoveAllItems();
        itemsInList.Clear();

        // Populate the list.
        for (int i = 0; i < initialOrderedUsers.Count; i++)
        {
            // Create a list item.
            GameObject listItemGO = animatedList.AddItem(rankScreenListItem);
            RankScreenListItem listItem = listItemGO.GetComponent<RankScreenListItem>();
            itemsInList.Add(listItem);

            // Check if it's the current player.
            bool isCurrentPlayer = initialOrderedUsers[i].UserId == UserData.UserID;

            // Find out the name of the user. (If it's the user's ID, use the local user name.)
            string name;
            if (isCurrentPlayer)
            {
                name = UserData.Name;
            }
            else if (GameManager.IsSoloGame)
            {
                name = initialOrderedUsers[i].Alias;
            }
            else if (SocialMediaManager.FacebookUserCache != null &&
                SocialMediaManager.FacebookUserCache.ContainsKey(initialOrderedUsers[i].FacebookId))
            {
                name = SocialMediaManager.FacebookUserCache[initialOrderedUsers[i].FacebookId].FirstName;
            }
            else
            {
                // Fallback name used when the user is not in the Facebook cache.
                name = Localization.Get("449"); // HACK: This is a workaround shim for when we can't find the FB user in the cache.
            }

            // Ranks are 1-based and start from the pre-round order.
            listItem.Initialize(initialOrderedUsers[i], name, i + 1);
        }

        // If the screen is not shown yet, LoadInfo's delayed Invoke starts the animation instead.
        if (ScreenManager.CurrentScreen == GameScreenType.Rank)
        {
            TriggerNextMove();
        }
    }

    private void TriggerNextMove()
    {
        if (finalOrderedUsers == null || initialOrderedUsers == null)
        {
            return;
        }

        // Each call finds the first position that differs from the final order and moves one item
        // into it. The move's callback calls this method again, so moves run one at a time until
        // the orders match.
        for (int i = 0; i < finalOrderedUsers.Count; i++)
        {
            PokerTableUserResponse user = finalOrderedUsers[i];
            // Reference comparison; assumes both lists have the same length and the same objects,
            // which ProcessFinalUsers arranges.
            if (initialOrderedUsers[i] != user)
            {
                int currIndex = initialOrderedUsers.IndexOf(user);
                
                initialOrderedUsers.RemoveAt(currIndex);
                initialOrderedUsers.Insert(i, user);

                RankScreenListItem item = itemsInList[currIndex];
                itemsInList.RemoveAt(currIndex);
                itemsInList.Insert(i, item);

                animatedList.MoveItem(currIndex, i, () =>
                                   {
                                       for (int j = 0; j < itemsInList.Count; j++)
                                       {
                                           // Renumbers every item after each move, since one move
                                           // shifts every rank between the old and new position.
                                           itemsInList[j].UpdateItem(j + 1, Rewards.GetReward(Table, j + 1));
                                       }
                                        

                                       TriggerNextMove();
                                   });
                return;
            }
        }

        // Reached only when no moves are left. This re-enables scrolling, which also makes
        // IsSafeToTransition true.
        scrollView.enabled = true;

        if (pulseJackpot && GameManager.IsSoloGame)
        {
            jackpotLabel.transform.parent.animation.Play();
        }
    }

    public void PrepareForTransition(bool prepare)
    {
        Debug.Log("PrepareForTransition");
        if (prepare)
        {
            // Turned off so the panel does not spring the list back while the screen transitions
            // out.
            scrollView.restrictWithinPanel = false;
        }
        else
        {
            // Stops momentum and spring, then puts the list and clip offset back at the top before
            // restoring the saved restriction.
            scrollView.currentMomentum = Vector3.zero;
            scrollView.DisableSpring();
            Vector3 pos = scrollView.transform.localPosition;
            pos.y = 0;
            scrollView.transform.localPosition = pos;
            listPanel.clipOffset = Vector2.zero;
            scrollView.restrictWithinPanel = restrictWithinPanel;
            scrollView.Scroll(0);
        }
    }

    private void SaveTableUserSuccessHandler()
    {
        // If we get a success on saving the table, assume it's updated and we have all the info needed.
        TableManager.SaveTableUserSuccess -= SaveTableUserSuccessHandler;
        TableManager.SaveTableUserFailure -= SaveTableUserFailureHandler;
        ProcessFinalUsers();
    }

    private void SaveTableUserFailureHandler()
    {
        //  If we don't get this response, just go ahead with the info we have available.
        Debug.Log("RankScreen failed to obtain saved table for comparisons.");
        TableManager.SaveTableUserSuccess -= SaveTableUserSuccessHandler;
        TableManager.SaveTableUserFailure -= SaveTableUserFailureHandler;
        ProcessFinalUsers();
    }

    private void GameplayStartedHandler()
    {
        // Captures the score and the user order before the round, as the starting state of the
        // animation.
        oldHighScore = UserData.HighScore;
        if (GameManager.CurrentTable != null)
        {
            Table = GameManager.CurrentTable;
            tableNameLabel.text = Table.Name;
            initialOrderedUsers = Table.Users.ToList();
        }
        else
        {
            Table = null;
        }
    }

    private void GameCompletedHandler(int finalScore, int finalMultiplier, PowerupType[] powerupsUsed)
    {
        if (GameManager.IsSoloGame && Table != null)
        {
            // Solo games skip the server save and use the table's current users directly.
            SaveTableUserSuccessHandler();
        }
        else if (!GameManager.IsSoloGame)
        {
            TableManager.SaveTableUserSuccess += SaveTableUserSuccessHandler;
            TableManager.SaveTableUserFailure += SaveTableUserFailureHandler;
        }
    }

    private void SaveData()
    {
        UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;
        UserData.UserDataSaveFailure += UserDataSaveFailureHandler;
        UserData.SaveUserData(false);
    }

    private void UserDataSaveFailureHandler()
    {
        // Removed before the popup, so each save attempt has at most one handler attached.
        UserData.UserDataSaveFailure -= UserDataSaveFailureHandler;

        // Response mask passed to the reprompt popup; only Ok leads to another save.
        var timeoutResponsesMask = 3u;

        MessagePopup.Activate(Localization.Get("288"),
                              Localization.Get("347"),
                              timeoutResponsesMask,
                              RepromptCB,
                              Localization.Get("348"),
                              Localization.Get("349"));
    }

    private void RepromptCB(MessagePopup.Responses response)
    {
        if (response == MessagePopup.Responses.Ok)
        {
            this.SaveData();
        }
    }


    private void PostRankToFacebook()
    {
        // Rank is 1-based; it becomes 0 if the user is missing from finalOrderedUsers.
        int userRank = finalOrderedUsers.FindIndex(u => u.UserId == UserData.UserID) + 1;

        string messageFormat;

        if (GameManager.IsSoloGame)
        {
            messageFormat = Localization.Get("376");
        }
        else
        {
            messageFormat = Localization.Get("373");

            if (Table.IsPublic)
            {
                messageFormat = Localization.Get("448");
            }
        }

        int playerCount = Table.Users.Count();
        // First throws if the current user is not in Table.Users.
        string playerScore = Table.Users.First(u => u.UserId == UserData.UserID).HighScore.ToString("N0");
        string message;
        if (GameManager.IsSoloGame)
        {
            message = string.Format(messageFormat, playerScore, Table.Name);
        }
        else
        {
            // Solo format takes score and table name; table formats take rank, player count and
            // score.
            message = string.Format(messageFormat, userRank, playerCount, playerScore);
        }

        SocialMediaManager.PostMessageToFacebook(message,
                                                                SocialMediaManager.FacebookPostType.TableRank2,
                                                                PostMessageToFacebookSuccessHandler,
                                                                PostMessageToFacebookFailureHandler);
    }

    private void PostMessageToFacebookSuccessHandler()
    {
        AnalyticsManager.LogFacebookShare(ScreenManager.CurrentScreen, UserData.HighScore, UserData.OverallScenarioProgress);
    }

    private void PostMessageToFacebookFailureHandler()
    {
        string message = SocialMediaManager.LastPostingError;
        if (!string.IsNullOrEmpty(message))
        {
            MessagePopup.Activate(Localization.Get("288"), message);
        }
    }

    /// <summary>
    /// Shows an ad before transition when applicable.
    /// </summary>
    /// <param name="next">The next screen to transition to.</param>
    private void ShowAds(GameScreenType next)
    {
        // Stored so the callbacks of a popup or ad can finish the transition later.
        nextScreen = next;
        adShown = false;

        // At most one of the reminder popup, chip promo or interstitial is used; each path ends in
        // ScreenChange.
        if (DisableAdsReminderPopup.TryShow())
        {
            // Wait for closing.
            DisableAdsReminderPopup.popupFinishedOneTime += ChartboostAdFinished;
            return;
        }

        if (ChipPromoPopUp.InducePopup())
        {
            // Wait for closing.
            ChipPromoPopUp.popupClosing += ChartboostAdFinished;
            return;
        }

        ChartboostManager.OnAdShowingOneTime += ChartboostAdShown;
        ChartboostManager.OnAdFinishedOneTime += ChartboostAdFinished;

        // Both one-time handlers are subscribed before the ad call, and removed again if no ad
        // plays.
        if (!UserData.DisableAllAds && ChartboostManager.PlayInterstitialAd(ChartboostSDK.CBLocation.Default))
        {
			StartCoroutine(ChartboostCancelTimer());
        }
        else
        {
            ChartboostManager.OnAdShowingOneTime -= ChartboostAdShown;
            ChartboostManager.OnAdFinishedOneTime -= ChartboostAdFinished;
            ScreenChange(nextScreen);
        }
    }

    private IEnumerator ChartboostCancelTimer()
    {
        float time = 0;
        // If the ad has not started within 5 seconds it is cancelled. The screen change still
        // depends on ChartboostAdFinished.
        while (time < 5f)
        {
            if (adShown)
            {
                yield break;
            }
            time += Time.deltaTime;
            yield return null;
        }
        if (!adShown)
        {
            ChartboostManager.CancelInterstitalAd();
        }
    }

    private void ChartboostAdShown()
    {
        adShown = true;
    }

    private void ChartboostAdFinished()
    {
        // Also removes the chip promo subscription that may have been added in ShowAds.
        ChipPromoPopUp.popupClosing -= ChartboostAdFinished;
        ScreenChange(nextScreen);
    }
    #endregion Private methods
}
