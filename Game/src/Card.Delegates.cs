using System.Collections;
using System.Collections.Generic;

/// <summary>
///  Called when cards have been swapped
/// </summary>
public delegate void CardsHaveBeenSwappedEventType(Card swappedCard, Card targetCard);

/// <summary>
///  Called when a card has been selected
/// </summary>
public delegate void CardsHaveBeenSelectedEventType();

/// <summary>
/// Called when a card has been deselected
/// </summary>
public delegate void CardsHaveBeenDeselectedEventType();

/// <summary>
/// Called when cards have been cleared
/// </summary>
public delegate void CardsHaveBeenClearedEventType(List<Card> cards, IEnumerable<MatchBase> matches);
