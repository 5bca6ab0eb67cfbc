/*
 * Lets the player pick friends and either create a new table with them or invite them to the table
 * held in GameManager.CurrentTable. Preloading fetches the friends list, and when the screen
 * finishes transitioning in with no friends loaded, the Facebook invite dialog opens by itself.
 * Each asynchronous step (friends load, Facebook invite, naming popup, table creation, invitation)
 * subscribes to a success and a failure event just before it starts, and whichever handler runs
 * removes both, so every subscription lasts one request. Where a step raises a loading screen or
 * input blocker, its handlers clear it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class InviteScreen : GameScreen
{
    public FacebookFriendsList friendsList;

    [SerializeField]
    private GameObject dialogPanel;

    [SerializeField]
    private TableNamePopup namingPopup;

    [SerializeField]
    private string createOrInviteButtonKey;

    private bool invitingToNewTable { get { return GameManager.CurrentTable == null; } }

    /// <summary>
    /// Looks up the navigation button through the serialized key on every access, so the key must
    /// match an entry in navButtonDict.
    /// </summary>
    private NavButtonSettings CreateOrInviteButton { get { return navButtonDict[createOrInviteButtonKey]; } }

    protected override void Awake()
    {
        base.Awake();
        this.TransitionComplete += ScreenTransitionComplete;
    }

    private void ScreenTransitionComplete()
    {
        // A missing or empty friends list leaves nothing to pick, so the Facebook invite dialog is
        // opened straight away.
        if (SocialMediaManager.FriendsList == null || SocialMediaManager.FriendsList.Count <= 0)
        {
            InviteFromFacebook();
        }
    }

    public override void OnPreloadScreen()
    {
        LoadFriendsList();
    }

    protected override void OnEnableScreen()
    {
        // Runs the handler once before subscribing so the button state matches the current
        // selection even if no change event follows.
        SelectedFriendsChangedHandler();
        friendsList.SelectedFriendsChanged += SelectedFriendsChangedHandler;
        friendsList.Initialize(null);
        friendsList.SetFilter(FriendsListFilter.All);
    }

    protected override void OnDisableScreen()
    {
        friendsList.SelectedFriendsChanged -= SelectedFriendsChangedHandler;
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
        if (ScreenManager.CanGoBack)
        {
            ScreenManager.GoBack(GameScreenType.None);
        }
        else
        {
            ScreenManager.GoToScreen(GameScreenType.Tables, true);
        }
    }

    public void CreateTableOrInvitePlayers()
    {
        // The size check runs before both paths; e.g. with a maximum of 6, selecting 7 friends
        // shows the message and neither creates nor updates a table.
        if (friendsList.SelectedFriends.Count > GameManager.MaxTableSize)
        {
            MessagePopup.Activate(
                Localization.Get("521"),
                string.Format(Localization.Get("522"), GameManager.MaxTableSize),
                1u);
            return;
        }

        if (GameManager.CurrentTable == null)
        {
            ShowNamingPopup();
        }
        else
        {
            UpdateTable();
        }
    }
    
    public void InviteFromFacebook()
    {
        // Passes the IDs of friends already known, or an empty list when none are loaded, with the
        // table-invite request type.
        List<FacebookUser> _friendList = SocialMediaManager.FriendsList ?? new List<FacebookUser>();
        // The dark blocker stops further input until the invite success or failure handler removes
        // it.
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);
        SocialMediaManager.FacebookInviteSuccess += LoadNewFriendsSuccess;
        SocialMediaManager.FacebookInviteFailure += LoadNewFriendsFailure;

        SocialMediaManager.InviteFriendsWithRequest(Localization.Get("811"), Localization.Get("812"), SocialMediaManager.AppRequestType.TableInvite,
            _friendList.Select(f => f.Id).ToList());
    }
    
    private void LoadFriendsList()
    {
        SocialMediaManager.FriendsListLoadedSuccess += FriendsListLoadedSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure += FriendsListLoadedFailureHandler;
        SocialMediaManager.RetrieveFriendsList();
    }

    private void FriendsListLoadedSuccessHandler()
    {
        // Both handlers unsubscribe from both events, so whichever outcome arrives first ends the
        // preload request.
        SocialMediaManager.FriendsListLoadedSuccess -= FriendsListLoadedSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure -= FriendsListLoadedFailureHandler;

        OnPreloadSuccess();
    }

    private void FriendsListLoadedFailureHandler()
    {
        SocialMediaManager.FriendsListLoadedSuccess -= FriendsListLoadedSuccessHandler;
        SocialMediaManager.FriendsListLoadedFailure -= FriendsListLoadedFailureHandler;

        MessagePopup.Activate(Localization.Get("288"), Localization.Get("342"));
        OnPreloadFailure();
    }

    private void ShowNamingPopup()
    {
        // Subscribed here and removed in both NameSubmitted and NamingCancelled, so opening the
        // popup again does not stack handlers.
        namingPopup.NameSubmitted += NameSubmitted;
        namingPopup.NamingCancelled += NamingCancelled;
        namingPopup.Show();
    }

    private void NameSubmitted(string name)
    {
        namingPopup.NameSubmitted -= NameSubmitted;
        namingPopup.NamingCancelled -= NamingCancelled;
        namingPopup.Hide();

        CreateTable(name);
    }

    private void NamingCancelled()
    {
        namingPopup.NameSubmitted -= NameSubmitted;
        namingPopup.NamingCancelled -= NamingCancelled;
        namingPopup.Hide();
    }

    private void CreateTable(string tableName)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
        TableManager.CreateTableSuccess += CreateTableSuccessHandler;
        TableManager.CreateTableFailure += CreateTableFailureHandler;

        // Sends the current selection; the new table only becomes current and is shown once
        // CreateTableSuccessHandler runs.
        TableManager.CreateNewTable(tableName, friendsList.SelectedFriends, false);
    }

    private void CreateTableSuccessHandler(BradaNo.SwapDrop.Web.Contracts.PokerTableResponse newTable)
    {
        TableManager.CreateTableSuccess -= CreateTableSuccessHandler;
        TableManager.CreateTableFailure -= CreateTableFailureHandler;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        // Setting the current table before navigating means a later return to this screen takes
        // the invite path instead of creating another table.
        GameManager.CurrentTable = newTable;
        ScreenManager.GoToScreen(GameScreenType.TableDetails, false);
    }

    private void CreateTableFailureHandler()
    {
        TableManager.CreateTableSuccess -= CreateTableSuccessHandler;
        TableManager.CreateTableFailure -= CreateTableFailureHandler;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        MessagePopup.Activate(Localization.Get("288"), Localization.Get("342"));
        // After the error message, falls back through GoBack, which returns to the previous screen
        // or to the tables screen when there is none.
        GoBack();
    }

    private void UpdateTable()
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
        TableManager.UpdateUserTablesSuccess += UpdateUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure += UpdateUserTablesFailureHandler;

        // Invites the selected friends to the existing current table rather than creating one.
        TableManager.InviteUsers(GameManager.CurrentTable, friendsList.SelectedFriends, false);
    }

    private void UpdateUserTablesSuccessHandler()
    {
        TableManager.UpdateUserTablesSuccess -= UpdateUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure -= UpdateUserTablesFailureHandler;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        // Pops the last screen entry before going to the table details, unlike the create path,
        // which navigates directly.
        ScreenManager.PopLastScreen();
        ScreenManager.GoToScreen(GameScreenType.TableDetails, false);
    }

    private void UpdateUserTablesFailureHandler()
    {
        Debug.Log("Inviting users to table failed.");

        TableManager.UpdateUserTablesSuccess -= UpdateUserTablesSuccessHandler;
        TableManager.UpdateUserTablesFailure -= UpdateUserTablesFailureHandler;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        GoBack();
    }

    private void LoadNewFriendsSuccess(IEnumerable<FacebookUser> invited)
    {
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        SocialMediaManager.FacebookInviteSuccess -= LoadNewFriendsSuccess;
        SocialMediaManager.FacebookInviteFailure -= LoadNewFriendsFailure;

        // Converts the invited users to a list and hands them to the friends list with the flag
        // set to true.
        friendsList.AddNewUsers(invited.ToList(), true);
    }

    private void LoadNewFriendsFailure()
    {
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        SocialMediaManager.FacebookInviteSuccess -= LoadNewFriendsSuccess;
        SocialMediaManager.FacebookInviteFailure -= LoadNewFriendsFailure;
    }
    
    private void SelectedFriendsChangedHandler()
    {
        bool isNewTable = GameManager.CurrentTable == null;
        // A new table needs more than one selected friend and an existing one more than zero; e.g.
        // a single selection leaves the button disabled for a new table but enabled for an
        // existing one.
        int minSelectedFriends = isNewTable ? 1 : 0;
        bool moreThanMin = friendsList.NumSelectedFriends > minSelectedFriends;

        CreateOrInviteButton.IsClickable = moreThanMin;
    }
}
