/*
 * One row of the notifications screen. Each InitializeAs method calls Init, which resets the read
 * marker, age label and request button. The method then fills the description, detail and icon and
 * records noteType together with the table or request the note refers to. Selected later acts on
 * those fields: table notes make their table current and open the table details screen, and friend
 * request notes send a grant command whose reply updates the local request record, the button and
 * the saved user data. Grant-request and debugging notes only display.
 */
using UnityEngine;
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using BradaNo.SwapDrop.Web.Contracts;

public class Notification : MonoBehaviour
{
    public UISprite icon;
    public UISprite background;
    public UILabel descriptionLabel;
    public UILabel detailLabel;
    public UIGrid ageObjectsGrid;
    public UILabel dateLabel;
    public GameObject isNewIndicator;
    public UILabel friendRequestLabel;
    public UIButton friendRequestButton;
    public GameObject friendRequestButtonObject;

    /// <summary>
    /// Set by every initializer and read by Selected to pick the action.
    /// </summary>
    private NotificationParser.NotificationTypes noteType;
    /// <summary>
    /// Table the note opens; only the table initializers set it.
    /// </summary>
    private PokerTableResponse noteTable;
    private FacebookUser otherUser;
    private bool isRead;
    /// <summary>
    /// Id of the received request, sent back by GrantFriendRequest.
    /// </summary>
    private int requestId;

	public void InitializeAsReminderNote(bool read, DateTime date, PokerTableResponse table)
	{
	    Init(read, date);

        descriptionLabel.text = string.Format(Localization.Get("306"), table.Name);
        detailLabel.text = table.Name;
        // Shares TableAboutToDie with InitializeAsTableAboutToDieNote, so both open the table when
        // selected; only the text key differs.
        noteType = NotificationParser.NotificationTypes.TableAboutToDie;
        noteTable = table;
        icon.spriteName = "Button_OptionsTableEndsSoon";
	}

    public void InitializeAsDebuggingNote(bool read, DateTime date, string msg)
    {
        Init(read, date);

        descriptionLabel.text = msg;
        detailLabel.text = "This note is purely for debugging purposes.";
        // No case in Selected handles this type, so selecting the note does nothing.
        noteType = NotificationParser.NotificationTypes.DebuggingNote;
        icon.spriteName = "Button_OptionsNudged";
    }

    public void InitializeAsTableInviteNote(bool read, DateTime date, PokerTableResponse table, string facebookId)
    {
        Init(read, date);

		var otherUserName = string.Format(Localization.Get("307"), GetOtherUserName(facebookId), table.Name);
        descriptionLabel.text = otherUserName;
        detailLabel.text = table.Name;
        noteType = NotificationParser.NotificationTypes.TableInvitation;
        noteTable = table;
        icon.spriteName = "Button_OptionsNudged";
    }

    public void InitializeAsUserBeatScoreNote(bool read, DateTime date, PokerTableResponse table, string facebookId)
    {
        Init(read, date);

        descriptionLabel.text = string.Format(Localization.Get("308"), GetOtherUserName(facebookId), table.Name);
        detailLabel.text = table.Name;
        noteType = NotificationParser.NotificationTypes.UserScoreWasBeat;
        noteTable = table;
        icon.spriteName = "Button_OptionsBeatScore";

        
    }

    /// <summary>
    /// Initialize a note that was once a nudge on a table.
    /// </summary>
    public void InitializeAsUserNudgedNote(bool read, DateTime date, PokerTableResponse table, string facebookId)
    {
        Init(read, date);

        descriptionLabel.text = string.Format(Localization.Get("309"), GetOtherUserName(facebookId), table.Name);
        detailLabel.text = table.Name;
        noteType = NotificationParser.NotificationTypes.UserNudged;
        noteTable = table;
        icon.spriteName = "Button_OptionsNudge";
    }

    public void InitializeAsTableAboutToDieNote(bool read, DateTime date, PokerTableResponse table)
    {
        Init(read, date);

        descriptionLabel.text = string.Format(Localization.Get("378"), table.Name);
        detailLabel.text = table.Name;
        noteType = NotificationParser.NotificationTypes.TableAboutToDie;
        noteTable = table;
        icon.spriteName = "Button_OptionsTableEndsSoon";
    }

    public void InitializeAsFriendRequestNote(bool read, DateTime date, string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        Init(read, date);
        // Init must run before the button and age-row code below, because it hides the button and
        // shows the age row, and this method reverses both.
        this.requestId = requestId; //this request should still be pending (not granted, presumably:)

        // On a cache miss, TryGetValue leaves otherUser null and the name falls back to the
        // generic one keyed 315.
        SocialMediaManager.FacebookUserCache.TryGetValue(facebookId, out otherUser);
        noteType = NotificationParser.NotificationTypes.FriendRequest;

        // Request types other than Powerup and Lives leave the description, detail and icon as
        // they were.
        if (requestType == FriendRequestData.RequestTypes.Powerup)
        {
            descriptionLabel.text = string.Format(Localization.Get("310"), GetOtherUserName(otherUser));
            detailLabel.text = string.Empty;
            // The item id is cast to a powerup type; if no powerup matches, the icon is unchanged
            // and the detail stays empty.
            Powerup powerup = PowerupManager.GetPowerup((PowerupType)itemId);
            if (powerup != null)
            {
                icon.spriteName = powerup.SpriteName;
                detailLabel.text = powerup.Title;
            }
        }
        else if (requestType == FriendRequestData.RequestTypes.Lives)
        {
            descriptionLabel.text = string.Format(Localization.Get("799"), GetOtherUserName(otherUser));
            detailLabel.text = string.Empty;
            icon.spriteName = "Button_OptionsGiftRequest";
        }

        ageObjectsGrid.gameObject.SetActive(false);

        var fbFriendRequestData = UserData.GetReceivedFriendRequest(facebookId, requestId, requestType, itemId);
        friendRequestButtonObject.SetActive(true);
        // Only a Sent or Seen request gets a live button labelled with key 801; any other state
        // shows key 312 with the button and its sprite off.
        if (fbFriendRequestData.state == FriendRequestData.RequestStates.Sent ||
            fbFriendRequestData.state == FriendRequestData.RequestStates.Seen)
        {
            friendRequestLabel.text = Localization.Get("801");
            friendRequestButton.enabled = true;
            friendRequestButtonObject.GetComponent<UISprite>().enabled = true;
        }
        else
        {
            friendRequestLabel.text = Localization.Get("312");
            friendRequestButton.enabled = false;
            friendRequestButtonObject.GetComponent<UISprite>().enabled = false;
        }
    }
    
    public void InitializeAsGrantFriendRequestNote(bool read, DateTime date, string facebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
    {
        // Init does not touch requestId, otherUser or noteType, so setting them before Init gives
        // the same result.
        this.requestId = requestId; //this request should still be pending (not granted, presumably:)

        //get the facebookuser (if they have played before)
        SocialMediaManager.FacebookUserCache.TryGetValue(facebookId, out otherUser);
        //for the note description
        noteType = NotificationParser.NotificationTypes.GrantFriendRequest;

        Init(read, date);

        if (requestType == FriendRequestData.RequestTypes.Powerup)
        {
            descriptionLabel.text = string.Format(Localization.Get("311"), GetOtherUserName(otherUser));
            detailLabel.text = string.Empty;
            Powerup powerup = PowerupManager.GetPowerup((PowerupType)itemId);
            if (powerup != null)
            {
                icon.spriteName = powerup.SpriteName;
                detailLabel.text = powerup.Title;
            }
        }
        else if (requestType == FriendRequestData.RequestTypes.Lives)
        {
            descriptionLabel.text = string.Format(Localization.Get("800"), GetOtherUserName(otherUser));
            detailLabel.text = string.Empty;
            icon.spriteName = "Button_OptionsGiftRequest";
        }
    }

    public void Selected()
    {
        // Table types make the stored table current and then open the table details screen.
        // FriendRequest sends a grant. Every other type, including GrantFriendRequest and
        // DebuggingNote, does nothing.
        switch (noteType)
        {
            case NotificationParser.NotificationTypes.TableInvitation:
            case NotificationParser.NotificationTypes.RandomTableInvite:
            case NotificationParser.NotificationTypes.TableAboutToDie:
            case NotificationParser.NotificationTypes.UserScoreWasBeat:
            case NotificationParser.NotificationTypes.TableInviteAccepted:
            case NotificationParser.NotificationTypes.UserNudged:
                GameManager.CurrentTable = noteTable;
                ScreenManager.GoToScreen(GameScreenType.TableDetails, true);
                break;            
            case NotificationParser.NotificationTypes.FriendRequest:
                GrantFriendRequest();
                break;
            default:
                break;
        }
    }

    private void GrantFriendRequest()
    {
        //if we've got it, we can request it
        UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

        // Sends the local user's id and name with the request id recorded when the note was built.
        GrantFriendRequestCommand request = new GrantFriendRequestCommand();
        request.fromUserId = UserData.UserID;
        request.name = UserData.Name;
        request.requestId = requestId;

        WebServiceManager.ExecuteCommand<GrantFriendRequestResponse>(request
            , (GrantFriendRequestResponse response) =>
            {
                UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
                // A reply without a request is shown as the item having already been granted by
                // someone else, and local data and the button stay unchanged.
                if (response.request != null)
                {
                    AnalyticsManager.LogFriendRequestGranted(response.request.requestType);

                    // Powerup grants and every other request type get different popup texts.
                    if (response.request.requestType == FriendRequestData.RequestTypes.Powerup)
                    {
                        MessagePopup.Activate( Localization.Get("796") //"Request Sent"
                                             , Localization.Get("810") //"You have granted your friend a power up request."
                                             , 0
                                             , null
                                             , string.Empty
                                             , string.Empty);
                    }
                    else
                    {
                        MessagePopup.Activate(Localization.Get("796") //"Request Sent"
                                             , Localization.Get("797") //"You have granted your friend an item request."
                                             , 0
                                             , null
                                             , string.Empty
                                             , string.Empty);
                    }

                    //update the grant request locally
                    UserData.UpdateReceivedFriendRequests(response.request);

                    friendRequestLabel.text = Localization.Get("312");
                    // The button and its sprite are turned off here, as in the already-granted
                    // branch when the note is built.
                    friendRequestButton.enabled = false;
                    friendRequestButtonObject.GetComponent<UISprite>().enabled = false;

	                UserData.SaveUserData(true);
                }
                else
                {
                    MessagePopup.Activate(Localization.Get("796") //"Request Sent"
                                         , Localization.Get("798") //"Your friend has already been granted this item by another player."
                                         , 0
                                         , null
                                         , string.Empty
                                         , string.Empty);
                }
            }
            , (string failMessage) =>
            {
                // On a web failure only a warning is logged and the loading screen removed; the
                // button keeps its previous state.
                Debug.LogWarning("Notification::GrantFriendRequest - Couldn't grant friend request, web error: " + failMessage);
                UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
            }
            , showErrorMessageIfFail: true);
    }

    private string GetTimeSinceReceivedString(DateTime receivedDate)
    {
        // DateTime subtraction ignores the Kind of either value, so date must already be UTC for
        // the age to be right. A future date gives negative totals and falls through to "0s ago".
        var timeSince = DateTime.UtcNow - receivedDate;
        // Each unit is floored separately and the largest nonzero one is printed: 3 h 20 min gives
        // hours 3 and "3h ago". Seconds are always converted, so an age over int.MaxValue seconds
        // (about 68 years) makes Convert.ToInt32 throw OverflowException.
        var days = Convert.ToInt32(Math.Floor(timeSince.TotalDays));
        var hours = Convert.ToInt32(Math.Floor(timeSince.TotalHours));
        var minutes = Convert.ToInt32(Math.Floor(timeSince.TotalMinutes));
        var seconds = Convert.ToInt32(Math.Floor(timeSince.TotalSeconds));

        var returnString = string.Empty;
        // Weeks start only after more than 7 whole days: 7 days prints "7d ago", and 10 days
        // prints 10 / 7, "1w ago".
        if (days > 7)
        {
            returnString += (days / 7) + "w ago";
        }
        else if (days > 0)
        {
            returnString += days + "d ago";
        }
        else if (hours > 0)
        {
            returnString += hours + "h ago";
        }
        else if (minutes > 0)
        {
            returnString += minutes + "m ago";
        }
        else if (seconds > 0)
        {
            returnString += seconds + "s ago";
        }
        else
        {
            returnString += "0s ago";
        }

        return returnString;

    }

    /// <summary>
    /// Common setup used by all initializers of this class.
    /// </summary>
    private void Init(bool read, DateTime date)
    {
        isRead = read;
        // Every note starts with the button hidden and the age row shown; only the friend request
        // initializer changes this afterwards.
        friendRequestButtonObject.SetActive(false);

        isNewIndicator.SetActive(!isRead);

        ageObjectsGrid.gameObject.SetActive(true);
        // Reposition lays out the grid's children again now that it is active.
        ageObjectsGrid.Reposition();

        dateLabel.text = GetTimeSinceReceivedString(date);
    }

    private string GetOtherUserName(PokerTableUserResponse other)
    {
        // Falls back to the string keyed 315 when other is null; otherwise it prefers the cached
        // Facebook first name, then a non-empty alias.
        var rvl = Localization.Get("315");
        if (other == null) return rvl; //"A Friend"
        if (SocialMediaManager.FacebookHasBeenInitialized
            && SocialMediaManager.FacebookUserCache.ContainsKey(other.FacebookId))
        {
            rvl = SocialMediaManager.FacebookUserCache[other.FacebookId].FirstName;
        }
        else if (!string.IsNullOrEmpty(other.Alias))
        {
            rvl = other.Alias;
        }
        return rvl;
    }

    private string GetOtherUserName(FacebookUser other)
    {
        if (other == null)
            return Localization.Get("315"); //"A Friend"

        return other.FirstName;
    }

    private string GetOtherUserName(string facebookId)
    {
        var rvl = Localization.Get("315");
        // The cache is consulted only once Facebook is initialised; otherwise, or when the id is
        // missing, the string keyed 315 is returned.
        if (SocialMediaManager.FacebookHasBeenInitialized 
            && SocialMediaManager.FacebookUserCache.ContainsKey(facebookId))
        {
            rvl = SocialMediaManager.FacebookUserCache[facebookId].FirstName;
        }
        return rvl;
    }
}
