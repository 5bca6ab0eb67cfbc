/*
 * Removes every card whose value is 2 from the deck list when the game rules are set up.
 */
using UnityEngine;
using System.Linq;

public class CharChal_NoDeuces : Scenario
{
    #region Base Class Overrides
    protected override void InitializeScenario()
    {}

    protected override void SetupGameRules()
    {
        // Remove all deuces from the deck
        for (var i = 0; i < cardManager.DeckCards.Count; i++)
        {
            if (cardManager.DeckCards[i].CardValue == 2)
            {
                cardManager.DeckCards.RemoveAt(i);
                // Steps back so that the element shifted into slot i is also checked: [2, 2, 5]
                // becomes [5].
                i--;
            }
        }
    }
    #endregion
}
