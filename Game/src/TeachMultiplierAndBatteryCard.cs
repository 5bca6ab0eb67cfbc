/*
 * Runs a tutorial as a state machine over the States enum, in a pre-game part and an in-game part.
 * InitializeScenario starts the pre-game chain. It waits for the powerup selection screen,
 * requires a HotterHand purchase and shows a follow-up popup, then points an arrow at the play
 * button until the screen changes. SetupGameRules starts the in-game chain on its own: hot hands
 * are blocked while a three-card pickup swipe is taught, and after a few seconds of play the
 * multiplier meter is explained with the game paused. Most coroutines end by calling GotoState for
 * the next step, and DeinitializeScenario stops them all and hides the popups and graphics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeachMultiplierAndBatteryCard : Scenario {
    /// <summary>
    /// Seconds of normal play between the end of the pickups lesson and the multiplier meter popup.
    /// </summary>
    private const float ALLOW_PLAY_TIME = 5.0f;

    public TutorialPopup explainBuyPowerupPopup;
    public TutorialPopup explainAutoPowerupPopup;
    public TutorialPopup postBuyPopup;
    public TutorialPopup explainPickupsPopup;
    public TutorialPopup explainMultiplierMeterPopup;
    public HandGraphic hand;

    public ArrowGraphic arrow;
    public Vector3 arrowPlayButtonLocation;

    enum States {
        WaitForPowerupScreen,
        WaitForPowerupBuy,
        ExplainPreGamePowerups,
        PostBuyPressPlay,
        ExplainPickups,
        ExplainMultiplier,
        FinishGame,
        Disabled
    }

    protected override void InitializeScenario() {
        GotoState(( int )States.WaitForPowerupScreen);
    }

    protected override void DeinitializeScenario() {
        // Coroutines are stopped first, so a waiting step cannot resume and reactivate a popup or
        // change state after the graphics below are hidden.
        StopAllCoroutines();

        explainBuyPowerupPopup.Deactivate();
        explainAutoPowerupPopup.Deactivate();
        postBuyPopup.Deactivate();
        explainPickupsPopup.Deactivate();
        explainMultiplierMeterPopup.Deactivate();
        hand.Deactivate();

        arrow.Deactivate();
    }

    protected override void SetupGameRules() {
        // force hot hand to always be false
        hotHand = ScreenManager.GameplayScreen.HotHand;
        hotHand.AllowNewHotHands( false );

        GotoState(( int )States.ExplainPickups);
    }

    protected override void EndGameRules() {
        GotoState( ( int )States.Disabled );
    }

    protected override void StartState( int newState ) {
        switch( ( States )newState ) {
            case States.WaitForPowerupScreen:
                StartCoroutine( WaitForPowerupScreenCoroutine() );
                break;
            case States.WaitForPowerupBuy:
                // The next-screen button stays unclickable until a powerup is bought;
                // WaitForUserToPressPlayCoroutine and EndState for PostBuyPressPlay make it
                // clickable again.
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = false;
                StartCoroutine( WaitForUserToBuyPowerupCoroutine( explainBuyPowerupPopup, hand, PowerupType.HotterHand, ( int )States.ExplainPreGamePowerups ) );
                break;
            case States.ExplainPreGamePowerups:
                StartCoroutine( DisplayPopupThenProceedCoroutine( explainAutoPowerupPopup, ( int )States.PostBuyPressPlay ) );
                break;
            case States.PostBuyPressPlay:
                StartCoroutine( WaitForUserToPressPlayCoroutine() );
                break;
            case States.ExplainPickups:
                StartCoroutine( ExplainPickups() );
                break;
            case States.ExplainMultiplier:
                StartCoroutine( ExplainMultiplier() );
                break;
            case States.FinishGame:
                // Removing before adding keeps GameEnded subscribed only once, even if FinishGame
                // is entered again.
                GameplayScreen.GameplayEnded -= GameEnded;
                GameplayScreen.GameplayEnded += GameEnded;
                break;

            case States.Disabled:
                break;

            default:
                Debug.LogError( "Invalid State: " + newState );
                break;
        }
    }

    protected override void EndState( int oldState ) {
        switch( ( States )oldState ) {
            case States.WaitForPowerupScreen:
                break;
            case States.WaitForPowerupBuy:
                break;
            case States.PostBuyPressPlay:
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;
                break;
            default:
                break;
        }
    }

    private IEnumerator WaitForPowerupScreenCoroutine() {
        while( ScreenManager.CurrentScreen != GameScreenType.PowerupSelection ) {
            yield return null;
        }

        GotoState(( int )States.WaitForPowerupBuy);
    }

    private IEnumerator WaitForUserToPressPlayCoroutine() {
        postBuyPopup.Activate();
        ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;

        arrow.Activate( arrowPlayButtonLocation, true );
        arrow.SetAngle( 90f );

        bool playPressed = false;
        // Any screen change sets the flag, not only pressing play; the lambda writes to the
        // captured local, and the polling loop below reads it.
        System.Action<GameScreenType> callback = ( GameScreenType next ) => { playPressed = true; };

        ScreenManager.ScreenChanged += callback;

        while( !playPressed ) {
            yield return null;
        }

        // ScreenChanged is raised through the ScreenManager type, so without this the handler
        // would keep running on later screen changes.
        ScreenManager.ScreenChanged -= callback;
        postBuyPopup.Deactivate();
        arrow.Deactivate();
    }

    private IEnumerator ExplainPickups() {
        while( !HasInteractiveGameplayStarted() ) {
            yield return null;
        }

        timeManager.PauseTimer( true );
        DarkenCards( cardManager.ActiveCards );

        // Only the cards at (1, 4), (2, 4) and (3, 4) stay lit, and the swipe hand below is placed
        // on (2, 4), the middle of the three.
        LightenCardAtLocation( 1, 4 );
        LightenCardAtLocation( 2, 4 );
        LightenCardAtLocation( 3, 4 );

        cardManager.UpdateMatches();

        Settings.ScreenTraversal.DisablePauseButton = true;
        hand.Activate( HandGraphic.AnimNames.Swipe2Horiz, gameBoard.GlobalBoardSlotPositions[new Vector2( 2, 4 )] );

        explainPickupsPopup.Activate();
        bool isCleared = false;

        // Any special card trigger ends the lesson and relights every active card, not only the
        // three highlighted ones.
        System.Action<Card> callback = ( Card card ) => {
            LightenCards( cardManager.ActiveCards );
            isCleared = true;
        };
        
        Card.SpecialCardTriggeredEvent += callback;

        while( !isCleared ) {
            yield return null;
        }

        Card.SpecialCardTriggeredEvent -= callback;
        Settings.ScreenTraversal.DisablePauseButton = false;
        hand.Deactivate();

        explainPickupsPopup.PlayOutro();
        timeManager.PauseTimer( false );
        // Hot hands were blocked in SetupGameRules and are allowed again only once this lesson
        // ends.
        hotHand.AllowNewHotHands( true );

        GotoState( ( int )States.ExplainMultiplier );
    }

    private IEnumerator ExplainMultiplier() {
        yield return new WaitForSeconds( ALLOW_PLAY_TIME );

        explainMultiplierMeterPopup.Activate();
        arrow.Activate( UIManager.MultiplierMeterLocation, false );
        // Moves the arrow 50 units down from the local position Activate gave it (local y 200
        // becomes 150), then rotates it to point at the meter.
        arrow.Move( arrow.gameObject.transform.localPosition + new Vector3( 0.0f, -50.0f, 0.0f ), true );
        arrow.SetAngle( -90.0f );

        // The game stays paused behind a dark input blocker, with the pause button disabled, until
        // the popup reports IsDone.
        timeManager.PauseGame( true );
        UIManager.ToggleUIElement( UIElement.InputBlockerDark, true );
        Settings.ScreenTraversal.DisablePauseButton = true;

        while( !explainMultiplierMeterPopup.IsDone ) {
            yield return null;
        }

        Settings.ScreenTraversal.DisablePauseButton = false;
        arrow.Deactivate();

        timeManager.PauseGame( false );
        UIManager.ToggleUIElement( UIElement.InputBlockerDark, false );

        GotoState( ( int )States.FinishGame );
    }

    private void GameEnded() {
        GameplayScreen.GameplayEnded -= GameEnded;

        AnalyticsManager.LogTutorialEventReached( "Game_Ended", "307" );
    }
}
