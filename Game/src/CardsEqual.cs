/*
 * Compares cards for value matching. The same object always matches, and a face-down card never
 * matches another card. Two poker cards match when their CardValue is equal, two non-poker cards
 * of the same class never match, and a wild card matches any poker card.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CardsEqual : EqualityComparer<Card>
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
                return (cardA.CardValue == cardB.CardValue);
            }
            else
            {
                return false;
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
        return base.GetHashCode();
    }
}
