/*
 * Runs a repeating challenge loop during interactive gameplay that flips random cards and briefly
 * locks the board. When gameplay starts, the HAL popup is shown and UpdateCoroutine is launched.
 * Ending gameplay or deinitializing stops every coroutine and drops both event handlers. Each
 * cycle waits a random talk delay, shows a character popup and waits a second random delay. It
 * then waits for a settled board before queuing flip effects, marks non-powerup cards Unclearable,
 * and clears the flag once major effects finish.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class CharChal_RandomCardFlip : Scenario
{
    /// <summary>
    /// Each delay is drawn with the float Random.Range, which can return either bound; for example,
    /// 2.0 to 3.0 seconds pass before a character speaks.
    /// </summary>
    public float minTalkTimeRange = 2.0f;
    public float maxTalkTimeRange = 3.0f;
    public float minTimeRange = 5.0f;
    public float maxTimeRange = 7.0f;
    /// <summary>
    /// Upper bound on cards picked per cycle; fewer are chosen if GetRandomCard returns null first.
    /// </summary>
    public int cardsToFlip = 3;

    protected override void SetupGameRules()
    {
        GameplayScreen.InteractiveGameplayStarted += GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += GameplayEnded;
    }

    void GameplayStarted()
    {
        CharacterPopup.Activate(CharacterPopup.Character.HAL);
        StartCoroutine(UpdateCoroutine());
    }

    void GameplayEnded()
    {
        StopAllCoroutines();
        GameplayScreen.InteractiveGameplayStarted -= GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded -= GameplayEnded;
    }

    protected override void DeinitializeScenario()
    {
        GameplayEnded();
    }

    IEnumerator UpdateCoroutine()
    {
        while(true)
        {
            /* wait a sec before talking*/
            yield return new WaitForSeconds(Random.Range(minTalkTimeRange, maxTalkTimeRange));
            // The int overload of Random.Range excludes its max, so TONY itself is never picked,
            // only characters from BOB up to the one before it.
            CharacterPopup.Activate((CharacterPopup.Character)Random.Range((int)CharacterPopup.Character.BOB, (int)CharacterPopup.Character.TONY));

            yield return new WaitForSeconds(Random.Range(minTimeRange, maxTimeRange));

            // Polls each frame so that no flip starts while gameplay is not in its play state,
            // clears are running or a swap is in progress.
            while(!GameplayScreen.IsInGamePlayState || !cardManager.IsClearingDone || AreAnyCardsSwapping())
            {
                yield return null;
            }

            // Captured before the new flips are queued, so it lists only cards already face down
            // at this point; these get the second effect with false.
            var facedown = cardManager.ActiveCards.Where(c => c.FaceDown).ToList();

            var cards = new List<Card>();
            for(int i = 0; i < cardManager.ActiveCards.Count; ++i)
            {
                if(!cardManager.ActiveCards[i].IsInvalidForFlipping())
                {
                    cards.Add(cardManager.ActiveCards[i]);
                }
            }
            
            // With zero or one eligible card, no effects or popup are queued, but the Unclearable
            // lock below still runs.
            if (cards.Count > 1)
            {
                List<Card> chosen = new List<Card>();
                for(int i = 0; i < cardsToFlip; ++i)
                {
                    Card card = GetRandomCard(cards);
                    if (card != null) { chosen.Add( card); }
                    else { break; }
                }
                
                GameManager.VFXManager.AddEffect(new CardFlipVFX(chosen.ToArray(), true));
                GameManager.VFXManager.AddEffect(new CardFlipVFX(facedown.ToArray(), false));

                CharacterPopup.Activate((CharacterPopup.Character)Random.Range((int)CharacterPopup.Character.JILL, (int)CharacterPopup.Character.OLINA));
            }
            
            // Powerup cards are skipped; every other active card is made Unclearable and matches
            // are recomputed so that nothing clears while the flip effects play or wait in the
            // queue.
            foreach(var card in cardManager.ActiveCards)
            {
                if(card.Type != CardType.PowerupCard)
                    card.AddFlag(CardFlags.Unclearable);
            }
            cardManager.UpdateMatches(true);
            
            while(GameManager.VFXManager.AreMajorEffectsPlaying || GameManager.VFXManager.AreMajorEffectsQueued() || GameplayScreen.IsInMajorEffectState)
            {
                yield return null;
            }
            
            // Undoes the lock in the same way and recomputes matches so that the board is
            // evaluated again without the flag.
            foreach(var card in cardManager.ActiveCards)
            {
                if(card.Type != CardType.PowerupCard)
                    card.RemoveFlag(CardFlags.Unclearable);
            }
            cardManager.UpdateMatches(true);
        }
    }
}
