/*
 * Compares cards for equal values. A card matches itself, face-down cards match nothing else, and
 * a wild card paired with a poker card matches. Any other pair matches when CardValue is equal,
 * whatever the card classes.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CardsSameValue : EqualityComparer<Card>
{
    public override bool Equals(Card cardA, Card cardB)
    {
        if (cardA == cardB)
        {
            return true;
        }

        if (cardA.FaceDown || cardB.FaceDown)
        {
            return false;
        }

        if (cardA is WildCard || cardB is WildCard)
        {
            if (cardA is PokerCard || cardB is PokerCard)
            {
                return true;
            }
        }

        return (cardA.CardValue == cardB.CardValue);
    }

    public override int GetHashCode(Card obj)
    {
        return base.GetHashCode(); // default comparison/hashing method (object.Equals, object.GetHashCode)
    }
}
