#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_LUCKY_SEVENS_DEBUG
#endif

using UnityEngine;

/// <summary>
/// Lucky Sevens
/// At least 3 Cards of value 7 used in a single play
/// </summary>
public class Combo_LuckySevens : ComboWatcher
{
	public int minSevens = 3;
    public int bonusMaxMultiplier = 1;
	
	
#if COMBO_LUCKY_SEVENS_DEBUG
	protected override void Reset()
	{
		base.Reset();
		this.minSevens = 3;
        this.bonusMaxMultiplier = 1;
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
		int count = 0;
		foreach (Card card in match.MatchedCards)
		{
			if (card.CardValue == 7)
			{
				++count;
			}
		}
		
		if (count >= this.minSevens)
		{
            this.TriggerDisplay(match, "LUCKY 7'S",
                                string.Format(Localization.Get("737"), bonusMaxMultiplier)); //You add the power meter capacity!
		}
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
