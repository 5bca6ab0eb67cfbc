using UnityEngine;
//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum ButtonType
{
    /// <summary>
    /// Values follow declaration order from zero; inserting a member shifts every later value.
    /// </summary>
    HelpButton,
    LeaderboardButton,
    InAppPurchaseButton,
    PlaySoloButton,
    PlayTableButton,
    QuitButton,
    AwardsButton,
    ViewChallengesButton,
    SoundButton,
    PokerHandsButton,
    RestartButton
}
