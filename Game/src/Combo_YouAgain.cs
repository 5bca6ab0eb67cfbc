#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_YOU_AGAIN_DEBUG
#endif

using UnityEngine;

/// <summary>
/// You Again!
/// Match a card from the previous match.
/// </summary>
public class Combo_YouAgain : ComboWatcher
{
	public int scoreBonus;
	private MatchBase previousCards = null;
	
#if COMBO_YOU_AGAIN_DEBUG
	protected override void Reset()
	{
		base.Reset();
		this.scoreBonus = 10;
	}
#endif
	
	/// <summary>
	/// Checks for combos.
	/// This method should be overriden by derived classes.
	/// The derived class should check for its specific combo within
	/// the override for this method.
	/// </summary>
	/// <param name='match'>
	/// The match used in the combo
	/// </param>	
	protected override void CheckForCombo(MatchBase match)
	{
		// we dont have a match to compare, initialize it now
		if (previousCards == null)
		{
			previousCards = match;
			return;
		}
		
		// compare to last set of cards
		bool foundDuplicate = false;
		foreach (Card card in match.MatchedCards)
		{
			// we have a duplicate...
			if (previousCards.MatchedCards.Contains(card))
			{
				foundDuplicate = true;
				break;
			}
		}
		
		if (foundDuplicate)
		{
			this.TriggerDisplay(match, "CARD REPEAT", string.Format(Localization.Get("738"), this.scoreBonus)); //You score {0} Bonus Points!
		}
		
		// store off reference of match so we can compare against last array
		this.previousCards = match;
	}
	
	/// <summary>
	/// Immediately scores points for that combo
	/// This method should be overriden by derived classes.
	/// </summary>
	protected override void Score()
	{
		GameManager.GameScore += this.scoreBonus;
	}
}
