/*
 * Scenario that waits for interactive play to begin, then pauses the game and shows a bonus popup
 * behind a dark input blocker. When the player closes the popup it pays chipReward chips, restores
 * input and time, and shuts itself down. InitializeScenario starts the coroutine that does all of
 * this, and the other overrides are empty.
 */
using UnityEngine;
using System.Collections;

public class AwardFirstPostTutorialGame : Scenario
{
    #region Data Members
    public TutorialPopup giveBonusChips;

    public int chipReward = 1000;
    #endregion

    #region Base Class Overrides
    protected override void InitializeScenario()
    {
        StartCoroutine(GiveBonusCoroutine());
    }

    /// <summary>
    /// Only stops the coroutine and hides the popup; unpausing and removing the input blocker are
    /// done by the coroutine's own closing steps.
    /// </summary>
    protected override void DeinitializeScenario()
    {
        // Stop the coroutine
        StopAllCoroutines();

        giveBonusChips.Deactivate();
    }

    protected override void SetupGameRules()
    {}

    protected override void StartState(int newState)
    {}

    protected override void EndState(int oldState)
    {}
    #endregion

    #region Custom Implementation
    private IEnumerator GiveBonusCoroutine()
    {
        // Wait for interactive gameplay to start
        while(!HasInteractiveGameplayStarted())
        {
            yield return null;
        }

        // Pause game
        timeManager.PauseGame(true);

        // Show popup
        giveBonusChips.Activate();
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);

        // Wait for the player to close the popup
        while(!giveBonusChips.IsDone)
        {
            yield return null;
        }

        // Give chips
        GameManager.ChipManager.Score(chipReward);

        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        timeManager.PauseGame(false);

        // Deactivate
        DeinitializeScenario();

        yield break;
    }

    #endregion
}
