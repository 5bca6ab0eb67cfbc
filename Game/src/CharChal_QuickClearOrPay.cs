/*
 * Challenge that, on each multiplier meter decay, calls OverrideMultiplier(1, 0) and shows a
 * popup. GameplayEnded removes both handlers and also runs on deinitialization.
 */
using UnityEngine;

public class CharChal_QuickClearOrPay : Scenario
{
    #region Base Class Overrides
    protected override void InitializeScenario()
    {
    }

    protected override void SetupGameRules()
    {
        MultiplierManager.MeterDecayEvent += MultiplierDecayCallback;
        GameplayScreen.InteractiveGameplayEnded += GameplayEnded;
    }

    private void GameplayEnded()
    {
        MultiplierManager.MeterDecayEvent -= MultiplierDecayCallback;
        GameplayScreen.InteractiveGameplayEnded -= GameplayEnded;
    }

    private void MultiplierDecayCallback()
    {
        // Reset the multiplier so it doesn't rise
        multiManager.OverrideMultiplier(1, 0);

        // Popup
        CharacterPopup.Activate((int)CharCha_Popups.QuickPop1);
    }

    /// <summary>
    /// Reuses GameplayEnded so the handlers come off even if gameplay did not end; removing a
    /// handler that is absent does nothing.
    /// </summary>
    protected override void DeinitializeScenario()
    {
        GameplayEnded();
    }
    #endregion
}
