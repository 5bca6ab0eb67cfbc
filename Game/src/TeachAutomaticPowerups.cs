/*
 * Tutorial scenario run from the powerup selection screen. A player who has already passed the
 * level is given a WildParty powerup and the scenario goes to Disabled. Otherwise it waits for the
 * selection screen and locks both navigation buttons until powerupType is bought, then explains
 * pre-game powerups. Next it points a tapping hand at the Next button and, after the screen
 * changes, explains the card at (cardX, cardY) before disabling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeachAutomaticPowerups : Scenario
{
    private enum States
    {
        WaitForPowerupScreen,
        WaitForPowerupBuy,
        ExplainPreGamePowerups,
        PostBuyPressPlay,
        ExplainWildcards,
        Disabled,
    }

    public TutorialPopup explainBuyPowerupPopup;
    public TutorialPopup explainAutoPowerupPopup;
    public TutorialPopup postBuyPopup;
    public TutorialPopup explainWildcards;

    public HandGraphic hand;

    public PowerupType powerupType = PowerupType.WildParty;

    public int cardX = 1;
    public int cardY = 2;

    /// <summary>
    /// The flow starts here, with SetupGameRules left empty, because its first states act on the
    /// powerup selection screen.
    /// </summary>
    protected override void InitializeScenario()
    {
        if (UserData.HasUserPassedCurrentLevel())
        {
            PowerupManager.AddPowerup(PowerupType.WildParty, true);
            this.GotoState((int)States.Disabled);
        }
        else
        {
            this.GotoState((int)States.WaitForPowerupScreen);
        }
    }

    /// <summary>
    /// Re-enables both navigation buttons before stopping coroutines, so a teardown in the middle
    /// of the tutorial does not leave the selection screen locked.
    /// </summary>
    protected override void DeinitializeScenario()
    {
        ScreenManager.SoloPowerupSelectionScreen.PrevScreenNavButton.IsClickable = true;
        ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;

        this.StopAllCoroutines();

        this.explainBuyPowerupPopup.Deactivate();
        this.explainAutoPowerupPopup.Deactivate();
        this.postBuyPopup.Deactivate();
        this.explainWildcards.Deactivate();
        this.hand.Deactivate();
    }

    protected override void SetupGameRules()
    {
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
                // Both buttons are locked so the player cannot leave before buying; EndState for
                // PostBuyPressPlay and DeinitializeScenario turn them back on.
                ScreenManager.SoloPowerupSelectionScreen.PrevScreenNavButton.IsClickable = false;
                ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = false;
                this.StartCoroutine(WaitForUserToBuyPowerupCoroutine(this.explainBuyPowerupPopup, this.hand, this.powerupType, (int)States.ExplainPreGamePowerups));
                break;

            case States.ExplainPreGamePowerups:
                this.StartCoroutine(DisplayPopupThenProceedCoroutine(this.explainAutoPowerupPopup, (int)States.PostBuyPressPlay));
                break;

            case States.PostBuyPressPlay:
                this.StartCoroutine(WaitForUserToPressPlayCoroutine());
                break;

            case States.ExplainWildcards:
                this.StartCoroutine(ExplainCardCoroutine(this.explainWildcards, this.cardX, this.cardY, (int)States.Disabled));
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
        if (oldState == (int)States.PostBuyPressPlay)
        {
            ScreenManager.SoloPowerupSelectionScreen.PrevScreenNavButton.IsClickable = true;
            ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;
        }
    }

    /// <summary>
    /// Polls each frame for the selection screen, then for any challenge popup to close, with no
    /// extra delay between the two.
    /// </summary>
    private IEnumerator WaitForPowerupScreenCoroutine()
    {
        while (ScreenManager.CurrentScreen != GameScreenType.PowerupSelection)
        {
            yield return null;
        }

        while (ChallengePopup.IsShowing)
        {
            yield return null;
        }

        this.GotoState((int)States.WaitForPowerupBuy);
    }

    private IEnumerator WaitForUserToPressPlayCoroutine()
    {
        this.postBuyPopup.Activate();
        // Only Next is re-enabled here; Prev stays locked until PostBuyPressPlay ends.
        ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.IsClickable = true;

        this.hand.Activate(HandGraphic.AnimNames.Tap, ScreenManager.SoloPowerupSelectionScreen.NextScreenNavButton.navButton.transform.position);

        bool playPressed = false;

        // Any screen change counts as the press; the callback is detached after the wait and
        // before moving on to ExplainWildcards.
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
        this.hand.Deactivate();

        this.GotoState((int)States.ExplainWildcards);
    }
}
