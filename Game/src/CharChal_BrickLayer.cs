/*
 * Challenge that repeatedly waits a random delay, shows a character popup, and hands a randomly
 * chosen active poker card to a BrickLayerVFX effect, up to maxBricks times. SetupGameRules loads
 * the effect and hooks gameplay start and end. Start launches the loop; end stops it and unhooks
 * both handlers. The one effect instance made in InitializeScenario is reused for every brick.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharChal_BrickLayer : Scenario
{
    #region Scenario Data
    public float minDelay = 5f;
    public float maxDelay = 7f;

    public int maxBricks = 10;
    #endregion

    #region Private Members
    private BrickLayerVFX	vfx;
    #endregion

    #region Base Class Overrides
    protected override void InitializeScenario()
    {
        vfx = new BrickLayerVFX();
    }

    protected override void SetupGameRules()
    {
        vfx.LoadContent();

        GameplayScreen.InteractiveGameplayStarted += GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += GameplayEnded;
    }

    protected override void DeinitializeScenario()
    {
        vfx.UnloadContent();

        // Also unhooks if gameplay never ended; removing a handler that is not subscribed does
        // nothing.
        GameplayEnded();
    }
    #endregion

    #region Event Handlers
    private void GameplayStarted()
    {
        StartCoroutine(UpdateCoroutine());
    }

    private void GameplayEnded()
    {
        // Stop the update
        StopAllCoroutines();

        GameplayScreen.InteractiveGameplayStarted -= GameplayStarted;
        GameplayScreen.InteractiveGameplayEnded -= GameplayEnded;
    }
    #endregion

    #region Implementation
    private IEnumerator UpdateCoroutine()
    {
        int numBricksSpawned = 0;

        // This is a do-while, so one brick is attempted even when maxBricks is 0 or less. Only
        // passes that find a poker card count, and a pass with none starts over with a fresh
        // delay.
        do
        {
            // Delay
            float delay = UnityEngine.Random.Range(minDelay, maxDelay);
            // The delay is split around the first popup, so a delay of 6 gives 3 seconds, the
            // popup, then 3 more seconds. The integer Random.Range excludes its upper bound, hence
            // the + 1 in the popup ranges.
            yield return new WaitForSeconds(delay * 0.5f);

            // Fire popup
            CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.BrickLayer1, (int)CharCha_Popups.BrickLayer2 + 1));

            yield return new WaitForSeconds(delay * 0.5f);

            while (!GameplayScreen.IsInGamePlayState || !cardManager.IsClearingDone || AreAnyCardsSwapping())
            {
                yield return null;
            }

            // Find pokercards
            List<Card> potentials = cardManager.ActiveCards.Where((Card c) => c is PokerCard).ToList();

            // If anyone exists
            if (potentials != null && potentials.Count > 0)
            {
                // Fire 2nd popup
                CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.BrickLayer3, (int)CharCha_Popups.BrickLayer5 + 1));

                // Select one at random
                vfx.SetCard(potentials[UnityEngine.Random.Range(0, potentials.Count)]);
                GameManager.VFXManager.AddEffect(vfx);

                // The next delay begins only after every major effect, queued or playing, has
                // finished.
                while (GameManager.VFXManager.AreMajorEffectsPlaying ||
                       GameManager.VFXManager.AreMajorEffectsQueued() ||
                       GameplayScreen.IsInMajorEffectState)
                {
                    yield return null;
                }

                ++numBricksSpawned;
            }
        }
        while (numBricksSpawned < maxBricks);
        yield break;
    }
    #endregion
}
