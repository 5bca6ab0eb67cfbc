//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum MultiplayerAwards
{
    FirstPlaceTrophy, 
    SecondPlaceTrophy,
    ThirdPlaceTrophy,
    /// <summary>
    /// Num stays last so it equals the trophy count, 3.
    /// </summary>
    Num
}

public enum NavButtonSize
{
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4
}
