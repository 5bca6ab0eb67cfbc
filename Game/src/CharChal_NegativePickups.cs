/*
 * Challenge that reacts to special cards with character popups. A special card joining the active
 * cards during play has a 20% chance of one popup. A triggered special card must pass a 50% gate
 * and then picks a popup by value: Bomb from NegativePickups2–4, Clock evenly between 3 and 5, and
 * Lock from 5–6. Gameplay end unhooks all three handlers.
 */
using UnityEngine;
using System;

public class CharChal_NegativePickups : Scenario
{
    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        Card.SpecialCardTriggeredEvent += SpecialCardHandler;
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;

        GameManager.CardManager.CardAddedToActive += CardAddedToActiveHandler;

    }

    private void HandleInteractiveGameplayEnded()
    {
        Card.SpecialCardTriggeredEvent -= SpecialCardHandler;
        GameManager.CardManager.CardAddedToActive -= CardAddedToActiveHandler;
        GameplayScreen.InteractiveGameplayEnded -= HandleInteractiveGameplayEnded;
    }

    private void CardAddedToActiveHandler(Card card)
    {
        // Special Card popup
        if(card.Type == CardType.SpecialCard && GameplayScreen.IsInGamePlayState && UnityEngine.Random.value <= 0.2)
        {
            CharacterPopup.Activate((int)CharCha_Popups.NegativePickups);
        }
    }

    private void SpecialCardHandler(Card card)
    {
        // Should only be popups 1 time out of two
        if (UnityEngine.Random.value <= 0.5f)
        {
            // These are separate ifs, but a card holds one value, so at most one popup fires; any
            // other value shows none.
            if (card.CardValue == (int)SpecialCardValues.Bomb)
            {
                CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.NegativePickups2, (int)CharCha_Popups.NegativePickups4 + 1));
            }

            if (card.CardValue == (int)SpecialCardValues.Clock)
            {
                if (UnityEngine.Random.value < 0.5f)
                {
                    CharacterPopup.Activate((int)CharCha_Popups.NegativePickups3);
                }
                else
                {
                    CharacterPopup.Activate((int)CharCha_Popups.NegativePickups5);
                }
            }

            if (card.CardValue == (int)SpecialCardValues.Lock)
            {
                // The integer Random.Range excludes its upper bound, so the + 1 makes
                // NegativePickups6 reachable.
                CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.NegativePickups5, (int)CharCha_Popups.NegativePickups6 + 1)); 
            }
        }
    }
    #endregion
}
