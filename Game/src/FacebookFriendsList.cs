/*
 * Shows the player's Facebook friends as a scrolling, selectable list that reuses a small fixed
 * pool of row items instead of creating one row per friend. Initialize builds an all-friends list
 * and a has-played list. SetFilter then sorts one of them by first name into friendsToUse and lays
 * the pool out downward from gridStart. The rows are chained through their Next and Prev links;
 * while the list is longer than the view, Update moves the row that has drifted out at one end to
 * the other end and refills it. selectedFriends is fed by the rows' static toggle event and is
 * kept when the filter changes, because each row's tick is rebuilt from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;

public class FacebookFriendsList : MonoBehaviour
{
    /// <summary>
    /// Height of one row in panel units; row positions, the scroll threshold and the scrollable
    /// check are all measured in it.
    /// </summary>
    public float cellHeight = 88f;

    public FastScroll fastScroll;
    public UIPanel panel;
    public UIScrollView scrollView;
    public FriendsListUsage usage;
    /// <summary>
    /// Pooled rows; their count caps how many rows exist at once, and the first one's scene
    /// position becomes gridStart.
    /// </summary>
    public FacebookFriendsListItem[] friendItems;

    /// <summary>
    /// Friends currently ticked; the toggle handler adds and removes them, and only OnDisable
    /// empties the whole list.
    /// </summary>
    private List<FacebookUser> selectedFriends = new List<FacebookUser>();
    private List<FacebookUser> unfilteredFriends;
    private List<FacebookUser> filteredFriends;
    /// <summary>
    /// Sorted copy currently displayed; the friend indices used by scrolling and FastScroll point
    /// into it.
    /// </summary>
    private List<FacebookUser> friendsToUse;
    private FriendsListFilter currentFilter;
    /// <summary>
    /// Index in friendsToUse of the friend in firstItem; ScrollUp and ScrollDown shift it and
    /// endFriendIndex together, so their difference stays fixed.
    /// </summary>
    private int startFriendIndex;
    private int endFriendIndex;
    /// <summary>
    /// Head and tail of the Next/Prev chain through the pool; the head is the topmost row.
    /// </summary>
    private FacebookFriendsListItem firstItem;
    private FacebookFriendsListItem lastItem;
    /// <summary>
    /// Local position of the top row slot; Awake replaces this default with the first pooled row's
    /// position.
    /// </summary>
    private Vector3 gridStart = new Vector3(0, 250, 0);

    public event Action SelectedFriendsChanged;

    public List<string> SelectedFriends
    {
        // Builds a new list of ids on each read, so callers can change it without touching the
        // selection.
        get { return selectedFriends.Select(f => f.Id).ToList(); }
    }

    public int NumSelectedFriends { get { return selectedFriends.Count; } }
    private bool isCreatingNewTable { get { return GameManager.CurrentTable == null; } }
    private float PanelY { get { return panel.cachedTransform.localPosition.y; } }

    /// <summary>
    /// Whole rows that fit are counted with truncation: a 440-high panel with 88-high cells fits 5,
    /// so 6 or more friends can scroll.
    /// </summary>
    private bool CanScroll
    {
        get
        {
            return friendsToUse.Count > (int)(panel.height / cellHeight);
        }
    }

    /// <summary>
    /// How far a row may drift past the view edge before it is recycled; Awake sets it.
    /// </summary>
    private float ScrollThreshold { get; set; }

    private void Awake()
    {
        // The layout origin comes from the first pooled row as placed in the scene, so friendItems
        // needs at least one entry.
        gridStart = friendItems[0].gameObject.transform.localPosition;

        float visibleItems = panel.height / cellHeight;
        float bufferItems = friendItems.Length - visibleItems;

        // Half the spare rows' height: with a 440-high panel, 88-high cells and 9 pooled rows, 5
        // are visible, 4 are spare and the threshold is 2 × 88 = 176.
        ScrollThreshold = (bufferItems / 2) * cellHeight;
    }


    private void OnEnable()
    {
        // The event is static and raised by every row, so the handler is attached only while
        // enabled and removed in OnDisable.
        FacebookFriendsListItem.FBFriendToggled += FBFriendToggledHandler;

        // When a new table is being created, the local player's own Facebook user starts out
        // selected; OnDisable clears the selection, so each enable adds it once.
        if (usage == FriendsListUsage.CreateNewTable
            && isCreatingNewTable)
        {
            selectedFriends.Add(UserData.FacebookData);
        }
    }

    private void Update()
    {
        if (!CanScroll)
            return;

        // Half the clipped height turns row positions into distances past the top and bottom edges
        // of the view.
        var cursorOffset = panel.finalClipRegion.w / 2;
        var priorBoundary = firstItem.cachedGameObject.transform.localPosition.y
                          + panel.gameObject.transform.localPosition.y
                          - cursorOffset;
        var latterBoundary = lastItem.cachedGameObject.transform.localPosition.y
                           + panel.gameObject.transform.localPosition.y
                           + cursorOffset;

        // At most one row moves per frame. The head is recycled once it is ScrollThreshold past
        // the top and a later friend exists. The tail is recycled once it is ScrollThreshold plus
        // 5 past the bottom and an earlier friend exists.
        if (priorBoundary >= ScrollThreshold
            && endFriendIndex + 1 < friendsToUse.Count)
        {
            ScrollUp();
        }
        else if (latterBoundary < -(ScrollThreshold + 5f)
            && startFriendIndex - 1 >= 0)
        {
            ScrollDown();
        }
    }

    private void OnDisable()
    {
        FacebookFriendsListItem.FBFriendToggled -= FBFriendToggledHandler;
        // ClearList hides every row and drops friendsToUse; with enabled left false, the button
        // handlers ignore clicks.
        ClearList();
        selectedFriends.Clear();
        this.enabled = false;
    }

    /// <summary>
    /// Builds the full and players-only friend lists and enables the list.
    /// </summary>
    public void Initialize(List<string> excludeTheseFriends = null)
    {
        // Excluded ids are left out of both lists; the has-played list keeps only users whose
        // HasPlayed is true.
        if (excludeTheseFriends != null)
        {
            unfilteredFriends = SocialMediaManager.FriendsList.Where(fbUser => !excludeTheseFriends.Contains(fbUser.Id)).ToList();
            filteredFriends = SocialMediaManager.FriendsList.Where(fbUser => fbUser.HasPlayed && !excludeTheseFriends.Contains(fbUser.Id)).ToList();
        }
        else
        {
            unfilteredFriends = SocialMediaManager.FriendsList.ToList();
            filteredFriends = SocialMediaManager.FriendsList.Where(fbUser => fbUser.HasPlayed).ToList();
        }

        // Only builds the lists and enables the component; no rows show until SetFilter populates
        // them.
        enabled = true;
    }

    public void SetFilter(FriendsListFilter filter)
    {
        // Stored so that AddNewUsers can rebuild with the same filter.
        currentFilter = filter;
        switch (filter)
        {
            case FriendsListFilter.All:
                PopulateList(unfilteredFriends);
                break;
            case FriendsListFilter.PlayersOnly:
                PopulateList(filteredFriends);
                break;
        }
    }

    public void AddNewUsers(List<FacebookUser> newUsersToShow, bool autoSelectNewUsers)
    {
        // Keeps the filter in use by reading the one last set, since PopulateList keeps a
        // sorted copy rather than the list itself.
        var prevFilter = currentFilter;
        var addedUser = false;

        // Each new user goes into both lists, whatever its HasPlayed value, unless that list
        // already contains it.
        for (var i = 0; i < newUsersToShow.Count; i++)
        {
            if (!unfilteredFriends.Contains(newUsersToShow[i]))
                unfilteredFriends.Add(newUsersToShow[i]);

            if (!filteredFriends.Contains(newUsersToShow[i]))
                filteredFriends.Add(newUsersToShow[i]);

            // Auto-selected users appear ticked once SetFilter rebuilds the rows below, since
            // InitFriendItem reads selectedFriends.
            if (autoSelectNewUsers && !selectedFriends.Contains(newUsersToShow[i]))
            {
                selectedFriends.Add(newUsersToShow[i]);
                addedUser = true;
            }
        }

        // Raised once after the loop, and only if at least one user was newly selected.
        if (addedUser && SelectedFriendsChanged != null)
            SelectedFriendsChanged();

        SetFilter(prevFilter);
    }

    public void DeactivateFastScroller()
    {
        if (fastScroll != null)
        {
            fastScroll.gameObject.SetActive(false);
        }
    }

    public void FastScroll(int targetFriendIndex)
    {
        if (friendsToUse.Count <= 0)
        {
            if (fastScroll != null)
                fastScroll.gameObject.SetActive(false);

            return;
        }

        scrollView.ResetPosition();
        // Window size is the chain length. The window is first set so that the target is its first
        // entry, then slid back if it runs past the end. Example: 20 friends, 9 rows and target 15
        // give 15..23, which is shifted by 4 to 11..19.
        var centerItemOffet = endFriendIndex - startFriendIndex + 1;
        endFriendIndex = targetFriendIndex + centerItemOffet - 1;
        startFriendIndex = endFriendIndex - centerItemOffet + 1;

        if (startFriendIndex < 0)
        {
            var offsetAmount = Mathf.Abs(startFriendIndex);
            startFriendIndex += offsetAmount;
            endFriendIndex += offsetAmount;
        }
        else if (endFriendIndex >= friendsToUse.Count)
        {
            var offsetAmount = endFriendIndex - friendsToUse.Count + 1;
            startFriendIndex -= offsetAmount;
            endFriendIndex -= offsetAmount;
        }

        var tempFriendIndex = startFriendIndex;
        var listIndex = 0;
        // Puts the target's row exactly on gridStart: in the example the target is 4 entries into
        // the window, so the first row starts 4 × cellHeight above gridStart.
        var newOffset = gridStart + new Vector3(0f, (targetFriendIndex - startFriendIndex) * cellHeight, 0f);

        var iEnum = firstItem;
        // Walks the chain from its head, giving rows consecutive friends from startFriendIndex and
        // stacking them one cell apart downward.
        while (iEnum != null)
        {
            InitFriendItem(friendsToUse[tempFriendIndex], iEnum, tempFriendIndex);
            iEnum.cachedGameObject.transform.localPosition = newOffset - ((float)listIndex * new Vector3(0f, cellHeight, 0f));
            iEnum = iEnum.Next;
            tempFriendIndex++;
            listIndex++;
        }

        scrollView.ResetPosition();
    }

    //Scroll DOWN, because you're actually scrolling UP through the list in actuality 
    private void ScrollUp()
    {
        var tempFirst = firstItem;
        var tempLast = lastItem;

        // Moves the head to one cell below the tail before relinking, while tempLast still names
        // the old tail.
        tempFirst.gameObject.transform.localPosition = tempLast.gameObject.transform.localPosition
                                                     - new Vector3(0f, cellHeight, 0f);

        startFriendIndex++;
        endFriendIndex++;
        // The indices move first so that the recycled row gets the friend just past the old end.
        InitFriendItem(friendsToUse[endFriendIndex], tempFirst, endFriendIndex);

        //pop off first, append to end of LL
        if (tempFirst.Next != null)
        {
            firstItem = tempFirst.Next;
            tempFirst.Next.Prev = null;
            tempFirst.Next = null;
        }

        tempFirst.Prev = tempLast;
        tempLast.Next = tempFirst;

        lastItem = tempFirst;

        scrollView.UpdateScrollbars(true);
    }

    private void ScrollDown()
    {
        var tempFirst = firstItem;
        var tempLast = lastItem;

        // Mirrors ScrollUp: the tail goes one cell above the head.
        tempLast.gameObject.transform.localPosition = tempFirst.gameObject.transform.localPosition
                                                    + new Vector3(0f, cellHeight, 0f);

        startFriendIndex--;
        endFriendIndex--;
        // The indices move first so that the recycled row gets the friend just before the old
        // start.
        InitFriendItem(friendsToUse[startFriendIndex], tempLast, startFriendIndex);

        //remove the last and move it to the front
        if (tempLast.Prev != null)
        {
            lastItem = tempLast.Prev;
            tempLast.Prev.Next = null;
            tempLast.Prev = null;
        }

        tempLast.Next = tempFirst;
        tempFirst.Prev = tempLast;

        firstItem = tempLast;

        scrollView.UpdateScrollbars(true);
    }

    private void InitFriendItem(FacebookUser fbUser, FacebookFriendsListItem item, int index)
    {
        // A row is locked only when an existing table is being edited (CreateNewTable usage with a
        // current table) and the friend's id is already among that table's users.
        var isLocked = usage == FriendsListUsage.CreateNewTable 
                       && !isCreatingNewTable
                       && GameManager.CurrentTable.Users.Any(user => user.FacebookId == fbUser.Id);
        var isChecked = selectedFriends.Contains(fbUser);

        item.Initialize(fbUser, isChecked, isLocked, usage == FriendsListUsage.InviteUsersToTable);
        item.LoadProfilePicture();

        // Zero padding to eight digits makes the names sort as text in index order; index 42 gives
        // FriendItem_00000042.
        item.gameObject.name = "FriendItem_" + string.Format("{0:D8}", index);
    }

    private void PopulateList(List<FacebookUser> usersToShow)
    {
        ClearList();

        friendsToUse = usersToShow;

        // An empty list leaves every row hidden and firstItem null.
        if (friendsToUse.Count <= 0)
        {
            if (fastScroll != null)
                fastScroll.gameObject.SetActive(false);

            return;
        }

        // Only the sorted copy is kept, and this copy is what the fast scroller receives.
        friendsToUse = friendsToUse.OrderBy(fbUser => fbUser.FirstName).ToList();

        startFriendIndex = endFriendIndex = 0;
        // Fills rows in pool order and links each row to its neighbours. When there are at least
        // as many friends as rows, the break stops at the last row and leaves endFriendIndex at
        // that row's index.
        foreach (var friend in friendsToUse)
        {
            InitFriendItem(friend, friendItems[endFriendIndex], endFriendIndex);
            friendItems[endFriendIndex].cachedGameObject.transform.localPosition = gridStart - ((float)endFriendIndex * new Vector3(0f, cellHeight, 0f));

            if (endFriendIndex + 1 < friendItems.Length)
            {
                friendItems[endFriendIndex].Next = friendItems[endFriendIndex + 1];
            }
            else
            {
                friendItems[endFriendIndex].Next = null;
            }

            if (endFriendIndex - 1 >= 0)
            {
                friendItems[endFriendIndex].Prev = friendItems[endFriendIndex - 1];
            }
            else
            {
                friendItems[endFriendIndex].Prev = null;
            }

            if (endFriendIndex + 1 >= friendItems.Length)
                break;

            endFriendIndex++;
        }

        firstItem = friendItems[startFriendIndex];
        lastItem = friendItems[endFriendIndex];

        if (fastScroll != null)
        {
            fastScroll.SetFriendsInList(this, friendsToUse);

            // The fast scroller is shown only when the list is long enough to scroll.
            if (CanScroll)
            {
                fastScroll.gameObject.SetActive(true);
            }
            else
            {
                fastScroll.gameObject.SetActive(false);
            }
        }

        scrollView.ResetPosition();
    }

    //INIT Logic, clear out prior to populating
    private void ClearList()
    {
        friendsToUse = null;
        firstItem = lastItem = null;
        startFriendIndex = 0;
        endFriendIndex = 0;

        scrollView.ResetPosition();

        // Every row returns to its default slot below gridStart and is hidden and unlinked, so no
        // old chain links survive a rebuild.
        for (var i = 0; i < friendItems.Length; i++)
        {
            friendItems[i].cachedGameObject.transform.localPosition = gridStart - ((float)i * new Vector3(0f, cellHeight, 0f));

            friendItems[i].cachedGameObject.SetActive(false);
            friendItems[i].Next = null;
            friendItems[i].Prev = null;
        }
    }

    private void FBFriendToggledHandler(FacebookUser fbUser, bool isSelected)
    {
        // Runs for a click on any row instance while this list is enabled; a tick adds the user
        // and an untick removes it.
        if (isSelected)
        {
            selectedFriends.Add(fbUser);
        }
        else
        {
            selectedFriends.Remove(fbUser);
        }

        if (SelectedFriendsChanged != null)
            SelectedFriendsChanged();
    }

    //UI events
    public void AllButtonClicked()
    {
        // Ignored while the component is disabled, a state that OnDisable forces and Initialize
        // undoes.
        if (this.enabled)
            SetFilter(FriendsListFilter.All);
    }

    public void InviteButtonClicked()
    {
        // Switches to the has-played list.
        if (this.enabled)
            SetFilter(FriendsListFilter.PlayersOnly);
    }
}

/// <summary>
/// Picks the list that SetFilter shows: every friend, or only those with HasPlayed.
/// </summary>
public enum FriendsListFilter
{
    All,
    PlayersOnly
}

/// <summary>
/// CreateNewTable preselects the local player and locks friends already at the current table;
/// InviteUsersToTable gives rows their invite labels.
/// </summary>
public enum FriendsListUsage
{
    CreateNewTable,
    InviteUsersToTable
}
