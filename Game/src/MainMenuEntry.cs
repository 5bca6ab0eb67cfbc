/*
 * Drives one main-menu row of a given EntryType. Its title comes from localization, and its status
 * icon, count and amount are refreshed by UpdateDisplay, which MainMenuScreen calls on every
 * online-state change. Inbox entries also listen to the inbox's static count event while they
 * exist. ViewButtonPressed sends the player to the screen or popup that matches the type.
 */
using UnityEngine;

public class MainMenuEntry : MonoBehaviour {
	public enum EntryType {
		Inbox,
		Rank,
		TableWins,
		Challenges,
		HowToPlay,
		Settings,
		Help,
		About
	}

	public EntryType entryType;

	public UISprite statusIcon;
	public UILabel statusNumber;
	public UILabel title;
	public UILabel amount;
	public UIButton button;

	public UISprite buttonBkg;
	public UILabel buttonText;
	/// <summary>
	/// These are captured in Awake so UpdateDisplay can restore them after an entry has been grayed
	/// out.
	/// </summary>
	private Color defaultTitleColor;
	private Color defaultButtonColor;
	private Color defaultButtonTextColor;
	/// <summary>
	/// This is half-bright gray at half opacity.
	/// </summary>
	private Color grayedOut = new Color(.5f, .5f, .5f, .5f);

	private void Awake() {
		defaultTitleColor = title.color;
		if (buttonBkg != null) {
			defaultButtonColor = buttonBkg.color; 
		}
		if (buttonText != null) {
			defaultButtonTextColor = buttonText.color; 
		}
		
		if(entryType == EntryType.Inbox) {
			// The handler is added to a static event and is removed again in OnDestroy.
			InboxScreen.MessageCountChanged += OnMessageCountChanged;
		}

		switch(entryType) {
			case EntryType.Challenges:
				title.text = Localization.Get("1041");
				break;
			case EntryType.HowToPlay:
				title.text = Localization.Get("1097");
				break;
			case EntryType.Inbox:
				title.text = Localization.Get("540");
				break;
			case EntryType.Rank:
				title.text = Localization.Get("541");
				break;
			case EntryType.TableWins:
				title.text = Localization.Get("542");
				break;
			case EntryType.Settings:
				title.text = Localization.Get("1130");
				break;
			default:
				title.text = "Add case for " + entryType.ToString();
				break;
		}
	}

	private void OnMessageCountChanged() {
		// This updates only the text. Whether the number is visible is still decided by
		// UpdateDisplay.
		statusNumber.text = InboxScreen.UnreadMessageCount.ToString();
	}

	private void OnDestroy() {
		if(entryType == EntryType.Inbox) {
			InboxScreen.MessageCountChanged -= OnMessageCountChanged;
		}
	}

	/// <summary>
	/// Every field is first reset to its default and then set again for the type, so the result
	/// does not depend on the previous state. Only Inbox and Rank react to connection status.
	/// </summary>
	public void UpdateDisplay() {
		bool isOnline = UserData.ServerConnectionEstablished;
		bool facebookInitialized = SocialMediaManager.FacebookHasBeenInitialized;
		bool showStatusConditions = (entryType == EntryType.Inbox) || (entryType == EntryType.Rank);

		statusIcon.enabled = false;
		statusNumber.enabled = false;
		amount.enabled = false;
		button.enabled = true;
		title.color = defaultTitleColor;

		if(buttonBkg != null) {
			buttonBkg.color = defaultButtonColor;
		}

		if(buttonText != null) {
			buttonText.color = defaultButtonTextColor;
		}

		if(entryType == EntryType.TableWins) {
			int tableWins = UserData.GetTotalTablePlacings();
			amount.enabled = true;
			// Singular and plural keys: 1 uses key 543, and 3 uses key 544.
			amount.text = tableWins.ToString() + (tableWins == 1 ? " " + Localization.Get("543") : " " + Localization.Get("544"));
		}

		// Three cases for Inbox and Rank: online with social login initialized shows counts;
		// online without it grays the whole row and shows FacebookDot; offline shows ErrorDot and
		// grays only the button.
		if(showStatusConditions && isOnline && facebookInitialized) {
			if(entryType == EntryType.Inbox && InboxScreen.UnreadMessageCount > 0) {
				statusIcon.enabled = true;
				statusNumber.enabled = true;
				statusIcon.spriteName = "NotificationDot";
				statusNumber.text = InboxScreen.UnreadMessageCount.ToString();
			}
			
			if(entryType == EntryType.Rank) {
				amount.enabled = true;
				// A rank of 0 or below is shown as "#?".
				amount.text = "#" + (UserData.LeaderboardRank > 0 ? UserData.LeaderboardRank.ToString() : "?");
			}
		} else if(showStatusConditions && isOnline && !facebookInitialized) {
			statusIcon.enabled = true;
			statusIcon.spriteName = "FacebookDot";
			button.enabled = false;
			title.color = grayedOut;
			// Inbox and Rank entries therefore need buttonBkg and buttonText assigned.
			buttonBkg.color = grayedOut;
			buttonText.color = grayedOut;
		} else if(showStatusConditions && !isOnline) {
			statusIcon.enabled = true;
			statusIcon.spriteName = "ErrorDot";
			button.enabled = false;
			buttonBkg.color = grayedOut;
			buttonText.color = grayedOut;
		}
		
		if(entryType == EntryType.Challenges) {
			amount.enabled = true;
			int numFinished = 0;
			int numTotal = 0;

			amount.text = numFinished.ToString() + " / " + numTotal.ToString() + " " + Localization.Get("441");
		}

	}

	public void ViewButtonPressed() {
		switch(entryType) {
			case EntryType.Inbox:
				ScreenManager.GoToScreen (GameScreenType.Inbox);
				break;
			case EntryType.Rank:
				ScreenManager.GoToScreen (GameScreenType.Leaderboard);
				break;
			case EntryType.TableWins:
				// The award screen reads this static filter, so it must be set before switching
				// screens.
				AwardScreen.Filter = AwardScreen.AwardTypes.Table;
				ScreenManager.GoToScreen (GameScreenType.Award);
				break;
			case EntryType.Challenges:
				AwardScreen.Filter = AwardScreen.AwardTypes.Challenge;
				ScreenManager.GoToScreen (GameScreenType.Award);
				break;
			case EntryType.HowToPlay:
				HowToPlayPopup.Activate();
				break;
			case EntryType.Settings:
				ScreenManager.GoToScreen (GameScreenType.Settings);
				break;
			case EntryType.Help:
				HowToPlayPopup.Activate();
				break;
			case EntryType.About:
				ScreenManager.GoToScreen (GameScreenType.About);
				break;
			default:
				Debug.LogError("Unhandled entry type.");
				break;
		}
		
	}
	
}
