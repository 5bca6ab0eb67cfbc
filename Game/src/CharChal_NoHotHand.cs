/*
 * Challenge that calls NegativeHotHands with hotHandDelayTimeInSec at setup and shows a random
 * character popup on each HotHandSuccess. When interactive gameplay ends, it unhooks both handlers
 * and calls ResetHotHands.
 */
using UnityEngine;

public class CharChal_NoHotHand : Scenario
{
    #region Scenario Data
    public int hotHandDelayTimeInSec = 1;
    #endregion

    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        HotHand.HotHandSuccess += HandleHotHandSuccess;
        GameplayScreen.InteractiveGameplayEnded += GameplayEnded;

        ScreenManager.GameplayScreen.HotHand.NegativeHotHands(hotHandDelayTimeInSec);
    }

    private void HandleHotHandSuccess()
    {
        // Fire a popup
        CharacterPopup.ActivateRandom();
    }

    private void GameplayEnded()
    {
        HotHand.HotHandSuccess -= HandleHotHandSuccess;
        ScreenManager.GameplayScreen.HotHand.ResetHotHands();
        GameplayScreen.InteractiveGameplayEnded -= GameplayEnded;
    }
    #endregion
}
