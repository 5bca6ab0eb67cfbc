/*
 * Challenge that shows three timed character popups: one when interactive gameplay starts, one at
 * half time left and one at a quarter left. Each handler unsubscribes itself, so each popup fires
 * at most once per setup.
 */
using UnityEngine;

public class CharChal_Only60SecToPlay : Scenario
{
    #region Base Class Overrides
    protected override void SetupGameRules()
    {
        GameplayScreen.InteractiveGameplayStarted += HandleInteractiveGameplayStarted;
        GameManager.TimeManager.HalfLeft += HandleHalfLeft;
        GameManager.TimeManager.OneQuarterLeft += HandleOneQuarterLeft;
    }

    private void HandleOneQuarterLeft()
    {
        CharacterPopup.Activate((int)CharCha_Popups.Only60SecToPlay3);
        GameManager.TimeManager.OneQuarterLeft -= HandleOneQuarterLeft;
    }

    private void HandleHalfLeft()
    {
        CharacterPopup.Activate((int)CharCha_Popups.Only60SecToPlay2);
        GameManager.TimeManager.HalfLeft -= HandleHalfLeft;
    }

    private void HandleInteractiveGameplayStarted()
    {
        CharacterPopup.Activate((int)CharCha_Popups.Only60SecToPlay1);
        GameplayScreen.InteractiveGameplayStarted -= HandleInteractiveGameplayStarted;
    }
    #endregion
}
