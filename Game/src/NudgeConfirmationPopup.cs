/*
 * Sends a nudge to the other users of the current table after the player confirms in a popup. Show
 * stores the current table's id and resets the Facebook checkbox. Confirming marks every table
 * user as nudged, hides the popup, shows the loading screen and sends a web command. On success
 * the loading screen closes and, if the checkbox is ticked and Facebook data exists, a retryable
 * app request goes to some table users. On failure a message popup runs the whole nudge again.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using BradaNo.SwapDrop.Web.Contracts;

public class NudgeConfirmationPopup : ScalingPopup
{
    [SerializeField]
    private UIToggle notifyOnFacebookCheckbox;
    [SerializeField]
    private UIButton nudgeButton;

    [SerializeField]
    private bool notifyOnFacebookDefault = true;

    private int tableId;

    public event Action<bool> Completed;

    /// <summary>
    /// Only the table id is kept, so each read looks the table up again through TableManager.
    /// Setting null stores -1.
    /// </summary>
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

    public override void Show()
    {
        Table = GameManager.CurrentTable;

        notifyOnFacebookCheckbox.startsActive = notifyOnFacebookDefault;
        notifyOnFacebookCheckbox.value = notifyOnFacebookDefault;

        // The nudge button stays disabled while the popup is open. Cancel and a failed web call
        // enable it again; a successful call leaves it off.
        nudgeButton.isEnabled = false;

        base.Show();
    }

    public void CancelButtonPressed()
    {
        nudgeButton.isEnabled = true;

        Hide();
    }

    //nudge button
    public void NudgeButtonPressed()
    {
        NudgeUsers();
    }

    public void NudgeUsers()
    {
        AnalyticsManager.LogNudgedUsers();

        // Users are flagged locally before the server answers, and a failure does not clear the
        // flag. TableDetailsScreen reads this flag and disables its own nudge button when any user
        // has it.
        foreach (PokerTableUserResponse otherUser in Table.Users)
        {
            otherUser.NudgedOnThisTable = true;
        }

        // The popup hides before the command is sent, so the callbacks run on a hidden popup but
        // still read its checkbox and table id.
        Hide();

        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

        NudgeUserCommand command = new NudgeUserCommand()
        {
            fromUserId = UserData.UserID,
            tableId = Table.TableId,
            fromName = (UserData.FacebookData != null) ? UserData.FacebookData.FirstName : "A friend"
        };

        WebServiceManager.ExecuteCommand<DtoBase>(command, NudgeUserSuccess, NudgeUserFailure);
    }

    private void NudgeUserSuccess(DtoBase response)
    {
        Debug.Log("Users nudged.");

        nudgeButton.isEnabled = false;

        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        // NUDGE ON FACEBOOK
        if (notifyOnFacebookCheckbox.value && UserData.FacebookData != null)
        {
            NudgeOnFacebook();
        }
    }

    private void NudgeUserFailure(string errMsg)
    {
        nudgeButton.isEnabled = true;
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        // The callback ignores the response value, so any button re-runs NudgeButtonPressed. That
        // marks the users again and sends a new command.
        MessagePopup.Activate(Localization.Get("288"), Localization.Get("344"), 1, (MessagePopup.Responses response) =>
        {
            NudgeButtonPressed();//retry entry
        });
    }

    private void NudgeOnFacebook()
    {
        // Collects the Facebook ids of users whose HighScore is zero or less, leaving out the
        // current user. For example, users with scores 0, 1200 and -5, where the current user is
        // the one at 0, yield only the id of the user at -5.
        List<string> friendsToNudge = (from user in Table.Users where ((user.HighScore <= 0) && (user.UserId != UserData.UserID)) select user.FacebookId).ToList();
        string message = string.Format(Localization.Get("341"), UserData.FacebookData.FullName);
        string title = Localization.Get("510");

        Action onSuccess = () =>
        {
            UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
        };

        Retryable.RetryableConditionDelegate onFailure = ShouldNudgeOnFacebookRetry;

        // The loading screen goes up on each attempt, and both the success action and the retry
        // condition take it down again.
        Retryable.Execute((success, failure) =>
        {
            UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
            SocialMediaManager.SendAppRequestToFriends(title, message, friendsToNudge, SocialMediaManager.AppRequestType.Nudge, success, failure);
        }, retryableCondition: onFailure, onSuccess: onSuccess);
    }

    private static bool ShouldNudgeOnFacebookRetry(ref string retryText)
    {
        UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

        // A retry is offered only when SocialMediaManager has recorded a posting error. The error
        // text plus a localized suffix is handed back as the prompt through the ref parameter.
        bool shouldRetry = !string.IsNullOrEmpty(SocialMediaManager.LastPostingError);
        if (shouldRetry)
        {
            retryText = SocialMediaManager.LastPostingError + " " + Localization.Get("377");
        }

        return shouldRetry;
    }
}
