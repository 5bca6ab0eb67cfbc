/*
 * Tutorial scenario for a player who has not passed the current level. As soon as interactive
 * gameplay starts, it freezes play, darkens the cards, blocks input and shows a hot hand popup
 * with an arrow, then restores everything once the popup reports it is done. SetupGameRules also
 * stores the gameplay screen's HotHand in the inherited hotHand field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeachHotHand : Scenario
{
    private enum States
    {
        PlayGameTillHotHand,
        Disabled
    }

    public TutorialPopup explainHotHandPopup;

    public ArrowGraphic arrow;
    public Vector3 arrowHotHandLocation;

    protected override void InitializeScenario()
    {
        
    }

    protected override void DeinitializeScenario()
    {
        this.StopAllCoroutines();
        this.explainHotHandPopup.Deactivate();
        this.arrow.Deactivate();
    }

    protected override void SetupGameRules()
    {
        this.hotHand = ScreenManager.GameplayScreen.HotHand;

        if (UserData.HasUserPassedCurrentLevel())
        {
            this.GotoState((int)States.Disabled);
        }
        else
        {
            this.GotoState((int)States.PlayGameTillHotHand);
        }
    }

    protected override void EndGameRules()
    {
        this.GotoState((int)States.Disabled);
    }

    protected override void StartState(int newState)
    {
        if (newState == (int)States.PlayGameTillHotHand)
        {
            this.StartCoroutine(PlayGameTillHotHandCoroutine());
        }
    }

    protected override void EndState(int oldState)
    {
    }

    private IEnumerator PlayGameTillHotHandCoroutine()
    {
        while (this.HasInteractiveGameplayStarted() == false)
        {
            yield return null;
        }

        // Game time, multiplier, input blocker and pause button are all locked for the popup and
        // released only after IsDone turns true.
        this.timeManager.PauseGame(true);

        this.multiManager.Pause();

        UIManager.ToggleUIElement(UIElement.InputBlocker, true);

        // Darken Cards
        this.DarkenCards(this.cardManager.ActiveCards);

        this.explainHotHandPopup.Activate();

        Settings.ScreenTraversal.DisablePauseButton = true;

        this.arrow.Activate(this.arrowHotHandLocation, true);
        this.arrow.SetAngle(-90f);

        // Polls once per frame until the popup reports completion.
        while (this.explainHotHandPopup.IsDone == false)
        {
            yield return null;
        }

        Settings.ScreenTraversal.DisablePauseButton = false;

        this.arrow.Deactivate();

        this.timeManager.PauseGame(false);

        this.multiManager.Unpause();

		this.LightenCards(this.cardManager.ActiveCards);

		// Matches are refreshed after the cards are relit and before the input blocker is lifted.
		this.cardManager.UpdateMatches(true);

        UIManager.ToggleUIElement(UIElement.InputBlocker, false);

        this.GotoState((int)States.Disabled);
    }
}
