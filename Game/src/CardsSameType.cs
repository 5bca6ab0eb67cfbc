/*
 * Compares cards for type matching. A card matches itself, and face-down cards match nothing else.
 * Two poker cards match when their Type is equal, any two cards of the same non-poker class match,
 * a wild card matches any poker card, and every other pair differs.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CardsSameType : EqualityComparer<Card>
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

        if (cardA.GetType() == cardB.GetType())
        {
            if (cardA is PokerCard)
            {
                return (cardA.Type == cardB.Type);
            }
            else
            {
                return true;
            }
        }

        if (cardA is WildCard || cardB is WildCard)
        {
            if (cardA is PokerCard || cardB is PokerCard)
            {
                return true;
            }
        }

        return false;
    }

    public override int GetHashCode(Card obj)
    {
        return base.GetHashCode(); // default comparison/hashing method (object.Equals, object.GetHashCode)
    }
}
