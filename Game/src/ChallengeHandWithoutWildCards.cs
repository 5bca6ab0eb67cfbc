/*
 * Counts cleared hands of handRequired that contain no wild card and completes once NumRequired
 * are reached within one interactive session. The best session count since Initialize is reported
 * as progress. Higher hands also qualify: a royal flush counts toward a straight flush goal, and a
 * straight flush or royal flush counts toward a flush or straight goal.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeHandWithoutWildCards : Challenge {
	public MatchType handRequired;
    public int NumRequired;

	int HandsCleared;
	int BestResult;

	void Awake()
	{
		// Each match type has a single key here, with no separate singular variant.
		switch (handRequired)
		{
			case (MatchType.None):
				Text = string.Format(Localization.Get("651"), NumRequired);
				break;
			case (MatchType.Pair):
				Text = string.Format(Localization.Get("641"), NumRequired);
				break;
			case (MatchType.TwoPair):
				Text = string.Format(Localization.Get("642"), NumRequired);
				break;
			case (MatchType.ThreeOfAKind):
				Text = string.Format(Localization.Get("643"), NumRequired);
				break;
			case (MatchType.FourOfAKind):
				Text = string.Format(Localization.Get("644"), NumRequired);
				break;
            case (MatchType.FiveOfAKind):
				Text = string.Format(Localization.Get("645"), NumRequired);
				break;
			case (MatchType.Flush):
				Text = string.Format(Localization.Get("646"), NumRequired);
				break;
			case (MatchType.Straight):
				Text = string.Format(Localization.Get("647"), NumRequired);
				break;
			case (MatchType.FullHouse):
				Text = string.Format(Localization.Get("648"), NumRequired);
				break;
			case (MatchType.StraightFlush):
				Text = string.Format(Localization.Get("649"), NumRequired);
				break;
			case (MatchType.RoyalFlush):
				Text = string.Format(Localization.Get("650"), NumRequired);
				break;
		}
	}

    protected override void InitializeInternal()
    {
        HandsCleared = 0;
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

    /// <summary>
    /// Keeps the highest session count as BestResult. Complete ignores repeat calls, so calling it
    /// again after the goal is met has no effect.
    /// </summary>
    void CheckComplete()
	{
		if (HandsCleared >= BestResult)
		{
			BestResult = HandsCleared;
		}
		if (HandsCleared >= NumRequired)
			Complete();
	}
	
    void CardsClearedHandler(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        // Each match in a clear is judged on its own, so a clear with two qualifying matches adds
        // 2.
        foreach (MatchBase match in matches)
        {
            bool valid = false;
            // The three conditions never overlap for one match, so at most one wild-card scan
            // decides valid; if none applies, valid stays false.
            if (handRequired == match.Type)
            {
                valid = true;
                foreach (Card card in match.MatchedCards)
                {
                    // A single wild card anywhere in the match disqualifies the whole hand.
                    if (card.Type == CardType.WildCard)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            if (handRequired == MatchType.StraightFlush && match.Type == MatchType.RoyalFlush)
            {
                valid = true;
                foreach (Card card in match.MatchedCards)
                {
                    if (card.Type == CardType.WildCard)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            // Example: with handRequired Flush, a straight flush cleared without wild cards counts
            // once toward the goal.
            if (handRequired == MatchType.Flush || handRequired == MatchType.Straight)
            {
                if (match.Type == MatchType.StraightFlush || match.Type == MatchType.RoyalFlush)
                {
                    valid = true;
                    foreach (Card card in match.MatchedCards)
                    {
                        if (card.Type == CardType.WildCard)
                        {
                            valid = false;
                            break;
                        }
                    }
                }
            }
            if (valid)
            {
                HandsCleared++;
                CheckComplete();
            }
        }
    }

	/// <summary>
	/// Resets only the session count; BestResult is kept until the next Initialize.
	/// </summary>
	void ClearData()
	{
		HandsCleared = 0;
	}
}
