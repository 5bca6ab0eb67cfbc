/*
 * Challenge that stops new hot hands at setup. On each multiplier meter decay it shows one of the
 * NoMulti1–NoMulti5 popups, until interactive gameplay ends and both handlers are removed.
 */
using UnityEngine;
using System;

public class CharChal_NoMultiplier : Scenario
{
    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        ScreenManager.GameplayScreen.HotHand.AllowNewHotHands(false);
        MultiplierManager.MeterDecayEvent += MeterDecayEventHandler;
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;
    }

    private void HandleInteractiveGameplayEnded()
    {
        MultiplierManager.MeterDecayEvent -= MeterDecayEventHandler;
        GameplayScreen.InteractiveGameplayEnded -= HandleInteractiveGameplayEnded;
    }

    private void MeterDecayEventHandler()
    {
        CharacterPopup.Activate(UnityEngine.Random.Range((int)CharCha_Popups.NoMulti1, (int)CharCha_Popups.NoMulti5 + 1));
    }
    #endregion
}
