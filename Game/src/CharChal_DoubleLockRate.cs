/*
 * Challenge that only adds character popups: one when interactive gameplay first starts, then a
 * 35% chance of another each time a card with the Lock value joins the active cards during play.
 * The start handler removes itself after one run, and gameplay end removes the card handler.
 */
using UnityEngine;
using System;

public class CharChal_DoubleLockRate : Scenario
{
    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        GameplayScreen.InteractiveGameplayStarted += HandleInteractiveGameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;

        GameManager.CardManager.CardAddedToActive += CardAddedToActiveHandler;
    }

    private void HandleInteractiveGameplayEnded()
    {
        GameManager.CardManager.CardAddedToActive -= CardAddedToActiveHandler;
    }

    private void HandleInteractiveGameplayStarted()
    {
        CharacterPopup.Activate((int)CharCha_Popups.DoubleLockRate);

        GameplayScreen.InteractiveGameplayStarted -= HandleInteractiveGameplayStarted;
    }

    private void CardAddedToActiveHandler(Card card)
    {
        if (card.CardValue == (int)SpecialCardValues.Lock && GameplayScreen.IsInGamePlayState && UnityEngine.Random.value <= 0.35f)
        {
            CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.DoubleLockRate2, (int)CharCha_Popups.DoubleLockRate4 + 1));
        }
    }
    #endregion
}
