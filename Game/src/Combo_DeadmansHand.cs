/// <summary>
/// Adds multiplier capacity when the matched cards are only CardValue 14 and 8 cards, with at least
/// one of each.
/// </summary>
public class Combo_DeadmansHand : ComboWatcher
{
    public int bonusMaxMultiplier = 1;
    
	protected override void CheckForCombo(MatchBase match)
	{
        int aceCount = 0;
        int eightCount = 0;
        int cardCount = 0;
        
		foreach(Card card in match.MatchedCards)
		{
            if(card.CardValue == 14)
            {
                aceCount++;
            }
            else if(card.CardValue == 8)
            {
                eightCount++;
            }
            cardCount++;
		}
        
        // The sum test rules out any other card. For example, 14, 14, 8, 8 fires, while 14, 14, 8,
        // 8, 3 fails because 4 is not 5.
        if(aceCount > 0 && eightCount > 0 && aceCount + eightCount == cardCount)
        {
            TriggerDisplay(match, "DEADMAN'S HAND", string.Format(Localization.Get("737"), bonusMaxMultiplier));
        }
	}
    
    protected override void Score()
    {
        GameManager.MultiplierManager.AddMultiplierCapacity(bonusMaxMultiplier, true);
    }
}
