/* Match.Enums.cs
 * This is used to declare the enums used by the Match class
*/

using System.Linq;

//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum MatchType
{
    /// <summary>
    /// Values follow declaration order from zero; reordering changes stored or compared values.
    /// </summary>
    None,
    Pair,
    TwoPair,
    ThreeOfAKind,
    FourOfAKind,
    FiveOfAKind,
    Flush,
    Straight,
    FullHouse,
    StraightFlush,
    RoyalFlush,

    /// <summary>
    /// Stat-only tallies kept by StatManager; no match has these types.
    /// </summary>
    FiveKind,
    HandOfGod
}
