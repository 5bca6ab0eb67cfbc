/*
 * Tutorial scenario that waits for interactive gameplay to begin, then shows one explanation popup
 * and moves to Disabled once the popup flow finishes. Ending the game rules or tearing the
 * scenario down stops any waiting coroutine and hides the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeachAPowerup : Scenario
{
    public enum States
    {
        WaitForGameplay,
        ExplainPowerup,
        Disabled,
    }

    public TutorialPopup explainPopup;

    protected override void DeinitializeScenario()
    {
        this.StopAllCoroutines();

        this.explainPopup.Deactivate();
    }

    protected override void SetupGameRules()
    {
        this.GotoState((int)States.WaitForGameplay);
    }

    protected override void EndGameRules()
    {
        this.GotoState((int)States.Disabled);
    }

    protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.WaitForGameplay:
                this.StartCoroutine(WaitForGameplayCoroutine());
                break;

            case States.ExplainPowerup:
                this.StartCoroutine(DisplayPopupThenProceedCoroutine(this.explainPopup, (int)States.Disabled));
                break;

            case States.Disabled:
                break;

            default:
                Debug.LogError("Invalid State: " + newState);
                break;
        }
    }

    /// <summary>
    /// Polls once per frame, then switches to ExplainPowerup, whose popup coroutine is given
    /// Disabled as the state to go to next.
    /// </summary>
    private IEnumerator WaitForGameplayCoroutine()
    {
        while (this.HasInteractiveGameplayStarted() == false)
        {
            yield return null;
        }

        this.GotoState((int)States.ExplainPowerup);
    }
}
