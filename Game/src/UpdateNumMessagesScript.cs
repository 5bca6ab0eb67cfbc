/*
 * Keeps inbox total and unread count labels in step with InboxScreen. Awake hides everything,
 * fills the counts at once for online players, and subscribes to count and profile change events.
 * OnDestroy unsubscribes. A profile change hides the labels until the next count event, and each
 * serialized reference may be left unassigned.
 */
using UnityEngine;

public class UpdateNumMessagesScript : MonoBehaviour
{
	[SerializeField]
	private UILabel numTotalLabel;

	[SerializeField]
	private UILabel numUnreadLabel;

	[SerializeField]
	private UISprite UnreadAlertBackground;

	private void Awake()
	{
		DisableUnreadCount();

		// Players who aren't online get no initial count and wait for the first
		// MessageCountChanged event.
		if (UserData.IsOnlinePlayer)
		{
			MessageCountChanged();
		}

		InboxScreen.MessageCountChanged += this.MessageCountChanged;
		UserData.ProfileChanged += ProfileChangedHandler;
	}


	/// <summary>
	/// The events are static, so without this a destroyed component would still be called.
	/// </summary>
	private void OnDestroy()
	{
		InboxScreen.MessageCountChanged -= this.MessageCountChanged;
		UserData.ProfileChanged -= ProfileChangedHandler;
	}


	private void DisableUnreadCount()
	{
		if (numTotalLabel != null)
			numTotalLabel.enabled = false;

		if (numUnreadLabel != null)
			numUnreadLabel.enabled = false;

		if (UnreadAlertBackground != null)
			UnreadAlertBackground.enabled = false;
	}


	private void ProfileChangedHandler()
	{
		DisableUnreadCount();
	}

	/// <summary>
	/// A count of zero or less hides its label, and the alert background follows the unread label.
	/// Example: total 5 and unread 0 shows "5" while the unread label and background stay hidden.
	/// </summary>
	private void MessageCountChanged()
	{
		if (numTotalLabel != null)
		{
			numTotalLabel.text = InboxScreen.TotalMessageCount.ToString();
			numTotalLabel.enabled = true;
			if (InboxScreen.TotalMessageCount <= 0)
			{
				numTotalLabel.enabled = false;
			}
		}

		if (numUnreadLabel != null)
		{
			if (UnreadAlertBackground != null)
				UnreadAlertBackground.enabled = true;

			numUnreadLabel.text = InboxScreen.UnreadMessageCount.ToString();
			numUnreadLabel.enabled = true;
			if (InboxScreen.UnreadMessageCount <= 0)
			{
				numUnreadLabel.enabled = false;
				if (UnreadAlertBackground != null)
					UnreadAlertBackground.enabled = false;
			}
		}
	}
}
