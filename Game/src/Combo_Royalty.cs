#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_ROYALTY_DEBUG
#endif

using UnityEngine;

/// <summary>
/// Royalty
/// A match done with only 11,12,13,14 (JQKA - any suit) in a single match
/// Gives a bonus to the meter capacity
/// </summary>
public class Combo_Royalty : ComboWatcher
{
    public int bonusMaxMultiplier = 1;
	
	
#if COMBO_ROYALTY_DEBUG
	protected override void Reset()
	{
		base.Reset();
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
		// pair's prevent combo...
		if (match.Type == MatchType.Pair || match.Type == MatchType.None)
		{
			return;
		}
		
		foreach (Card card in match.MatchedCards)
		{
			// it's a powerup, special card or wildcard, return
			if (card.Type == CardType.PowerupCard 
			    || card.Type == CardType.SpecialCard 
			    || card.Type == CardType.WildCard
			    || card.Type == CardType.None)
			{
				return;
			}
			
			// if it's not in the range of the royalty, return
			if (card.CardValue < 11 || card.CardValue > 14)
			{
				return;
			}
		}
		
		this.TriggerDisplay(match, "ROYALTY", string.Format(Localization.Get("737"), bonusMaxMultiplier)); //You add the power meter capacity!
	}
	
	/// <summary>
	/// Immediately scores points for that combo
	/// This method should be overriden by derived classes.
	/// </summary>
	protected override void Score()
	{
		GameManager.MultiplierManager.AddMultiplierCapacity(bonusMaxMultiplier, true);
	}
}
