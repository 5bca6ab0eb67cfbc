//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum FriendLockStatus
{
    /// <summary>
    /// NotLocked is zero, so it is what an unset status holds.
    /// </summary>
    NotLocked,
    Locked,
    UnlockedFree,
    UnlockedDiscounted
}

public enum FriendsListFilter
{
    All,
    PlayersOnly
}

public enum FriendsListUsage
{
    InviteUsersToTable,
    RequestUnlock
}
