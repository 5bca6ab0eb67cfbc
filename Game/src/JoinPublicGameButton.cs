/*
 * Joins a random public table from a button. A player who is not online is first sent through
 * Facebook linking, and when the user data then loads with the player online, the join starts with
 * no second press. An online player's press hides the button and sends a JoinRandomGameCommand. If
 * the join succeeds and the Tables screen is still current, the user's tables are fetched and the
 * first public one is opened in its details screen. The handlers are static, so the load and
 * table-update subscriptions are shared, and each handler removes them itself.
 */
using System;
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class JoinPublicGameButton : MonoBehaviour {

    [SerializeField]
    private GameObject button;

    private static void JoinPublicGame(Action<string> failAction) {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

        // The command identifies the player by the current UserData ID and name.
        JoinRandomGameCommand command = new JoinRandomGameCommand {
            userId = UserData.UserID, 
            name = UserData.Name
        };
        WebServiceManager.ExecuteCommand<JoinRandomGameResponse>(
            command, 
            OnSuccess,
            failAction,
            true,
            5,
            1);
    }

    public void ButtonPressedCallback() {
        if (!UserData.IsOnlinePlayer) {
            // If a download is already running, the press does nothing, which keeps the handlers
            // from being added twice.
            if (!UserData.IsUserDataDownloading) {
                UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
                UserData.UserDataLoadSuccess += UserDataLoadedSuccess;
                UserData.UserDataLoadFailure += UserDataLoadedFailure;
                AnalyticsManager.LogConnectToFacebookClicked();
                UserData.LinkFacebookAccount(true);
            }
            return;
        }

        // Hidden while the request runs; OnFail shows it again.
        button.SetActive(false);
        JoinPublicGame(OnFail);        
    }

    private static void UserDataLoadedSuccess() {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        UserData.UserDataLoadSuccess -= UserDataLoadedSuccess;
        UserData.UserDataLoadFailure -= UserDataLoadedFailure;

        if (UserData.IsOnlinePlayer) {
            // Passes a fail action that only hides the loading screen, so the button's hidden state
            // stays untouched.
            JoinPublicGame(msg => UIManager.ToggleUIElement(UIElement.LoadingScreen, false));
        }
    }

    private static void UserDataLoadedFailure() {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        UserData.UserDataLoadSuccess -= UserDataLoadedSuccess;
        UserData.UserDataLoadFailure -= UserDataLoadedFailure;
    }

    private static void OnSuccess(JoinRandomGameResponse response) {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        AnalyticsManager.LogJoinedPublicTable();

        // Loading is hidden and the join is logged on every response, but nothing further happens
        // once the player has left the Tables screen.
        if (ScreenManager.CurrentScreen != GameScreenType.Tables) {
            return;
        }

        if (response.joinSuccessful) {
            // The same callback handles success and failure of the table refresh, and it removes
            // both subscriptions.
            TableManager.UpdateUserTablesSuccess += TableUpdateCallback;
            TableManager.UpdateUserTablesFailure += TableUpdateCallback;
            TableManager.RetrieveUserTables();
        } else {
            Debug.Log("JoinPublicGameButton::OnSuccess - Wasn't able to join random table.");
        }
    }

    private static void TableUpdateCallback() {
        TableManager.UpdateUserTablesSuccess -= TableUpdateCallback;
        TableManager.UpdateUserTablesFailure -= TableUpdateCallback;

        if (ScreenManager.CurrentScreen == GameScreenType.Tables && TableManager.UserTables != null) {
            // The first public table in the list wins; if there is none, the screen stays as it
            // is.
            for (int i = 0; i < TableManager.UserTables.Count; i++) {
                if(TableManager.UserTables[i].IsPublic) {
                    GameManager.CurrentTable = TableManager.UserTables[i];
                    ScreenManager.GoToScreen(GameScreenType.TableDetails, true);
                    break;
                } 
            }
        }
    }

    private void OnFail (string msg) {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        button.SetActive(true);
        // A null message is logged as an empty string.
        Debug.LogWarning("JoinPublicGameButton::OnFail - Web command failed: " + (msg ?? string.Empty));        
    }

}
