/*
 * Teaches buying and triggering powerups, and then the hot hand, as a state machine over the
 * States enum. InitializeScenario drives the pre-game chain: it waits for the powerup selection
 * screen, requires a SuitDestroyer purchase, shows the on-board powerups popup, then points at the
 * play button until the screen changes. SetupGameRules, separately, pauses the timer and blocks
 * hot hands, and ExplainPowerupTrigger then makes the player activate the powerup at slot (0, 0).
 * After 10 seconds of play a hot hand is forced and explained with the game paused. Analytics
 * handlers are then attached for the rest of the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeachPowerupsAndHotHand : Scenario {
    /// <summary>
    /// Seconds counted down before the hot hand is forced; at 60 frames a second the countdown
    /// takes about 600 frames.
    /// </summary>
    private const float TIME_BEFORE_HOT_HAND = 10.0f;

    public TutorialPopup explainBuyPopup;
    public TutorialPopup explainOnBoardPowerups;
    public TutorialPopup postBuyPopup;
    public TutorialPopup explainTriggerPopup;
    public TutorialPopup explainHotHandPopup;
    public HandGraphic hand;

    public ArrowGraphic arrow;
    public Vector3 arrowPlayButtonLocation;
    /// <summary>
    /// Position the arrow is placed at while the hot hand popup is shown.
    /// </summary>
    public Vector3 arrowHotHandLocation;

    enum States {
        WaitForPowerupScreen,
        WaitForPowerupBuy,
        ExplainOnBoardPowerups,
        PostBuyPressPlay,
        ExplainPowerupTrigger,
        PlayGameTillHotHand,
        FinishGame,
        Disabled
    }

    protected override void InitializeScenario() {
        GotoState( ( int )States.WaitForPowerupScreen );
    }

    protected override void DeinitializeScenario() {
        StopAllCoroutines();

        explainBuyPopup.Deactivate();
        postBuyPopup.Deactivate();
        explainTriggerPopup.Deactivate();
        explainHotHandPopup.Deactivate();
        hand.Deactivate();
    }

    protected override void SetupGameRules() {
        // force hot hand to always be false
        hotHand = ScreenManager.GameplayScreen.HotHand;
        hotHand.AllowNewHotHands( false );
        // The timer stays paused through the trigger lesson and runs again only when
        // PlayGameTillHotHandCoroutine starts.
        timeManager.PauseTimer( true );
        GotoState( ( int )States.ExplainPowerupTrigger );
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
                // Locks the next-screen button until the purchase is made;
                // WaitForUserToPressPlayCoroutine unlocks it, and so does EndState on leaving
                // PostBuyPressPlay.
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = false;
                StartCoroutine( WaitForUserToBuyPowerupCoroutine( explainBuyPopup, hand, PowerupType.SuitDestroyer, ( int )States.ExplainOnBoardPowerups ) );
                break;
            case States.ExplainOnBoardPowerups:
                StartCoroutine( DisplayPopupThenProceedCoroutine( explainOnBoardPowerups, ( int )States.PostBuyPressPlay ) );
                break;
            case States.PostBuyPressPlay:
                StartCoroutine( WaitForUserToPressPlayCoroutine() );
                break;
            case States.ExplainPowerupTrigger:
                StartCoroutine( ExplainPowerupTriggerCoroutine() );
                break;
            case States.PlayGameTillHotHand:
                StartCoroutine( PlayGameTillHotHandCoroutine() );
                break;
            case States.FinishGame:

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
            case States.ExplainPowerupTrigger:
                break;
            default:
                break;
        }
    }

    private IEnumerator WaitForPowerupScreenCoroutine() {
        while( ScreenManager.CurrentScreen != GameScreenType.PowerupSelection ) {
            yield return null;
        }

        GotoState( ( int )States.WaitForPowerupBuy );
    }

    private IEnumerator WaitForUserToPressPlayCoroutine() {
        postBuyPopup.Activate();
        ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;

        arrow.Activate( arrowPlayButtonLocation, true );
        arrow.SetAngle( 90f );

        bool playPressed = false;
        // Any screen change counts as pressing play; the flag is a captured local, so the polling
        // loop sees the lambda's write.
        System.Action<GameScreenType> callback = ( GameScreenType next ) => { playPressed = true; };

        ScreenManager.ScreenChanged += callback;

        while( !playPressed ) {
            yield return null;
        }

        ScreenManager.ScreenChanged -= callback;
        postBuyPopup.Deactivate();
        arrow.Deactivate();
    }

    private IEnumerator ExplainPowerupTriggerCoroutine() {
        bool boardUpdated = false;

        {
            // Each wait sits in its own block so that both can declare a local named callback.
            // This one proceeds only after at least one BoardUpdated event has fired and gameplay
            // is in its play state, so slot (0, 0) is highlighted on a built board.
            System.Action callback = () => { boardUpdated = true; };
            CardManager.BoardUpdated += callback;

            while( !( boardUpdated && GameplayScreen.IsInGamePlayState ) ) {
                yield return null;
            }

            CardManager.BoardUpdated -= callback;
        }

        // Clears pending matches before the board is dimmed and the tap on (0, 0) is demonstrated.
        GameManager.CardManager.CleanupAllMatches();

        explainTriggerPopup.Activate();
        hand.Activate( HandGraphic.AnimNames.Press, gameBoard.GlobalBoardSlotPositions[new Vector2( 0, 0 )] );
        Settings.ScreenTraversal.DisablePauseButton = true;

        DarkenCards( cardManager.ActiveCards );
        LightenCardAtLocation( 0, 0 );

        bool powTriggered = false;

        {
            // Activation of any powerup type ends the wait and relights every active card.
            System.Action<PowerupType> callback = ( PowerupType pow ) => {
                powTriggered = true;
                LightenCards( cardManager.ActiveCards );
            };

            Powerup.PowerupActivated += callback;

            while( !powTriggered ) {
                yield return null;
            }

            Powerup.PowerupActivated -= callback;
        }

        explainTriggerPopup.Deactivate();
        hand.Deactivate();
        Settings.ScreenTraversal.DisablePauseButton = false;

        GotoState( ( int )States.PlayGameTillHotHand );
    }

    private IEnumerator PlayGameTillHotHandCoroutine() {
        timeManager.PauseTimer( false );
        float time = TIME_BEFORE_HOT_HAND;

        // The countdown subtracts each frame's Time.deltaTime rather than going through
        // timeManager.
        while( time > 0f ) {
            time -= Time.deltaTime;
            yield return null;
        }
        bool hotHandReady = false;
        // Hot hands, blocked since SetupGameRules, are allowed again just before one is forced
        // with a three-of-a-kind match type.
        hotHand.AllowNewHotHands( true );

        hotHand.TriggerHotHand( MatchType.ThreeOfAKind, null, () => {
            hotHandReady = true;
        } );

        // The loop waits for both the callback and card clearing to finish before the explanation
        // begins.
        while( !hotHandReady || !cardManager.IsClearingDone ) {
            yield return null;
        }

        // Pauses the game and the multiplier, blocks input and dims the cards while the hot hand
        // popup is read.
        timeManager.PauseGame( true );
        multiManager.Pause();
        UIManager.ToggleUIElement( UIElement.InputBlocker, true );

        DarkenCards( cardManager.ActiveCards );
        explainHotHandPopup.Activate();
        Settings.ScreenTraversal.DisablePauseButton = true;

        arrow.Activate( arrowHotHandLocation, true );
        arrow.SetAngle( -90f );

        while( !explainHotHandPopup.IsDone ) {
            yield return null;
        }

        Settings.ScreenTraversal.DisablePauseButton = false;
        arrow.Deactivate();

        timeManager.PauseGame( false );
        multiManager.Unpause();

        LightenCards( cardManager.ActiveCards );
        // Matches are recomputed after the cards are relit and before input is unblocked.
        cardManager.UpdateMatches( true );
        UIManager.ToggleUIElement( UIElement.InputBlocker, false );

        // Both handlers are attached only after the hot hand lesson finishes. GameEnded removes
        // both, and HotHandAnalytics removes itself after its first call, so each logs at most
        // once per subscription.
        GameplayScreen.GameplayEnded += GameEnded;

        HotHand.HotHandSuccess += HotHandAnalytics;

        GotoState( ( int )States.FinishGame );
    }

    private void GameEnded() {
        GameplayScreen.GameplayEnded -= GameEnded;
        HotHand.HotHandSuccess -= HotHandAnalytics;

        AnalyticsManager.LogTutorialEventReached( "Game_Ended", "207" );
    }

    private void HotHandAnalytics() {
        AnalyticsManager.LogTutorialEventReached( "Hot Hand Success Cleared", "206.1" );
        HotHand.HotHandSuccess -= HotHandAnalytics;
    }
}
