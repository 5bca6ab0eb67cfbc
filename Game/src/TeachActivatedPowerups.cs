/*
 * Tutorial scenario for powerups the player triggers on the board. For a player who has not passed
 * the current level, SetupGameRules enters ExplainPowerupTrigger. That state pauses the timer and
 * multiplier, waits for a board update while gameplay is running, darkens every card except slot
 * (0, 0), points a hand at that slot and waits for any powerup activation before restoring
 * everything. The other states belong to the powerup selection screen: wait for the screen, lock
 * Next until powerupType is bought, show an on-board powerups popup, then re-enable Next with an
 * arrow and wait for a screen change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeachActivatedPowerups : Scenario
{
    private enum States
    {
        WaitForPowerupScreen,
        WaitForPowerupBuy,
        ExplainOnBoardPowerups,
        PostBuyPressPlay,
        ExplainPowerupTrigger,
        Disabled,
    }

    public TutorialPopup explainBuyPopup;
    public TutorialPopup explainOnBoardPowerups;
    public TutorialPopup postBuyPopup;
    public TutorialPopup explainTriggerPopup;

    public HandGraphic hand;
    public ArrowGraphic arrow;
    public Vector3 arrowPlayButtonLocation;

    public PowerupType powerupType = PowerupType.PowerMeterFreeze;

    protected override void InitializeScenario()
    {
        
    }

    protected override void DeinitializeScenario()
    {
        this.StopAllCoroutines();

        this.explainBuyPopup.Deactivate();
        this.postBuyPopup.Deactivate();
        this.explainTriggerPopup.Deactivate();
        this.hand.Deactivate();
        this.arrow.Deactivate();
    }

    protected override void SetupGameRules()
    {
        if (UserData.HasUserPassedCurrentLevel())
        {
            this.GotoState((int)States.Disabled);
        }
        else
        {
            this.GotoState((int)States.ExplainPowerupTrigger);
        }
    }

    protected override void EndGameRules()
    {
        this.GotoState((int)States.Disabled);
    }

    protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.WaitForPowerupScreen:
                this.StartCoroutine(WaitForPowerupScreenCoroutine());
                break;

            case States.WaitForPowerupBuy:
                // Next stays unclickable so the player cannot leave the selection screen before
                // buying; it is turned back on in WaitForUserToPressPlayCoroutine and again when
                // PostBuyPressPlay ends.
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = false;
                this.StartCoroutine(WaitForUserToBuyPowerupCoroutine(this.explainBuyPopup, this.hand, this.powerupType, (int)States.ExplainOnBoardPowerups));
                break;

            case States.ExplainOnBoardPowerups:
                this.StartCoroutine(DisplayPopupThenProceedCoroutine(this.explainOnBoardPowerups, (int)States.PostBuyPressPlay));
                break;

            case States.PostBuyPressPlay:
                this.StartCoroutine(WaitForUserToPressPlayCoroutine());
                break;

            case States.ExplainPowerupTrigger:
                this.StartCoroutine(ExplainPowerupTriggerCoroutine());
                break;

            case States.Disabled:
                break;

            default:
                Debug.LogError("Invalid State: " + newState);
                break;
        }
    }

    protected override void EndState(int oldState)
    {
        switch ((States)oldState)
        {
            case States.WaitForPowerupBuy:
                break;

            case States.PostBuyPressPlay:
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;
                break;

            case States.ExplainPowerupTrigger:
                break;
        }
    }

    /// <summary>
    /// Waits for the powerup selection screen, then a further 0.1 seconds, then for any challenge
    /// popup to close before asking for the purchase.
    /// </summary>
    private IEnumerator WaitForPowerupScreenCoroutine()
    {
        while (ScreenManager.CurrentScreen != GameScreenType.PowerupSelection)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        while (ChallengePopup.IsShowing)
        {
            yield return null;
        }

        this.GotoState((int)States.WaitForPowerupBuy);
    }

    private IEnumerator WaitForUserToPressPlayCoroutine()
    {
        this.postBuyPopup.Activate();
        ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;

        this.arrow.Activate(this.arrowPlayButtonLocation, true);
        this.arrow.SetAngle(90f);

        bool playPressed = false;

        // Any screen change counts as pressing play; the handler is detached after the wait so it
        // does not stay attached to ScreenManager.
        Action<GameScreenType> callback = (GameScreenType next) =>
        {
            playPressed = true;
        };

        ScreenManager.ScreenChanged += callback;

        while (playPressed == false)
        {
            yield return null;
        }

        ScreenManager.ScreenChanged -= callback;

        this.postBuyPopup.Deactivate();
        this.arrow.Deactivate();
    }

    private IEnumerator ExplainPowerupTriggerCoroutine()
    {
        this.timeManager.PauseTimer(true);
        this.multiManager.Pause();

        bool boardUpdated = false;

        {
            // The surrounding braces scope each callback local, so the second block below can
            // reuse the name.
            Action callback = () =>
            {
                boardUpdated = true;
            };

            CardManager.BoardUpdated += callback;

            // The flag stays true after the first BoardUpdated event, so from then on the loop
            // waits only for GameplayScreen to report the gameplay state; both must hold at once.
            while (boardUpdated == false || GameplayScreen.IsInGamePlayState == false)
            {
                yield return null;
            }

            CardManager.BoardUpdated -= callback;
        }

        this.cardManager.CleanupAllMatches();

        // Create Hand
        this.explainTriggerPopup.Activate();
        // The hand points at board slot (0, 0), the same slot left lit below.
        this.hand.Activate(HandGraphic.AnimNames.Press, this.gameBoard.GlobalBoardSlotPositions[new Vector2(0, 0)]);
        Settings.ScreenTraversal.DisablePauseButton = true;

        // Darken Cards
        this.DarkenCards(this.cardManager.ActiveCards);

        // Lighten 0, 0 Powerup
        this.LightenCardAtLocation(0, 0);

        bool powTriggered = false;

        {
            // Any powerup activation ends the wait, not only one at (0, 0); the callback relights
            // all cards at once.
            Action<PowerupType> callback = (PowerupType pow) =>
            {
                powTriggered = true;
                this.LightenCards(this.cardManager.ActiveCards);
            };

            Powerup.PowerupActivated += callback;

            while (powTriggered == false)
            {
                yield return null;
            }

            Powerup.PowerupActivated -= callback;
        }

        // Undoes each change made above: popup, hand, pause button, timer and multiplier.
        this.explainTriggerPopup.Deactivate();
        this.hand.Deactivate();
        Settings.ScreenTraversal.DisablePauseButton = false;
        this.timeManager.PauseTimer(false);
        this.multiManager.Unpause();

        this.GotoState((int)States.Disabled);
    }
}
