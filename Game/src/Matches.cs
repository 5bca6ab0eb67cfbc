using System.Collections.Generic;

// The poker hands that HandManager finds. Each constructor copies the list, because HandManager
// reuses and clears its own list straight after, and sets Type before AddOutline, whose score
// depends on it.

/// <summary>
/// A run of two equal cards.
/// </summary>
public class Pair : MatchBase
{
    public Pair(List<Card> cards)
    {
        Type = MatchType.Pair;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// Two pairs in a window of four adjacent cards.
/// </summary>
public class TwoPair : MatchBase
{
    public TwoPair(List<Card> cards)
    {
        Type = MatchType.TwoPair;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// A run of three equal cards.
/// </summary>
public class ThreeOfAKind : MatchBase
{
    public ThreeOfAKind(List<Card> cards)
    {
        Type = MatchType.ThreeOfAKind;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// A run of four equal cards.
/// </summary>
public class FourOfAKind : MatchBase
{
    public FourOfAKind(List<Card> cards)
    {
        Type = MatchType.FourOfAKind;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// A run of five equal cards.
/// </summary>
public class FiveOfAKind : MatchBase
{
    public FiveOfAKind(List<Card> cards)
    {
        Type = MatchType.FiveOfAKind;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// Five adjacent cards of one suit.
/// </summary>
public class Flush : MatchBase
{
    public Flush(List<Card> cards)
    {
        Type = MatchType.Flush;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// Five adjacent cards of consecutive values.
/// </summary>
public class Straight : MatchBase
{
    public Straight(List<Card> cards)
    {
        Type = MatchType.Straight;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// Three of one value and two of another in five adjacent cards.
/// </summary>
public class FullHouse : MatchBase
{
    public FullHouse(List<Card> cards)
    {
        Type = MatchType.FullHouse;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}

/// <summary>
/// Five adjacent cards of one suit and consecutive values. It is a RoyalFlush when the run is
/// 10-J-Q-K-A: the ace is 14 and a wild card reports WildCard.Value, so every card is then 10 or
/// higher; wild cards fill in, and a window of five wild cards counts as royal too.
/// </summary>
public class StraightFlush : MatchBase
{
    public StraightFlush(List<Card> cards)
    {
        Type = cards.TrueForAll(card => card.IsWild || card.CardValue >= 10) ? MatchType.RoyalFlush : MatchType.StraightFlush;
        MatchedCards = new List<Card>(cards);
        AddOutline();
        RegisterForEvents();
    }
}
