/*
 * Challenge that comments on clears with character popups. It shows an opening popup when
 * interactive play starts, then a chance-based popup each time cards are about to be cleared,
 * chosen by the type of the first match. Gameplay end unhooks the clear handler and itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class CharChal_Only5CardMatchesScore : Scenario
{
    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        GameplayScreen.InteractiveGameplayStarted += HandleInteractiveGameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;

        GameManager.CardManager.CardsAboutToBeCleared += HandleCardsAboutToBeCleared;
    }

    private void HandleInteractiveGameplayEnded()
    {
        GameManager.CardManager.CardsAboutToBeCleared -= HandleCardsAboutToBeCleared;
        GameplayScreen.InteractiveGameplayEnded -= HandleInteractiveGameplayEnded;
    }

    /// <summary>
    /// Needs at least one match, since First throws on an empty sequence. Only the first match
    /// decides: four of a kind or two pair has a 20% chance (popup 4), three of a kind or a pair
    /// 35% (one of popups 1–3), and anything else 30% (popup 3).
    /// </summary>
    private void HandleCardsAboutToBeCleared(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        MatchBase m = matches.First();
        
        // Two pair or four of a kind
        if (m.Type == MatchType.FourOfAKind || m.Type == MatchType.TwoPair)
        {
            if (UnityEngine.Random.value <= 0.2f)
            {
                CharacterPopup.Activate((int)CharCha_Popups.Only5CardMatches4);
            }
        }
        // Pair or three of a kind
        else if (matches.First().Type == MatchType.ThreeOfAKind || m.Type == MatchType.Pair)
        {
            if (UnityEngine.Random.value <= 0.35f)
            {
                CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.Only5CardMatches1, 
                                                                 (int)CharCha_Popups.Only5CardMatches3 + 1));
            }
        }
        // Anything else
        else
        {
            if (UnityEngine.Random.value <= 0.3f)
            {
                CharacterPopup.Activate((int)CharCha_Popups.Only5CardMatches3);
            }
        }

    }

    private void HandleInteractiveGameplayStarted()
    {
        CharacterPopup.Activate((int)CharCha_Popups.Only5CardMatches5);
        GameplayScreen.InteractiveGameplayStarted -= HandleInteractiveGameplayStarted;
    }
    #endregion
}
