/// <summary>
/// Adds multiplier capacity for a cleared hand that is neither Pair nor None and is made only of
/// ordinary cards valued 2 to 5. The first card that breaks either rule ends the check with no
/// award.
/// </summary>
public class Combo_Consolation : ComboWatcher 
{
    public int bonusMaxMultiplier = 1;
    
    protected override void CheckForCombo(MatchBase match)
    {
        if(match.Type == MatchType.Pair || match.Type == MatchType.None)
        {
            return;    
        }
        
        foreach(Card card in match.MatchedCards)
        {
            if(card.Type == CardType.PowerupCard || card.Type == CardType.SpecialCard || card.Type == CardType.WildCard)
            {
                return;                 
            }
            
            // For example, a Straight of 2, 3, 4, 5 and 6 fails on the 6.
            if(card.CardValue < 2 || card.CardValue > 5)
            {
                return;
            }
        }
        
        TriggerDisplay(match, "CONSOLATION", string.Format(Localization.Get("737"), bonusMaxMultiplier));
    }
    
    protected override void Score()
    {
        GameManager.MultiplierManager.AddMultiplierCapacity(bonusMaxMultiplier, true);
    }
}
