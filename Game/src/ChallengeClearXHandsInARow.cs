/*
 * Counts consecutive clears of one match type and completes once the streak reaches numToClear. A
 * swap resets the streak. A clear that also contains another match type restarts the streak at
 * that clear's count of the wanted type. Awake builds the goal text from a per-type key and uses
 * the "a" variant when numToClear is greater than 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeClearXHandsInARow : Challenge
{
	public MatchType matchType;
	public int numToClear = 5;
	
	int numCleared = 0;
	
	void Awake()
	{
		string suffix = string.Empty;
		// Match types with no case here leave suffix as string.Empty.
		switch (matchType)
		{
            case MatchType.Pair:
                suffix = numToClear > 1 ? "1090a" : "1090";
                break;
            case MatchType.TwoPair:
                suffix = numToClear > 1 ? "1088a" : "1088";
                break;
		    case MatchType.ThreeOfAKind:
				suffix = numToClear > 1 ? "1055a" : "1055";
				break;
		    case MatchType.FourOfAKind:
				suffix = numToClear > 1 ? "1081a" : "1081";
				break;
            case MatchType.FiveOfAKind:
                suffix = numToClear > 1 ? "1073a" : "1073";
			    break;
			case MatchType.Flush:
				suffix = numToClear > 1 ? "1086a" : "1086";
				break;
			case MatchType.Straight:
				suffix = numToClear > 1 ? "1083a" : "1083";
				break;
			case MatchType.FullHouse:
				suffix = numToClear > 1 ? "1079a" : "1079";
				break;
			case MatchType.StraightFlush:
				suffix = numToClear > 1 ? "1077a" : "1077";
				break;
			case MatchType.RoyalFlush:
				suffix = numToClear > 1 ? "1075a" : "1075";
				break;
		}
		
		Text = string.Format(Localization.Get("778"), numToClear, Localization.Get(suffix));
	}
	
	protected override void InitializeInternal()
	{
		numCleared = 0;
		GameManager.CardManager.CardsHaveBeenCleared += CardsCleared;
		GameManager.CardManager.CardsHaveBeenSwapped += CardsSwapped;
	}
	
	protected override void DeinitializeInternal()
	{
		GameManager.CardManager.CardsHaveBeenCleared -= CardsCleared;
		GameManager.CardManager.CardsHaveBeenSwapped -= CardsSwapped;
	}

	public override int GetProgress()
	{
		return numCleared;
	}
	
	public override int GetGoalAmount()
	{
		return numToClear;
	}
	
	/// <summary>
	/// Any swap breaks the streak. After completion the count is frozen, so progress stays at its
	/// final value.
	/// </summary>
	void CardsSwapped(Card card1, Card card2)
	{
		// reset
		if (!Completed)
		{
			numCleared = 0;
		}
	}
	
	void CardsCleared(List<Card> cards, IEnumerable<MatchBase> matches)
	{
		if (!Completed)
		{
			int count = 0;
			int notCounting = 0;
			// Example with matchType Pair: a clear of Pair, Pair and Flush gives count 2 and
			// notCounting 1, so numCleared becomes 2 instead of adding to the old streak. A clear
			// of only two Pairs adds 2 to the streak.
			foreach (MatchBase match in matches)
			{
				if (match.Type == matchType)
				{
					count++;
				}
				else
				{
					notCounting++;
				}
			}
			
			// check if other matches are also created and before this check happens. if
			// they also are then we do not do the count up, as we expect that they want
			// this to be the only match type created
			if (notCounting > 0)
			{
				numCleared = count;
			}
			else
			{
				numCleared += count;
			}
			
			if (numCleared >= numToClear)
			{
				Complete();
			}
		}
	}
}
