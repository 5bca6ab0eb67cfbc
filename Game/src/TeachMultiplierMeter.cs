/*
 * Teaches the multiplier meter, but only to a player who has not passed the current level; for
 * anyone else the scenario goes straight to Disabled. When it runs, it blocks hot hands and waits
 * for interactive play. It then pauses the game behind an input blocker, with an arrow on the
 * meter, until the popup is done. Afterwards it restores hot hands, the game and input, and
 * disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeachMultiplierMeter : Scenario {
    /// <summary>
    /// A tenth of a second of play once input starts, before the popup and the pause take over.
    /// </summary>
    private const float ALLOW_PLAY_TIME = 0.1f;

    public TutorialPopup explainMultiplierMeterPopup;
    public ArrowGraphic arrow;

    enum States {
        ExplainMultiplier,
        Disabled
    }

    protected override void DeinitializeScenario() {
        StopAllCoroutines();

        explainMultiplierMeterPopup.Deactivate();
        arrow.Deactivate();
    }

    protected override void SetupGameRules() {
        hotHand = ScreenManager.GameplayScreen.HotHand;

        // Hot hands are blocked only on the path that shows the lesson, and ExplainMultiplier
        // allows them again when it finishes.
        if( UserData.HasUserPassedCurrentLevel() ) {
            GotoState( ( int )States.Disabled );
        } else {
            hotHand.AllowNewHotHands( false );
            GotoState(( int )States.ExplainMultiplier );
        }
    }

    protected override void EndGameRules() {
        GotoState( ( int )States.Disabled );
    }

    protected override void StartState( int newState ) {
        switch( ( States )newState ) {
            case States.ExplainMultiplier:
                StartCoroutine( ExplainMultiplier() );
                break;

            case States.Disabled:
                break;
        }
    }

    private IEnumerator ExplainMultiplier() {
        while( !HasInteractiveGameplayStarted() ) {
            yield return null;
        }

        yield return new WaitForSeconds( ALLOW_PLAY_TIME );

        explainMultiplierMeterPopup.Activate();
        arrow.Activate( UIManager.MultiplierMeterLocation, false );
        arrow.Move( arrow.gameObject.transform.localPosition + new Vector3( 0.0f, -50.0f, 0.0f ), true );
        arrow.SetAngle( -90.0f );

        timeManager.PauseGame( true );
        UIManager.ToggleUIElement( UIElement.InputBlocker, true );
        Settings.ScreenTraversal.DisablePauseButton = true;

        while( !explainMultiplierMeterPopup.IsDone ) {
            yield return null;
        }

        Settings.ScreenTraversal.DisablePauseButton = false;
        arrow.Deactivate();
        hotHand.AllowNewHotHands( true );

        timeManager.PauseGame( false );
        UIManager.ToggleUIElement( UIElement.InputBlocker, false );

        GotoState( ( int )States.Disabled );
    }
}
