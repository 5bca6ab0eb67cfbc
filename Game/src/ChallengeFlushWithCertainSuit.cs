/*
 * Counts flush-type clears that contain at least one card of the chosen suit within one
 * interactive session, and completes when that count reaches NumRequired. The session count resets
 * when interactive gameplay ends. BestResult keeps the highest count reached since Initialize and
 * is reported as progress. Awake picks the goal text by suit, and non-suit card types share one
 * key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeFlushWithCertainSuit : Challenge
{
	public CardType suit;
    public int NumRequired;
	
	int FlushesCleared;
	int BestResult;
	
	void Awake()
	{
		// Each real suit uses its plain key when NumRequired is greater than 1 and its "a" key
		// otherwise.
		switch (suit)
		{
			case (CardType.None):
				Text = string.Format(Localization.Get("165"), NumRequired);
				break;
			case (CardType.Club):
				Text = string.Format(Localization.Get(NumRequired > 1 ? "640" : "640a"), NumRequired);
				break;
			case (CardType.Heart):
				Text = string.Format(Localization.Get(NumRequired > 1 ? "637" : "637a"), NumRequired);
				break;
			case (CardType.Diamond):
				Text = string.Format(Localization.Get(NumRequired > 1 ? "638" : "638a"), NumRequired);
				break;
			case (CardType.Spade):
				Text = string.Format(Localization.Get(NumRequired > 1 ? "639" : "639a"), NumRequired);
				break;
			case (CardType.WildCard):
				Text = string.Format(Localization.Get("165"), NumRequired);
				break;
			case (CardType.SpecialCard):
				Text = string.Format(Localization.Get("165"), NumRequired);
				break;
			case (CardType.PowerupCard):
                Text = string.Format(Localization.Get("165"), NumRequired);
				break;
		}
	}

    protected override void InitializeInternal()
    {
        FlushesCleared = 0;
        BestResult = 0;

        GameManager.CardManager.CardsHaveBeenCleared += CardsClearedHandler;

        GameplayScreen.InteractiveGameplayEnded += ClearData;
    }

    protected override void DeinitializeInternal()
    {
        GameManager.CardManager.CardsHaveBeenCleared -= CardsClearedHandler;
        GameplayScreen.InteractiveGameplayEnded -= ClearData;
    }

    public override int GetProgress()
    {
        return BestResult;
    }

    public override int GetGoalAmount()
    {
        return NumRequired;
    }

    void CheckComplete()
    {
        // Keeps the maximum across sessions. For example, 3 flushes, a session reset and then 1
        // more flush leave BestResult at 3.
        if (FlushesCleared >= BestResult)
        {
            BestResult = FlushesCleared;
        }
        if (FlushesCleared >= NumRequired)
            Complete();
    }

    void CardsClearedHandler(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        foreach (MatchBase match in matches)
        {
            // Straight flushes and royal flushes also count as flushes here.
            if (match.Type == MatchType.Flush || match.Type == MatchType.RoyalFlush || match.Type == MatchType.StraightFlush)
            {
                foreach (Card card in match.MatchedCards)
                {
                    // The break stops at the first card of the suit, so each match adds at most
                    // one, even when all its cards share the suit.
                    if (card.Type == suit)
                    {
                        FlushesCleared++;
                        CheckComplete();
                        break;
                    }
                }
            }
        }
    }

    void ClearData()
    {
        FlushesCleared = 0;
    }
}
