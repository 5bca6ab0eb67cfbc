/*
 * Runs the tables screen and keeps its leaderboard rank label current. Enabling the screen quits
 * any scenario, clears the current table and subscribes to connection-state and save-success
 * events. It then refreshes the label at once with the present connection state. Both events lead
 * to UpdateLeaderboardButton.
 */
using UnityEngine;

/// <summary>
/// UI Logic for the Tables Screen.
/// </summary>
public class TablesScreen : GameScreen
{
    public UIButton leaderboardButton;
    public UILabel leaderboardButtonRankNumber;

    protected override void OnEnableScreen()
    {
        ScenarioManager.QuitCurrentScenario();
        GameManager.CurrentTable = null;
        UserData.ServerConnectionStateChanged += ServerConnectionStateChangedHandler;
        UserData.UserDataSaveSuccess += UserDataSavedSuccessfully;
        ServerConnectionStateChangedHandler(UserData.ServerConnectionEstablished);
    }

    public override void CreateSpaceForBannerAds()
    {
        ShrinkScrollingListsForBannerAds();
        // The leaderboard button moves with the scrolling lists when banner space is made, and it
        // is restored alongside them.
        MoveItemForBannerAds(leaderboardButton.gameObject);
    }

    public override void RemoveSpaceForBannerAds()
    {
        RestoreScrollingListsFromBannerAds();
        RestoreItemFromBannerAds(leaderboardButton.gameObject);
    }

    public override void GoBack()
    {
        ScreenManager.GoToScreen(GameScreenType.Home);
    }

    public void GoToLeaderboard()
    {
        ScreenManager.GoToScreen(GameScreenType.Leaderboard);
    }

    private void UpdateLeaderboardButton(bool isConnected)
    {
        if (UserData.IsOnlinePlayer && isConnected)
        {
            leaderboardButtonRankNumber.enabled = true;
            // The rank shows only for an online player with a live connection. A rank of zero or
            // below shows "?", so rank 0 gives "?" and rank 12 gives "12". In every other case the
            // label is hidden and reset to "?".
            leaderboardButtonRankNumber.text = (UserData.LeaderboardRank > 0) ? UserData.LeaderboardRank.ToString() : "?";
        }
        else
        {
            leaderboardButtonRankNumber.enabled = false;
            leaderboardButtonRankNumber.text = "?";
        }
    }

    private void ServerConnectionStateChangedHandler(bool isConnected)
    {
        UpdateLeaderboardButton(isConnected);
    }

    private void UserDataSavedSuccessfully()
    {
        UpdateLeaderboardButton(UserData.ServerConnectionEstablished);
    }
}
