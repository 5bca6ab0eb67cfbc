/*
 * Runs a challenge that repeatedly swaps random pairs of cards during interactive gameplay,
 * preceded by a tutorial for players who have not passed the current level. When gameplay starts,
 * either ExplainKeys runs first and then launches UpdateCoroutine, or the loop starts straight
 * away with the HAL popup. Each loop cycle waits two random delays around a character popup, then
 * waits for a settled board with time left. It then queues swap effects and holds non-powerup
 * cards Unclearable until major effects finish. Ending gameplay or deinitializing stops all
 * coroutines and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharChal_RandomSwaps : Scenario
{
    public float minTalkTimeRange = 2.0f;
    public float maxTalkTimeRange = 3.0f;
    public float minTimeRange = 5.0f;
    public float maxTimeRange = 7.0f;
    /// <summary>
    /// Number of swap attempts per cycle; the loop stops early when either pick comes back null.
    /// </summary>
    public int cardPairsToSwap = 3;
    public TutorialPopup popup;
    public ArrowGraphic arrow;

    protected override void SetupGameRules()
    {
        GameplayScreen.InteractiveGameplayStarted += GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += GameplayEnded;
    }

    void GameplayStarted()
    {
        if (UserData.HasUserPassedCurrentLevel() == false)
        {
            StartCoroutine(ExplainKeys());
        }
        else
        {
            CharacterPopup.Activate(CharacterPopup.Character.HAL);
            StartCoroutine(UpdateCoroutine());
        }
    }

    void GameplayEnded()
    {
        StopAllCoroutines();
        GameplayScreen.InteractiveGameplayStarted -= GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded -= GameplayEnded;
    }

    protected override void DeinitializeScenario()
    {
        // The tutorial popup and arrow are hidden before GameplayEnded, because stopping
        // ExplainKeys midway skips its own arrow.Deactivate call.
        popup.Deactivate();
        arrow.Deactivate();
        GameplayEnded();
    }
    
    IEnumerator ExplainKeys()
    {
        // The timer stays paused and the pause button disabled while the popup is open; both are
        // restored only after popup.IsDone turns true.
        timeManager.PauseTimer(true);

        // Darkens every active card, then lightens only the one at board location (2, 2) and
        // refreshes matches with false, while the arrow is placed at the slot position for (2, 1).
        DarkenCards(cardManager.ActiveCards);

        LightenCardAtLocation(2, 2);
        cardManager.UpdateMatches(false);

        arrow.Activate(gameBoard.GlobalBoardSlotPositions[new Vector2(2, 1)], false);

        popup.Activate();
        Settings.ScreenTraversal.DisablePauseButton = true;
        while (popup.IsDone == false)
        {
            yield return null;
        }
        Settings.ScreenTraversal.DisablePauseButton = false;
        arrow.Deactivate();
        timeManager.PauseTimer(false);

        LightenCards(cardManager.ActiveCards);

        CharacterPopup.Activate(CharacterPopup.Character.HAL);
        // After the tutorial, the same popup-and-loop start as the passed-level branch of
        // GameplayStarted runs.
        StartCoroutine(UpdateCoroutine());
    }

    IEnumerator UpdateCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(minTalkTimeRange, maxTalkTimeRange));
            // Integer Random.Range excludes its max, so the character is chosen from BOB up to but
            // not including TONY; the same holds for JILL to OLINA below.
            CharacterPopup.Activate((CharacterPopup.Character)Random.Range((int)CharacterPopup.Character.BOB, (int)CharacterPopup.Character.TONY));

            yield return new WaitForSeconds(Random.Range(minTimeRange, maxTimeRange));

            // Besides the settled-board checks, waits while TimeRemaining is zero or below, so no
            // swap is queued once time has run out.
            while (!GameplayScreen.IsInGamePlayState || !cardManager.IsClearingDone || AreAnyCardsSwapping() || GameManager.TimeManager.TimeRemaining <= 0)
            {
                yield return null;
            }

            var cards = new List<Card>();
            for(int i = 0; i < cardManager.ActiveCards.Count; ++i)
            {
                if(!cardManager.ActiveCards[i].IsInvalidForSwapping())
                {
                    cards.Add(cardManager.ActiveCards[i]);
                }
            }

            // Requires at least two swappable cards; otherwise no swaps or popup are queued,
            // though the lock below still runs.
            if (cards.Count > 1)
            {
                for(int i = 0; i < cardPairsToSwap; ++i)
                {
                    Card card1 = GetRandomCard(cards);
                    Card card2 = GetRandomCard(cards);
                    if (card1 != null && card2 != null)
                    {
                        GameManager.VFXManager.AddEffect(new RandomSwapVFX(card1, card2));
                    }
                    else { break; }
                }
                CharacterPopup.Activate((CharacterPopup.Character)Random.Range((int)CharacterPopup.Character.JILL, (int)CharacterPopup.Character.OLINA));
            }

            // Non-powerup cards are marked Unclearable and matches are recomputed so that nothing
            // clears while the swap effects are playing or queued.
            foreach(var card in cardManager.ActiveCards)
            {
                if (card.Type != CardType.PowerupCard)
                    card.AddFlag(CardFlags.Unclearable);
            }

            cardManager.UpdateMatches(true);

            while(GameManager.VFXManager.AreMajorEffectsPlaying || GameManager.VFXManager.AreMajorEffectsQueued() || GameplayScreen.IsInMajorEffectState)
            {
                yield return null;
            }


            // Lifts the lock only once no major effect is playing or queued and the screen has
            // left its major-effect state, then recomputes matches.
            foreach(var card in cardManager.ActiveCards)
            {
                if(card.Type != CardType.PowerupCard)
                    card.RemoveFlag(CardFlags.Unclearable);
            }
            cardManager.UpdateMatches(true);
        }
    }
}
