/*
 * For TwoPair or Straight matches, adds multiplier capacity when every matched card is the same
 * color. Clubs and Spades count as black, Diamonds and Hearts as red.
 */
using UnityEngine;

public class Combo_ColorMatch : ComboWatcher
{
    public int bonusMaxMultiplier = 1;
    
    protected override void CheckForCombo(MatchBase match)
    {
        if(match.Is(MatchType.TwoPair) || match.Is(MatchType.Straight))
        {
            int red = 0;
            int black = 0;
            int count = 0;
            
            foreach(Card card in match.MatchedCards)
            {
                if(card.Type == CardType.Club || card.Type == CardType.Spade)
                {
                    black++;
                }
                else if(card.Type == CardType.Diamond || card.Type == CardType.Heart)
                {
                    red++;
                }
                
                // count includes cards of any other type. One such card, for example a wild card,
                // keeps both red and black below count, so the combo does not fire.
                count++;
            }
            
            // For example, a Straight of five Hearts gives 5 red cards out of 5 and fires. Four
            // Hearts and one Spade fails.
            if(red == count || black == count)
            {
                TriggerDisplay(match, "COLOR MATCH", string.Format(Localization.Get("737"), bonusMaxMultiplier));
            }
        }
    }
    
    protected override void Score()
    {
        GameManager.MultiplierManager.AddMultiplierCapacity(bonusMaxMultiplier, true);
    }
}
