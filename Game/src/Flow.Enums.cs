// Declare public types
public enum GameModes
{
    SPTable,
    MPTable,
    MPPublicTable
}

/// <summary>
/// None, at 0, is the default value of an unset screen field.
/// </summary>
public enum GameScreenType
{
    None,
    Changing,
    Home,
    Leaderboard,
    Award,
    Invite,
    TableDetails,
    PowerupSelection,
    MultPowerupSelection,
    Gameplay,
    Results,
    Rank,
    Inbox,
    About,
    Settings,
    MainMenu,
    Welcome,
    Map,
    Tables
}

/// <summary>
/// Backed by a byte, so each value takes one byte.
/// </summary>
public enum ListPosition : byte
{
    First,
    Last
}
