/*
 * Finds the scoring patterns on the 5x5 card grid by splitting the active cards into five columns
 * and five rows, each ordered along its length, then scanning every line three ways. A run scan
 * turns adjacent equal cards, with valid wilds allowed at the front, into of-a-kind matches plus
 * every shorter of-a-kind inside them. A four-card window scan finds two pair, and a five-card
 * window scan grades a whole line as straight flush, straight, full house or flush. All scans
 * append to one shared list, columns before rows, so a card can sit in many overlapping matches.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class HandManager
{
    private CardsSameType cardType = new CardsSameType();
    private CardsEqual cardsEqual = new CardsEqual();

    public HandManager()
    {
    }

    public List<MatchBase> CheckForMatches(List<Card> activeCards)
    {
        List<List<Card>> columns = new List<List<Card>>(5);
        List<List<Card>> rows = new List<List<Card>>(5);

        for (int index = 0; index < 5; index++)
        {
            // Positions are read as grid coordinates 0 to 4, so a card outside that range lands in
            // no line.
            List<Card> column = activeCards.FindAll(card => card.Position.x == index);
            column.Sort((a, b) => a.Position.y.CompareTo(b.Position.y));
            columns.Add(column);

            List<Card> row = activeCards.FindAll(card => card.Position.y == index);
            row.Sort((a, b) => a.Position.x.CompareTo(b.Position.x));
            rows.Add(row);
        }

        List<MatchBase> matches = new List<MatchBase>(6);

        GetConsecutive(columns, matches);
        GetConsecutive(rows, matches);
        GetTwoPair(columns, matches);
        GetTwoPair(rows, matches);
        GetFiveCardHands(columns, matches);
        GetFiveCardHands(rows, matches);

        return matches;
    }

    #region Gather Matches

    /// <summary>
    /// Walks each line once, splitting it into runs: leading valid wilds, then cards that
    /// cardsEqual matches with the run's first non-wild card. An invalid card ends the run and is
    /// stepped over. Example, assuming cardsEqual matches the two 5s but not the 8, line [W, 5, 5,
    /// 8, 9]: the wild loop takes W (j = 1), the run loop takes both 5s (j = 3) and stops at the 8,
    /// so temp holds three cards.
    /// </summary>
    private void GetConsecutive(List<List<Card>> cards, List<MatchBase> matches)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            var line = cards[i];

            for (int j = 0; j < line.Count - 1; j++)
            {
                List<Card> temp = new List<Card>(5);

                int k = j;

                while (k < line.Count && (line[k].IsWild && !line[k].IsInvalidForMatch()))
                {
                    temp.Add(line[k]);
                    k++;
                    j++;
                }

                if (j != line.Count)
                {
                    int n = j;

                    while (j < line.Count && cardsEqual.Equals(line[j], line[n]))
                    {
                        if (!line[j].IsInvalidForMatch())
                            temp.Add(line[j++]);
                        else
                        {
                            j++;
                            break;
                        }
                    }
                }

                // A run also emits every shorter contiguous sub-run of two or more cards, so a run
                // of 4 gives one FourOfAKind, three Pairs and two ThreeOfAKinds; runs of 0 or 1
                // emit nothing.
                switch (temp.Count)
                {
                    case 2:
                        matches.Add(new Pair(temp));
                        break;
                    case 3:
                        matches.Add(new ThreeOfAKind(temp));
                        matches.Add(new Pair(temp.GetRange(0, 2)));
                        matches.Add(new Pair(temp.GetRange(1, 2)));
                        break;
                    case 4:
                        matches.Add(new FourOfAKind(temp));
                        matches.Add(new Pair(temp.GetRange(0, 2)));
                        matches.Add(new Pair(temp.GetRange(1, 2)));
                        matches.Add(new Pair(temp.GetRange(2, 2)));
                        matches.Add(new ThreeOfAKind(temp.GetRange(0, 3)));
                        matches.Add(new ThreeOfAKind(temp.GetRange(1, 3)));
                        break;
                    case 5:
                        matches.Add(new FiveOfAKind(temp));
                        matches.Add(new Pair(temp.GetRange(0, 2)));
                        matches.Add(new Pair(temp.GetRange(1, 2)));
                        matches.Add(new Pair(temp.GetRange(2, 2)));
                        matches.Add(new Pair(temp.GetRange(3, 2)));
                        matches.Add(new ThreeOfAKind(temp.GetRange(0, 3)));
                        matches.Add(new ThreeOfAKind(temp.GetRange(1, 3)));
                        matches.Add(new ThreeOfAKind(temp.GetRange(2, 3)));
                        matches.Add(new FourOfAKind(temp.GetRange(0, 4)));
                        matches.Add(new FourOfAKind(temp.GetRange(1, 4)));
                        break;
                }

                temp.Clear();

                // Trailing valid wilds are given back so they can open the next run as its leading
                // wilds; at the line's end (j equal to Count) nothing is given back.
                while (line[j - 1].IsWild && !line[j - 1].IsInvalidForMatch() && j != line.Count)
                    j--;

                // j is the next run's first card; the loop's j++ follows, so step back one.
                j--;
            }
        }
    }

    /// <summary>
    /// Slides a four-card window along each line and records a TwoPair when no card in it is
    /// invalid and its PokerCards fall into exactly two values, none more than twice. Cards that
    /// are not PokerCard are left out of the grouping, so [5, X, 9, 9] with X not a PokerCard gives
    /// groups of one and two and still counts, while [5, 5, 5, 9] fails.
    /// </summary>
    private void GetTwoPair(List<List<Card>> cards, List<MatchBase> matches)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            var line = cards[i];

            for (int slice = 0; slice + 3 < line.Count; slice++)
            {
                var temp = line.GetRange(slice, 4);
                if (temp.Any(card => card.IsInvalidForMatch()))
                    continue;

                var pokercards = temp.OfType<PokerCard>();
                var groups = pokercards.GroupBy(card => card.CardValue);
                if (groups.Count() != 2 || groups.Any(grp => grp.Count() > 2))
                    continue;

                matches.Add(new TwoPair(temp));
            }
        }
    }

    private void GetFiveCardHands(List<List<Card>> cards, List<MatchBase> matches)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            var line = cards[i];

            // Only a line of five or more cards has a window; a five-card line gives exactly one,
            // the whole line.
            for (int slice = 0; slice + 4 < line.Count; slice++)
            {
                var temp = line.GetRange(slice, 5);
                if (temp.Any(card => card is PokerCard) && !temp.Any(card => card.IsInvalidForMatch()))
                {
                    bool fullHouse = CheckFullHouse(temp);
                    bool flush = CheckFlush(temp);
                    bool straight = CheckStraight(temp);

                    // The checks are ranked so each window gets at most one hand: straight flush,
                    // then straight, full house, flush; a window matching none adds nothing.
                    if (straight && flush)
                        matches.Add(new StraightFlush(temp));
                    else if (straight)
                        matches.Add(new Straight(temp));
                    else if (fullHouse)
                        matches.Add(new FullHouse(temp));
                    else if (flush)
                        matches.Add(new Flush(temp));

                    continue;
                }

                // A window with no PokerCard counts as the top hand only when every card is wild.
                if (temp.All(card => card.IsWild))
                    matches.Add(new StraightFlush(temp));
            }
        }
    }

    /// <summary>
    /// True when the PokerCards use at most two values, none more than three times: [5, 5, 5, 9, 9]
    /// and [5, 5, 9, 9, X] pass, [5, 5, 5, 5, 9] fails on the group of four.
    /// </summary>
    private bool CheckFullHouse(List<Card> hand)
    {
        var groups = hand.OfType<PokerCard>().GroupBy(card => card.CardValue);
        if (groups.Count() <= 2 && !groups.Any(grp => grp.Count() > 3))
            return true;

        return false;
    }

    /// <summary>
    /// Only called on windows holding a PokerCard, so every card, including that first PokerCard,
    /// is compared with it through cardType.
    /// </summary>
    private bool CheckFlush(List<Card> hand)
    {
        var pokerCard = hand.Find(card => card is PokerCard);
        return hand.All(card => this.cardType.Equals(card, pokerCard));
    }

    /// <summary>
    /// An ace (14) becomes 1 when no value from 6 to 13 is present, so A-2-3-4-5 can run low; only
    /// the first ace found is changed.
    /// </summary>
    private bool CheckStraight(List<Card> hand)
    {
        List<int> values = hand.Select(card => card.CardValue).ToList();
        int acceIndex = values.FindIndex(value => value == 14);
        if (acceIndex >= 0)
        {
            if (!values.Any(value => value > 5 && value < 14))
            {
                values[acceIndex] = 1;
            }
        }

        values.Sort();

        // The loop reads the first 5 - wildCount sorted values as the natural cards, so wilds are
        // expected to sort last in a five-card hand. Each gap uses gap - 1 wilds: [4, 6, 7, 8, W]
        // spends its one wild on 4 to 6 and ends at 0, a straight; [4, 7, 8, 9, W] drops to -1 and
        // fails.
        int wildCount = values.Count(value => value == WildCard.Value);
        int firstContiguousRunCardIndex = 5 - wildCount;
        int lastValue = values[0];
        for (int i = 1; i < firstContiguousRunCardIndex && wildCount >= 0; i++)
        {
            if (values[i] == lastValue)
            {
                // already did a full flush check but they all could be
                // different suits, fail here if a nonwild duplicate found
                wildCount = -1;
                break;
            }

            wildCount -= values[i] - lastValue - 1;
            lastValue = values[i];
        }

        return wildCount >= 0 ? true : false;
    }

    #endregion
}
