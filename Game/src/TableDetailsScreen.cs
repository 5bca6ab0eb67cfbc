using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using BradaNo.SwapDrop.Web.Contracts;

/// <summary>
/// Provides the UI logic for the Table Rank Screen.
/// </summary>
public class TableDetailsScreen : GameScreen
{
    #region Inspector Attributes
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private GameObject tableDetailsListItem;

    [SerializeField]
    private UILabel tableNameLabel;
    [SerializeField]
    private UILabel tableResetLabel;
    [SerializeField]
    private UILabel payoutLabel;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIButton nudgeButton;
    [SerializeField]
    private UIButton leaveTableButton;

    [SerializeField]
    private NudgeConfirmationPopup nudgeConfirmationPopup;

    [SerializeField]
    private string invitePlayersButtonKey;

    [SerializeField]
    private ScenarioRulesOverlay scenarioRulesOverlay;
    #endregion

    #region Private Data Members
    /// <summary>
    /// -1 means no table; the Table property maps it back through TableManager.
    /// </summary>
    private int tableId;
    private int playerRank;

    /// <summary>
    /// Kept per screen instance, so the public-table popup shows at most once for the life of this
    /// component.
    /// </summary>
    private bool informedUserAboutPublicTables;
    #endregion

    #region Properties
    private PokerTableResponse Table
    {
        get
        {
            return TableManager.GetTableByID(tableId);
        }
        set
        {
            tableId = -1;
            if (value != null)
            {
                tableId = value.TableId;
            }
        }
    }

    private NavButtonSettings InvitePlayersButton
    {
        get
        {
            // Throws if invitePlayersButtonKey is not in navButtonDict.
            return navButtonDict[invitePlayersButtonKey];
        }
    }
    #endregion

    /// <summary>
    /// Update listener for this component.
    /// </summary>
    private void Update()
    {
        // Update the time left before this table expires
        if (ScreenManager.CurrentScreen == GameScreenType.TableDetails)
        {
            tableResetLabel.text = TableManager.GetRemainingTimeString(tableId, false);

            // Called every frame while this screen is current; -1 is passed through unexplained.
            TableManager.MonitorTablesForExpiration(-1);
        }
    }

    public override void OnPreloadScreen()
    {
        LoadInfo();
    }

    protected override void SetUIComponents()
    {
        // Only the table's creator sees the invite button.
        InvitePlayersButton.IsHidden = (Table.CreatorUserId == UserData.UserID) == false;

        base.SetUIComponents();
    }

    protected override void OnEnableScreen()
    {
        DisplayInfo();
        // Subscribed on enable and removed on disable so a table refresh redraws this screen only
        // while it is shown.
        TableManager.UpdateUserTablesSuccess += DisplayInfo;

        // A public table with just this player gets a one-time explanation popup.
        if (Table.IsPublic
			&& (Table.Users.Count() <= 1) // Don't count the user that may have just joined
            && !informedUserAboutPublicTables)
        {
            informedUserAboutPublicTables = true;
            MessagePopup.Activate(Localization.Get("446"), Localization.Get("447"));
        }
    }

    protected override void OnDisableScreen()
    {
        TableManager.UpdateUserTablesSuccess -= DisplayInfo;

        // Rows are destroyed on disable so the next DisplayInfo starts from an empty grid.
        foreach(Transform t in grid.transform)
        {
            GameObject.Destroy(t.gameObject);
        }

        scenarioRulesOverlay.Deactivate();
    }

    public override void CreateSpaceForBannerAds()
    {
        ShrinkScrollingListsForBannerAds();
    }

    public override void RemoveSpaceForBannerAds()
    {
        RestoreScrollingListsFromBannerAds();
    }

    public override void GoBack()
    {
        scenarioRulesOverlay.Deactivate();
        // Falls back to the tables list when there is no history to return to.
        if (ScreenManager.CanGoBack)
        {
            ScreenManager.GoBack(GameScreenType.None);
        }
        else
        {
            ScreenManager.GoToScreen(GameScreenType.Tables);
        }
    }

    /// <summary>
    /// Handle the Facebook Invite button.
    /// </summary>
    public void InvitePlayersToTable()
    {
        scenarioRulesOverlay.Deactivate();

        ScreenManager.GoToScreen(GameScreenType.Invite);
    }

    /// <summary>
    /// Handle the Share to Facebook button.
    /// </summary>
    public void ShareRankToFacebook()
    {
        if (SocialMediaManager.FacebookHasBeenInitialized)
        {
            PostRankToFacebook();
        }
        else
        {
            ReferenceManager.Object.FacebookLoginPrompt.Show(() =>
            {            
                // The post is skipped if the login switched to another player.
                if (!UserData.DidChangePlayerOnLastRetrieve)
                {
                    PostRankToFacebook();
                }
            });
        }
    }

    /// <summary>
    /// Handle the button that moves us to the next screen.
    /// </summary>
    public void GoToNextScreen()
    {
        // Tell analytics the user has moved on to a new screen
        var daysUntilTableReset = (Table.ResetDate - System.DateTime.UtcNow).Days;
        AnalyticsManager.LogPlayTableGame(Table.Users.Count(), daysUntilTableReset, playerRank, UserData.OverallScenarioProgress);

        scenarioRulesOverlay.Deactivate();
        ScreenManager.GoToScreen(GameScreenType.MultPowerupSelection);
    }

    public void RefreshDisplay()
    {
        DisplayInfo();
    }

    /// <summary>
    /// Gets and displays the information about this table from TableManager.
    /// </summary>
    private void DisplayInfo()
    {
        // Get the information about this table.
        if (!TableManager.IsTableLoaded(tableId) && ScreenManager.CurrentScreen == GameScreenType.TableDetails)
        {
            scenarioRulesOverlay.Deactivate();
            ScreenManager.GoToScreen(GameScreenType.Tables);
            return;
        }

        // Find the player's rank
        playerRank = 0;
        // The rank is zero-based and relies on Users being ordered by standing; if the player is
        // absent it equals the user count.
        foreach (PokerTableUserResponse user in Table.Users)
        {
            if (user.UserId == UserData.UserID)
            {
                break;
            }
            playerRank++;
        }

        // Show how much the user will win when the game ends without another player joining.
        payoutLabel.text = Rewards.GetTotalPayout(Table).ToString();
        tableResetLabel.text = TableManager.GetRemainingTimeString(tableId, false);
        tableNameLabel.text = Table.Name;

        // Destroy is deferred to the end of the frame, so old rows still exist as new ones are
        // added; positions below are set by index instead.
        foreach (Transform t in grid.transform)
        {
            GameObject.Destroy(t.gameObject);
        }

        // Enable the Nudge button if the table is a day old and is not public
        TimeSpan timeSinceTableCreated = DateTime.UtcNow - Table.CreatedDate;
        // Nudging needs the table to be at least one whole day old and private; one already-nudged
        // user turns it off for all.
        bool enableNudgeButton = (timeSinceTableCreated.Days >= 1) && (Table.IsPublic == false);

        for (int i = 0; i < Table.Users.Count(); i++)
        {
            GameObject newObj = NGUITools.AddChild(grid.gameObject, tableDetailsListItem);

            PokerTableUserResponse user = Table.Users.ElementAt(i);
            RankScreenListItem item = newObj.GetComponent<RankScreenListItem>();

            // Update the player name label to use FB's display name if they are logged in
            bool userIsThisPlayer = (user.UserId == UserData.UserID);
            string userName;
            if (userIsThisPlayer)
            {
                userName = UserData.Name;
            }
            else if (SocialMediaManager.FacebookUserCache.ContainsKey(user.FacebookId))
            {
                userName = SocialMediaManager.FacebookUserCache[user.FacebookId].FirstName;
            }
            else
            {
                userName = Localization.Get("449");
            }

            item.Initialize(user, userName, (i + 1));

            newObj.transform.localScale = Vector3.one;
            // Rows are stacked manually: row i sits i cell heights below the first.
            newObj.transform.localPosition += i * grid.cellHeight * Vector3.down;

            // Disable the Nudge button if this player has been nudged
            if (user.NudgedOnThisTable)
            {
                enableNudgeButton = false;
            }
        }

        // Update the Nudge button
        nudgeButton.isEnabled = enableNudgeButton;

        scrollView.ResetPosition();
    }

    public void LeaveTableButtonPressed()
    {
        if (UserData.IsOnlinePlayer)
        {
            // Three buttons with confirm and cancel labels; only Ok leaves the table.
            MessagePopup.Activate(
                Localization.Get("443"),
                Localization.Get("445"),
                3, LeaveTableAreYouSureCB,
                Localization.Get("444"),
                Localization.Get("346"));
        }
    }

    private void LeaveTableAreYouSureCB(MessagePopup.Responses response)
    {
        if (response == MessagePopup.Responses.Ok)
        {
            AnalyticsManager.LogQuitTable();

            // Leave table
            TableManager.LeaveTable(GameManager.CurrentTable);

            ScreenManager.GoToScreen(GameScreenType.Tables);  
        }
    }

    /// <summary>
    /// Grabs the list of players in this table (from the server) and sets it up to display their profiles.
    /// </summary>
    private void LoadInfo()
    {
        Table = GameManager.CurrentTable;

        // If there's no table for whatever reason get out!
        if (Table == null)
        {
            Debug.LogWarning("TableDetailsScreen::LoadInfo - Invalid table information.");
            OnPreloadFailure();
            return;
        }

        // Get info about this table from Facebook.
        SocialMediaManager.RetrieveFacebookUsers(Table.Users.Select(user => user.FacebookId).ToList(), LoadInfoSuccessHandler, LoadInfoFailureHandler);
    }

    private void LoadInfoSuccessHandler(IEnumerable<FacebookUser> userList)
    {
        OnPreloadSuccess();
    }

    private void LoadInfoFailureHandler()
    {
        Debug.Log("LoadInfo failed.");

        // Block all input.
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);

        MessagePopup.Activate(Localization.Get("288"), Localization.Get("375"), 0, delegate(MessagePopup.Responses s)
        {
            // Return control to the user.
            UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        });

        // Forget the table so the screen doesn't sometimes error when you click back
        Table = null;

        OnPreloadFailure();
    }

    /// <summary>
    /// Actually posts the rank to Facebook.
    /// </summary>
    private void PostRankToFacebook()
    {
        // Determine the message.
        string message = Localization.Get(GameManager.IsSoloGame ?  "376" : "373");

        // If the table is public, use a different message.
        if (!GameManager.IsSoloGame && Table.IsPublic)
        {
            message = Localization.Get("448");
        }

        int playerCount = Table.Users.Count();
        // First throws if the current player is not on the table.
        string score = Table.Users.First(u => u.UserId == UserData.UserID).HighScore.ToString("N0");
        string fullMessage;
        if (GameManager.IsSoloGame)
        {
            fullMessage = string.Format(message, score, Table.Name);
        }
        else
        {
            // The rank is shown one-based, e.g. rank 0 of 5 posts as 1 of 5.
            fullMessage = string.Format(message, playerRank + 1, playerCount, score);
        }

        // Make a Facebook post.
        SocialMediaManager.PostMessageToFacebook(fullMessage, SocialMediaManager.FacebookPostType.TableRank1, PostMessageToFacebookSuccessHandler, PostMessageToFacebookFailureHandler);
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
}
