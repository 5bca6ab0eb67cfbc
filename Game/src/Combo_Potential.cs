#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_POTENTIAL_DEBUG
#endif

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combo_Potential
/// Cause a Match whose cards are also part of other Matches
/// </summary>
public class Combo_Potential : ComboWatcher
{
    public float matchPercentageBonus = 0;
    private float totalMultiplierValueToAdd = 0;
	
	protected override void Initialize()
	{
		GameManager.CardManager.CardsHaveBeenCleared -= this.CardsHaveBeenCleared;
	}
	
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
        totalMultiplierValueToAdd = 0;
		foreach (Card card in match.MatchedCards)
		{
			if (card.IsWild)
			{
				continue;
			}
			
			List<MatchBase> matches = GameManager.CardManager.GetOtherMatchesCardIsIn(card);

            foreach (MatchBase m in matches)
			{
                if (m == match)
				{
					continue;
				}

                // we would have got these points regardless of the multiplier 
                // amount because we would have got them anyway
                totalMultiplierValueToAdd += ScenarioManager.GameplaySettings.GetMatchData(m.Type).MeterBonus;
			}
		}
		
		if (totalMultiplierValueToAdd > 0)
		{
			this.TriggerDisplay(match, "POTENTIAL",
			                    string.Format(Localization.Get("739"), (totalMultiplierValueToAdd * matchPercentageBonus)));//You add power meter % of the potetial amount.
		}
	}
	
	/// <summary>
	/// Immediately scores points for that combo
	/// This method should be overriden by derived classes.
	/// </summary>
	protected override void Score()
	{
        GameManager.MultiplierManager.AddMultiplierFill(totalMultiplierValueToAdd * matchPercentageBonus, true);
	}
}
