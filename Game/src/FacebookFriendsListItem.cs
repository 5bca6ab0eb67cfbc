/*
 * One pooled row of the friends list. Initialize binds a Facebook user and sets the name, tick and
 * lock look, and a click reports the user and the checkbox value through the static
 * FBFriendToggled event. The list owns the Next and Prev links that chain rows together. The
 * profile picture is cleared when the row is disabled and reloaded when it is enabled again with a
 * bound user.
 */
using System;
using UnityEngine;

public class FacebookFriendsListItem : MonoBehaviour
{
    public FacebookUser fbFriend;
    public UISprite background;
    public UILabel namelabel;
    public UILabel secondaryLabel;
    public ProfilePicture profilePicture;
    public UIToggle checkbox;
    public UISprite checkBoxSprite;
    public BoxCollider collider;

    #region Attributes
    /// <summary>
    /// Static, so one subscription hears clicks from every row instance.
    /// </summary>
    public static event Action<FacebookUser, bool> FBFriendToggled;

    public GameObject cachedGameObject { get; private set; }
    public FacebookFriendsListItem Next { get; set; }
    public FacebookFriendsListItem Prev { get; set; }
    #endregion Attributes

    #region MonoBehaviour
    private void Awake()
    {
        checkbox.startsActive = false;
        cachedGameObject = gameObject;
    }

    private void OnEnable()
    {
        // Nothing loads until Initialize has bound a user.
        if (fbFriend != null)
            LoadProfilePicture();
    }

    private void OnDisable()
    {
        profilePicture.ClearProfilePicture();
    }
    #endregion MonoBehaviour

    #region Event Handlers
    private void OnClick()
    {
        if (FBFriendToggled != null)
            FBFriendToggled(fbFriend, checkbox.value);
    }
    #endregion Event Handlers

    #region Public Methods
    public void Initialize(FacebookUser fbUser, bool isChecked, bool isLocked, bool isTableInvite)
    {
        cachedGameObject.SetActive(true);
        fbFriend = fbUser;
        namelabel.text = fbUser.FullName;
        checkbox.value = isChecked;

        // A locked row is forced to ticked and its collider is turned off so it gets no clicks;
        // unlocked rows restore the collider and colour because rows are reused for other friends.
        if (isLocked)
        {
            checkbox.value = true;
            collider.enabled = false;
            background.color = Color.grey;
            if (secondaryLabel != null)
                secondaryLabel.text = isTableInvite ? Localization.Get("439") : string.Empty; //"Already Invited"
        }
        else
        {
            collider.enabled = true;
            background.color = Color.white;
            if (secondaryLabel != null)
                secondaryLabel.text = isTableInvite ? Localization.Get("440") : string.Empty; //"Invite to Challenge"
        }
    }
    public void ClearProfilePicture()
    {
        profilePicture.ClearProfilePicture();
    }
    public void LoadProfilePicture()
    {
        profilePicture.SetFBUserPicture(fbFriend);
    }
    #endregion Public Methods

    #region Private Methods
    private void InviteCancelled()
    {
        // Forces the tick off, then reports the user as deselected.
        checkbox.value = false;

        if (FBFriendToggled != null)
            FBFriendToggled(fbFriend, checkbox.value);
    }
    #endregion Private Methods
}
