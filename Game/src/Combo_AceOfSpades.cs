/// <summary>
/// Adds bonusMaxMultiplier to the multiplier capacity whenever a cleared match contains a Spade
/// with CardValue 14. The scan stops at the first such card, so a match triggers at most once.
/// </summary>
public class Combo_AceOfSpades : ComboWatcher 
{
    public int bonusMaxMultiplier = 1;
    
    protected override void CheckForCombo(MatchBase match)
    {
        bool isValidMatch = false;
        
        foreach(Card card in match.MatchedCards)
        {
            if(card.Type == CardType.Spade && card.CardValue == 14)
            {
                isValidMatch = true;
                break;
            }
        }
        
        if(isValidMatch)
        {
            TriggerDisplay(match, "ACE OF SPADES", string.Format(Localization.Get("737"), bonusMaxMultiplier));
        }
    }
    
    protected override void Score()
    {
        GameManager.MultiplierManager.AddMultiplierCapacity(bonusMaxMultiplier, true);
    }
}
