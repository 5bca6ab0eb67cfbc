#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_RED_BALLOONS_DEBUG
#endif

using UnityEngine;

/// <summary>
/// Red Balloons
/// A single match of 9 <3 and 9 <>
/// Gives extra score
/// </summary>
public class Combo_RedBalloons : ComboWatcher
{
    public int scoreAddition;
	
	
#if COMBO_RED_BALLOONS_DEBUG
	protected override void Reset()
	{
		base.Reset();
        this.scoreAddition = 1000;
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
		bool foundRedHeart = false;
		bool foundRedDiamond = false;
		bool combo = false;
		
		foreach (Card card in match.MatchedCards)
		{
			if (card.CardValue == 9
			    && card.Type == CardType.Diamond)
			{
				foundRedDiamond = true;
			}
			
			if (card.CardValue == 9
			    && card.Type == CardType.Heart)
			{
				foundRedHeart = true;
			}
		}
		
		combo = foundRedHeart && foundRedDiamond;
		if (combo)
		{
			this.TriggerDisplay(match, "RED BALLOONS", string.Format(Localization.Get("738"),
			                                                         this.scoreAddition)); //You score {0} Bonus Points!
		}
	}
	
	/// <summary>
	/// Immediately scores points for that combo
	/// This method should be overriden by derived classes.
	/// </summary>
	protected override void Score()
	{
		GameManager.GameScore += this.scoreAddition;
	}
}
