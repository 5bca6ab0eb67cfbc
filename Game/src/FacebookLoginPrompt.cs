using System;
using UnityEngine;

/// <summary>
/// Popup asking the player to log in to Facebook. Each Show ends with one PromptComplete; the Show
/// callback runs only when the login and the user data load both succeed.
/// </summary>
public class FacebookLoginPrompt : ScalingPopup
{
    public enum Result
    {
        Succeeded,
        LoggedIn = Succeeded,
        Login = Succeeded,
        Failed,
        Cancelled
    }

    public static event Action<Result> PromptComplete;

    private Action onLoggedIn;

    public void Show(Action onLoggedIn = null)
    {
        this.onLoggedIn = onLoggedIn;
        base.Show();
    }

    /// <summary>
    /// Logs in through the same path as the Facebook buttons; the result comes from the user data
    /// load that the login starts.
    /// </summary>
    public void LoginButtonClicked()
    {
        Hide();
        AnalyticsManager.LogConnectToFacebookClicked();
        UserData.UserDataLoadSuccess += UserDataLoadSuccessHandler;
        UserData.UserDataLoadFailure += UserDataLoadFailureHandler;
        UserData.LinkFacebookAccount(true);
    }

    public void CancelButtonClicked()
    {
        Hide();
        Complete(Result.Cancelled);
    }

    private void UserDataLoadSuccessHandler()
    {
        Complete(Result.Succeeded);
    }

    private void UserDataLoadFailureHandler()
    {
        Complete(Result.Failed);
    }

    private void Complete(Result result)
    {
        UserData.UserDataLoadSuccess -= UserDataLoadSuccessHandler;
        UserData.UserDataLoadFailure -= UserDataLoadFailureHandler;

        // Cleared before use so a later Show without a callback cannot run this one again.
        Action callback = onLoggedIn;
        onLoggedIn = null;

        if (result == Result.Succeeded && callback != null)
        {
            callback();
        }

        if (PromptComplete != null)
        {
            PromptComplete(result);
        }
    }
}
