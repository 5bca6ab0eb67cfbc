/*
 * Shows the leaderboard one page at a time, either for all players or for the player's Facebook
 * friends plus the player. isFriendsFilterActive records what is on screen and
 * shouldFriendsFilterActive what was requested. StartNewPage sends the request, a successful
 * response makes the requested filter current, and RefreshFilterButtons copies the current filter
 * back into the requested one, so a failed or abandoned request leaves the previous state. On the
 * first visit the screen may prompt for an alias or a Facebook login, and the friends filter asks
 * offline players to log in before loading.
 */
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class LeaderboardScreen : GameScreen
{
    [SerializeField]
    private GameObject leaderboardItemPrefab;

    [SerializeField]
    private int pageSize = 20;

    [SerializeField]
    private AliasPopup aliasWindow;

    [SerializeField]
    private UIButton filterAllButton;

    [SerializeField]
    private UIButton filterFriendsButton;

    [SerializeField]
    private UIButton previousPageButton;

    [SerializeField]
    private UIButton nextPageButton;

    [SerializeField]
    private ScrollingGrid scrollingGrid;

    [SerializeField]
    private UIPanel dialogPanel;

    [SerializeField]
    private UIGrid grid;

    /// <summary>
    /// Index of the first row on the page; the paging buttons only add or subtract pageSize from
    /// zero, so it stays a multiple of pageSize.
    /// </summary>
    private int pageStartIndex;
    private bool isFriendsFilterActive;
    private bool shouldFriendsFilterActive;
    private List<LeaderboardListItem> itemList = new List<LeaderboardListItem>();
    private FacebookLoginPrompt facebookLoginPrompt;
    /// <summary>
    /// Set only while the login prompt opened by the first visit is showing, so the login handler
    /// can tell it apart from one opened by the friends button.
    /// </summary>
    private bool isFirstVisitLoginPending;

    protected override void Awake()
    {
        base.Awake();

        // Exactly pageSize rows are created once here and reused for every page; changing pageSize
        // after Awake does not resize this pool.
        for (int i = 0; i < pageSize; i++)
        {
            GameObject itemGameObject = NGUITools.AddChild(grid.gameObject, leaderboardItemPrefab);
            LeaderboardListItem leaderboardListItem = itemGameObject.GetComponent<LeaderboardListItem>();
            itemList.Add(leaderboardListItem);
        }

        grid.repositionNow = true;
        facebookLoginPrompt = ReferenceManager.Object.FacebookLoginPrompt;
    }

    public override void OnPreloadScreen()
    {
        pageStartIndex = 0;
        isFriendsFilterActive = false;
        shouldFriendsFilterActive = false;
        StartNewPage();
    }

    protected override void SetUIComponents()
    {
        RefreshFilterButtons();
        base.SetUIComponents();
    }

    protected override void CompleteTransitionIn()
    {
        base.CompleteTransitionIn();

        if (UserData.IsOnlinePlayer)
        {
            if (!UserData.HasBeenToLeaderboard && !UserData.HasEnteredAlias)
            {
                aliasWindow.PromptComplete += AliasPromptCompleteHandler;
                aliasWindow.Show();
            }
        }
        else if (!UserData.HasBeenToLeaderboard)
        {
            isFirstVisitLoginPending = true;
            FacebookLoginPrompt.PromptComplete += LoginPromptCompleteHandler;
            facebookLoginPrompt.Show();
        }

        // The first-visit flag is set after the prompts are started so the checks above still see it
        // as unset.
        if (!UserData.HasBeenToLeaderboard)
        {
            UserData.HasBeenToLeaderboard = true;
            UserData.SaveUserData(false);
        }
    }

    protected override void OnDisableScreen()
    {
        scrollingGrid.PrepareForTransition(false);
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
        scrollingGrid.PrepareForTransition(true);
        ScreenManager.GoBack(GameScreenType.None);
    }

    public void ShareButtonClicked()
    {
        if (SocialMediaManager.FacebookHasBeenInitialized)
        {
            PostHighScoreToFacebook();
        }
        else
        {
            // Without an initialized Facebook session the login prompt is shown first, and the
            // post is made from its callback unless the last retrieve switched to a different
            // player.
            ReferenceManager.Object.FacebookLoginPrompt.Show(() =>
            {
                if (!UserData.DidChangePlayerOnLastRetrieve)
                {
                    PostHighScoreToFacebook();
                }
            });
        }
    }

    public void AllPlayersButtonClicked()
    {
        // Only acts when friends are currently shown; clicking it while all players are already
        // shown does nothing.
        if (isFriendsFilterActive)
        {
            pageStartIndex = 0;
            shouldFriendsFilterActive = false;
            StartNewPage();
        }
    }

    public void JustFriendsButtonClicked()
    {
        // Recorded before the login check so that after a successful login the handler finds the
        // pending filter change and loads the friends page.
        shouldFriendsFilterActive = true;

        if (UserData.IsOnlinePlayer)
        {
            if (!isFriendsFilterActive)
            {
                pageStartIndex = 0;
                StartNewPage();
            }
        }
        else
        {
            FacebookLoginPrompt.PromptComplete += LoginPromptCompleteHandler;
            facebookLoginPrompt.Show();
        }
    }

    public void PreviousPageButtonClicked()
    {
        if (pageStartIndex > 0)
        {
            // Steps back one page but not below zero; e.g. with pageSize 20, index 20 becomes 0.
            pageStartIndex = Mathf.Clamp(pageStartIndex - pageSize, 0, System.Int32.MaxValue);
            StartNewPage();
        }
    }

    public void NextPageButtonClicked()
    {
        pageStartIndex += pageSize;
        StartNewPage();
    }

    private void LoginPromptCompleteHandler(FacebookLoginPrompt.Result result)
    {
        FacebookLoginPrompt.PromptComplete -= LoginPromptCompleteHandler;
        bool wasFirstVisitLogin = isFirstVisitLoginPending;
        isFirstVisitLoginPending = false;

        // A first-visit login with no alias defers the pending filter change to
        // AliasPromptCompleteHandler; any other login applies it here if the requested and shown
        // filters differ.
        if (result == FacebookLoginPrompt.Result.LoggedIn)
        {
            // Show alias dialog if the user has not set one.
            if (wasFirstVisitLogin && !UserData.HasEnteredAlias)
            {
                aliasWindow.PromptComplete += AliasPromptCompleteHandler;
                aliasWindow.Show();
            }
            else if (isFriendsFilterActive != shouldFriendsFilterActive)
            {
                StartNewPage();
            }
        }
        else
        {
            // A cancelled or failed login reverts the requested filter to the one on screen.
            RefreshFilterButtons();
        }
    }

    private void AliasPromptCompleteHandler(bool aliasCreated)
    {
        aliasWindow.PromptComplete -= AliasPromptCompleteHandler;

        if (isFriendsFilterActive != shouldFriendsFilterActive)
        {
            StartNewPage();
        }
    }
    
    private void RefreshFilterButtons()
    {
        // Discards any pending filter request; the button for the filter on screen is disabled and
        // the other one enabled.
        shouldFriendsFilterActive = isFriendsFilterActive;
        filterAllButton.isEnabled = isFriendsFilterActive;
        filterFriendsButton.isEnabled = !isFriendsFilterActive;
    }

    private void LoadFriendsList()
    {
        SocialMediaManager.FriendsListLoadedSuccess += LoadFriendsListSuccess;
        SocialMediaManager.FriendsListLoadedFailure += LoadFriendsListFailure;
        SocialMediaManager.RetrieveFriendsList();
    }

    private void LoadFriendsListSuccess()
    {
        SocialMediaManager.FriendsListLoadedSuccess -= LoadFriendsListSuccess;
        SocialMediaManager.FriendsListLoadedFailure -= LoadFriendsListFailure;

        // Re-enters StartNewPage so the friends request is built from the freshly loaded list.
        StartNewPage();
    }

    private void LoadFriendsListFailure()
    {
        // The loading screen raised by StartNewPage is still up when the friends list path is
        // taken, so it is cleared here.
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        SocialMediaManager.FriendsListLoadedSuccess -= LoadFriendsListSuccess;
        SocialMediaManager.FriendsListLoadedFailure -= LoadFriendsListFailure;

        MessagePopup.Activate(Localization.Get("288"), Localization.Get("342"));
        RefreshFilterButtons();

        // Preload failure is reported only while the screen is preloading, not after a later
        // filter change.
        if (isPreloading)
        {
            OnPreloadFailure();
        }
    }

    private void StartNewPage()
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

        RetrieveLeaderboardCommand request = new RetrieveLeaderboardCommand
        {
            startIndex = pageStartIndex,
            pageSize = pageSize,
            justFriends = shouldFriendsFilterActive,
        };

        if (request.justFriends)
        {
            if (SocialMediaManager.FriendsList == null || SocialMediaManager.MyFacebookProfile == null)
            {
                // Returns with the loading screen still shown; LoadFriendsListSuccess calls this
                // method again and LoadFriendsListFailure clears it.
                LoadFriendsList();
                return;
            }

            request.facebookFriendIds = SocialMediaManager.FriendsList.Select(f => f.Id).ToList();
            // The player's own ID is added so the player appears in the friends ranking.
            request.facebookFriendIds.Add(SocialMediaManager.MyFacebookProfile.Id);
        }

        WebServiceManager.ExecuteCommand<RetrieveLeaderboardResponse>(request, RetrieveLeaderboardSuccess,
            RetrieveLeaderboardFailure);
    }

    private void RetrieveLeaderboardSuccess(RetrieveLeaderboardResponse response)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        // The requested filter becomes the shown one only once the server has answered.
        isFriendsFilterActive = shouldFriendsFilterActive;

        for (int i = 0; i < itemList.Count; i++)
        {
            // Rows past the returned count are hidden, and returned entries past the pool size are
            // not shown.
            if (i < response.leaderboard.Count)
            {
                itemList[i].gameObject.SetActive(true);
                // Ranks continue across pages; e.g. pageStartIndex 20 gives the first row rank 21.
                itemList[i].Initialize(response.leaderboard[i], pageStartIndex + i + 1, isFriendsFilterActive);
            }
            else
            {
                itemList[i].gameObject.SetActive(false);
            }
        }

        grid.repositionNow = true;
        scrollingGrid.scrollView.ResetPosition();
        previousPageButton.isEnabled = pageStartIndex > 0 && response.leaderboard.Count > 0;
        // More pages exist while the total exceeds the end of this page; e.g. 45 players at index
        // 20 with pageSize 20 gives 45 > 40, enabled, and at index 40 gives 45 > 60, disabled.
        nextPageButton.isEnabled = response.totalNumberOfPlayers > pageStartIndex + pageSize;
        RefreshFilterButtons();

        if (isPreloading)
        {
            OnPreloadSuccess();
        }
    }

    private void RetrieveLeaderboardFailure(string errMsg)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        RefreshFilterButtons();

        if (isPreloading)
        {
            OnPreloadFailure();
        }
    }

    private void PostHighScoreToFacebook()
    {
        // A high score of zero or below is not posted; a message is shown instead.
        if (UserData.HighScore <= 0)
        {
            MessagePopup.Activate(Localization.Get("783"), Localization.Get("784"));
            return;
        }

        string highScoreMessage = string.Format(Localization.Get("317"), UserData.HighScore.ToString("N0"));

        SocialMediaManager.PostMessageToFacebook(highScoreMessage, SocialMediaManager.FacebookPostType.HighScore,
            PostMessageToFacebookSuccessHandler, PostMessageToFacebookFailureHandler);
    }

    private void PostMessageToFacebookSuccessHandler()
    {
        AnalyticsManager.LogFacebookShare(ScreenManager.CurrentScreen, UserData.HighScore,
                UserData.OverallScenarioProgress);
    }

    private void PostMessageToFacebookFailureHandler()
    {
        string errorMessage = SocialMediaManager.LastPostingError;

        // A failure with no stored error message shows nothing.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            MessagePopup.Activate(Localization.Get("288"), errorMessage);
        }
    }
}
