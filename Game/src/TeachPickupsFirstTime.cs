/*
 * Teaches pickups to a player who has not passed the current level; a returning player goes
 * straight to Disabled. Once input starts, the timer pauses and every card except those at (1, 4),
 * (2, 4) and (3, 4) is dimmed. A hand then shows a swipe from (2, 4) while the pause button is
 * disabled. The first special card trigger relights every card, hides the hand and plays the
 * popup's outro. It also resumes the timer, allows hot hands again and disables the scenario.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeachPickupsFirstTime : Scenario {
    public TutorialPopup explainPickupsPopup;
    public HandGraphic hand;

    enum States {
        ExplainPickups,
        Disabled
    }

    protected override void DeinitializeScenario() {
        StopAllCoroutines();
        explainPickupsPopup.Deactivate();
        hand.Deactivate();
    }

    protected override void SetupGameRules() {
        hotHand = ScreenManager.GameplayScreen.HotHand;

        if( !UserData.HasUserPassedCurrentLevel() ) { // First time player
            // Hot hands stay blocked until the pickup lesson ends, so none can start during the
            // swipe demonstration.
            hotHand.AllowNewHotHands( false );
            GotoState( ( int )States.ExplainPickups );
        } else {
            GotoState( ( int )States.Disabled );
        }
    }

    protected override void EndGameRules() {
        GotoState( ( int )States.Disabled );
    }

    protected override void StartState( int newState ) {
        switch( ( States )newState ) {
            case States.ExplainPickups:
                StartCoroutine( ExplainPickups() );
                break;
        } 
    }

    private IEnumerator ExplainPickups() {
        while( !HasInteractiveGameplayStarted() ) {
            yield return null;
        }

        timeManager.PauseTimer( true );
        DarkenCards( cardManager.ActiveCards );

        LightenCardAtLocation( 1, 4 );
        LightenCardAtLocation( 2, 4 );
        LightenCardAtLocation( 3, 4 );

        cardManager.UpdateMatches();

        Settings.ScreenTraversal.DisablePauseButton = true;
        hand.Activate( HandGraphic.AnimNames.Swipe2Horiz, gameBoard.GlobalBoardSlotPositions[new Vector2( 2, 4 )] );

        explainPickupsPopup.Activate();
        bool isCleared = false;

        System.Action<Card> callback = ( Card card ) => {
            LightenCards( cardManager.ActiveCards );
            isCleared = true;
        };

        Card.SpecialCardTriggeredEvent += callback;

        while( !isCleared ) {
            yield return null;
        }

        // The event is raised through the Card type, so the handler must be removed or it would
        // keep relighting cards on later triggers.
        Card.SpecialCardTriggeredEvent -= callback;
        Settings.ScreenTraversal.DisablePauseButton = false;
        hand.Deactivate();

        explainPickupsPopup.PlayOutro();
        timeManager.PauseTimer( false );
        hotHand.AllowNewHotHands( true );

        GotoState( ( int )States.Disabled );
    }
}
