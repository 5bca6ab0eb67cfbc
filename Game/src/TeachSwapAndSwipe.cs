/*
 * Runs a scripted tutorial as a chain of states: StartState launches each state's coroutine, which
 * waits for the player and then calls GotoState for the next state, and EndState hides what that
 * state showed. The order is a welcome popup, a guided tap-to-swap, a guided swipe that clears a
 * match, optional poker-hand popups, a reminder with an arrow, and a challenge popup. After that,
 * PlayGame resumes the game. SetupGameRules pauses the timer and multiplier, disables the pause
 * button and stops new hot hands before the chain starts. When an automated tester exists, each
 * waiting step also sends it the input that step waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeachSwapAndSwipe : Scenario
{
    /// <summary>
    /// Listed in the order the tutorial runs them. Disabled is the idle state, set on
    /// initialization and when the game ends.
    /// </summary>
    private enum States
    {
        Disabled,
        Welcome,
        ExplainSwap,
        ExplainClear,
        AskAboutHands,
        HowPlayReminder,
        ExplainChallenge,
        PlayGame
    }
    
    public TutorialPopup welcomePopup;
    public TutorialPopup swapPopup;
    public TutorialPopup swipePopup;
    public TutorialPopup challengePopup;
    /// <summary>
    /// Shown one after another in array order, and only if the player answers Ok to the poker-hand
    /// question.
    /// </summary>
    public TutorialPopup[] pokerHandPopups;
    public TutorialPopup howPlayReminder;

    public HandGraphic hand;
    public ArrowGraphic arrow;
    public Vector3 arrowLocation;
    public Vector3 pauseLocation;


    /// <summary>
    /// Cards in board slots (2,2), (0,2) and (3,2), captured once the board has active cards. The
    /// player taps the first and then the second to swap them, and the pair card is lit for the
    /// clearing step.
    /// </summary>
    private Card firstTapCard;
    private Card secondTapCard;
    private Card pairCard;
    
    protected override void InitializeScenario()
    {
        GotoState((int) States.Disabled);
    }
    
    protected override void DeinitializeScenario()
    {
        // Coroutines are stopped first so that none of them can show a popup after the cleanup
        // below. Deactivate does nothing on a popup that is already done.
        StopAllCoroutines();
        swapPopup.Deactivate();
        swipePopup.Deactivate();
        challengePopup.Deactivate();
        for (var popupI = 0; popupI < pokerHandPopups.Length; popupI++)
        {
            pokerHandPopups[popupI].Deactivate();
        }
        howPlayReminder.Deactivate();
        hand.Deactivate();
        arrow.Deactivate();
    }
    
    protected override void SetupGameRules()
    {
        // The tutorial runs only on a level the player has not passed. Otherwise the scenario
        // stays in the Disabled state set by InitializeScenario.
        if (!UserData.HasUserPassedCurrentLevel())
        {
            
            Settings.ScreenTraversal.DisablePauseButton = true;
            
            // Keeps the gameplay screen's hot hand in the inherited field and stops it from
            // starting new hot hands.
            hotHand = ScreenManager.GameplayScreen.HotHand;
            hotHand.AllowNewHotHands(false);
                
            // The timer and multiplier stay paused through every tutorial state until PlayGame
            // resumes them.
            timeManager.PauseTimer(true);
            multiManager.Pause();
            
            GotoState((int) States.Welcome);
        }
    }

    protected override void EndGameRules()
    {
        GotoState((int) States.Disabled);
    }
    
    protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.Disabled://Do nothing for this state.
                break;
            case States.Welcome:
                Settings.ScreenTraversal.DisablePauseButton = true;
                StartCoroutine(DisplayPopupThenProceedCoroutine(this.welcomePopup, (int) States.ExplainSwap));
                break;
            case States.ExplainSwap:
                StartCoroutine(ExplainSwapCoroutine());
                break;
            case States.ExplainClear:
                StartCoroutine(ExplainClearCoroutine());
                break;
            case States.AskAboutHands:
                StartCoroutine(AskIfUserNeedsPokerHandsTutorial());
                break;
            case States.HowPlayReminder:
                // The arrow is angled for this state only; EndState sets it back to -90 before
                // hiding it.
                arrow.Activate(pauseLocation, true);
                arrow.SetAngle(90f);
                StartCoroutine(this.DisplayPopupThenProceedCoroutine(this.howPlayReminder, (int) States.ExplainChallenge));
                break;
            case States.ExplainChallenge:
                StartCoroutine(ExplainChallengeCoroutine());
                break;
            case States.PlayGame:
                // Undoes the pausing done in SetupGameRules.
                Settings.ScreenTraversal.DisablePauseButton = false;
                timeManager.PauseTimer(false);
                multiManager.Unpause();
                break;
            default:
                break;
        }
    }

    protected override void EndState(int oldState)
    {
        // Each case hides only what its own state showed. By the time a state's coroutine calls
        // GotoState, its popup has usually finished its outro, so Deactivate does nothing.
        switch ((States) oldState)
        {
            case States.Disabled:
                break;
            case States.Welcome:
                welcomePopup.Deactivate();
                break;
            case States.ExplainSwap:
                swapPopup.Deactivate();
                break;
            case States.ExplainClear:
                swipePopup.Deactivate();
                break;
            case States.AskAboutHands:
                for (var popupI = 0; popupI < pokerHandPopups.Length; popupI++)
                {
                    pokerHandPopups[popupI].Deactivate();
                }
                break;
            case States.HowPlayReminder:
                arrow.SetAngle(-90f);
                arrow.Deactivate();
                howPlayReminder.Deactivate();
                break;
            case States.ExplainChallenge:
                challengePopup.Deactivate();
                break;
            case States.PlayGame:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shared by the popup-only states, Welcome and HowPlayReminder. The popup is shown only after
    /// HasInteractiveGameplayStarted returns true, and the next state starts only after the popup
    /// reports IsDone.
    /// </summary>
    protected override IEnumerator DisplayPopupThenProceedCoroutine(TutorialPopup popup, int nextState)
    {
        while (!HasInteractiveGameplayStarted())
            yield return null;
        
        popup.Activate();
        // Welcome uses the plain input blocker and every other state uses the dark one. The same
        // test runs again below, so the blocker turned off matches the one turned on as long as
        // CurrentState has not changed in between.
        UIManager.ToggleUIElement(CurrentState == (int) States.Welcome ? UIElement.InputBlocker : UIElement.InputBlockerDark, true);
        // IsDone becomes true once the popup is deactivated, for example when TutorialPopup.Update
        // sees its outro stop.
        while (!popup.IsDone)
            yield return null;
        UIManager.ToggleUIElement(CurrentState == (int) States.Welcome ? UIElement.InputBlocker : UIElement.InputBlockerDark, false);
        GotoState(nextState);
    }
    
    private void SetupCardList(List<Card> cards)
    {
        var deckList = new[]
        {
            new CardInfo{ type = CardType.Spade, cardValue = 5},
            new CardInfo{ type = CardType.Heart, cardValue = 11, desiredIndex = 1},
            new CardInfo{ type = CardType.Spade, cardValue = 3, desiredIndex = 2},
            new CardInfo{ type = CardType.Diamond, cardValue = 7, desiredIndex = 3},
            new CardInfo{ type = CardType.Spade, cardValue = 11, desiredIndex = 4},
            new CardInfo{ type = CardType.Diamond, cardValue = 4, desiredIndex = 5},
            new CardInfo{ type = CardType.Heart, cardValue = 7, desiredIndex = 6},
            new CardInfo{ type = CardType.Club, cardValue = 8, desiredIndex = 7},
            new CardInfo{ type = CardType.Heart, cardValue = 14, desiredIndex = 8},
            new CardInfo{ type = CardType.Spade, cardValue = 8, desiredIndex = 9},
            new CardInfo{ type = CardType.Heart, cardValue = 8, desiredIndex = 10},
            new CardInfo{ type = CardType.Diamond, cardValue = 12, desiredIndex = 11},
            new CardInfo{ type = CardType.Club, cardValue = 14, desiredIndex = 12},
            new CardInfo{ type = CardType.Heart, cardValue = 4, desiredIndex = 13},
            new CardInfo{ type = CardType.Spade, cardValue = 14, desiredIndex = 14},
            new CardInfo{ type = CardType.Heart, cardValue = 9, desiredIndex = 15},
            new CardInfo{ type = CardType.Club, cardValue = 5, desiredIndex = 16},
            new CardInfo{ type = CardType.Heart, cardValue = 3, desiredIndex = 17},
            new CardInfo{ type = CardType.Diamond, cardValue = 8, desiredIndex = 18},
            new CardInfo{ type = CardType.Diamond, cardValue = 14, desiredIndex = 19},
            new CardInfo{ type = CardType.Spade, cardValue = 6, desiredIndex = 20},
            new CardInfo{ type = CardType.Spade, cardValue = 4, desiredIndex = 21},
            new CardInfo{ type = CardType.Club, cardValue = 6, desiredIndex = 22},
            new CardInfo{ type = CardType.Spade, cardValue = 13, desiredIndex = 23},
            new CardInfo{ type = CardType.Spade, cardValue = 9, desiredIndex = 24},
            new CardInfo{ type = CardType.Heart, cardValue = 5, desiredIndex = 25},
            new CardInfo{ type = CardType.Club, cardValue = 3, desiredIndex = 26},
            new CardInfo{ type = CardType.Club, cardValue = 4, desiredIndex = 28},
            new CardInfo{ type = CardType.Heart, cardValue = 6, desiredIndex = 29},
            new CardInfo{ type = CardType.Spade, cardValue = 12, desiredIndex = 30},
            new CardInfo{ type = CardType.Spade, cardValue = 10, desiredIndex = 31},
            new CardInfo{ type = CardType.Diamond, cardValue = 6, desiredIndex = 32},
            new CardInfo{ type = CardType.Diamond, cardValue = 13, desiredIndex = 33},
            new CardInfo{ type = CardType.Spade, cardValue = 7, desiredIndex = 34},
        };
        
        SetDeckOrder(deckList, cards);
    }

    private IEnumerator ExplainSwapCoroutine()
    {
        // Blocks input while the board fills, so no card can be touched before the tutorial has
        // picked its cards.
        UIManager.ToggleUIElement(UIElement.InputBlocker, true);
        
        // Wait until all the cards are active.
        while (cardManager.ActiveCards.Count <= 0)
            yield return null;
        
        firstTapCard = gameBoard.BoardEntities[new Vector2(2,2)];
        secondTapCard = gameBoard.BoardEntities[new Vector2(0,2)];
        pairCard = gameBoard.BoardEntities[new Vector2(3,2)];
        
        // The whole board is darkened first, then only the card to touch is lit.
        // UpdateMatches(false) follows each batch of lighting changes in this and later steps.
        DarkenCards(cardManager.ActiveCards);
        cardManager.UpdateMatches(false);
        UIManager.ToggleUIElement(UIElement.InputBlocker, false);
        
        swapPopup.Activate();
        
        // Show and animate the first card.
        LightenCard(firstTapCard);
        // The tap animation is placed on the first card's slot and later moved to the second slot.
        hand.Activate(HandGraphic.AnimNames.Tap, gameBoard.GlobalBoardSlotPositions[new Vector2(2,2)]);
        
        var cardSelected = false;
        {
            // The delegate captures the local flag and sets it when the event fires. It is
            // unsubscribed after the wait so it does not outlive this step.
            CardsHaveBeenSelectedEventType callback = delegate() { cardSelected = true; };
            TouchManager.CardsHaveBeenSelected += callback;
            if (AutomatedTester.Instance != null)
                AutomatedTester.Instance.ClickAtWorldLocation(gameBoard.GlobalBoardSlotPositions[new Vector2(2, 2)]);
            while (!cardSelected)
                yield return null;
            TouchManager.CardsHaveBeenSelected -= callback;
        }
        // Logged only after the first tap has been registered.
        AnalyticsManager.LogTutorialEventReached("User_Tapped_First_Card", "101");
        
        DarkenCard(firstTapCard);
        LightenCard(secondTapCard);
        hand.Move(gameBoard.GlobalBoardSlotPositions[new Vector2(0, 2)]);
        
        // Disable swiping as a valid input for this tutorial.
        Settings.Game.DisableSwipe = true;
        
        // Wait until the user swaps the two cards.
        var cardSwapped = false;
        {
            // Any swap ends the wait, whichever two cards were swapped.
            CardsHaveBeenSwappedEventType callback = delegate(Card a, Card b) { cardSwapped = true; };
            cardManager.CardsHaveBeenSwapped += callback;
            if (AutomatedTester.Instance != null)
                AutomatedTester.Instance.ClickAtWorldLocation(gameBoard.GlobalBoardSlotPositions[new Vector2(0,2)]);
            while (!cardSwapped)
                yield return null;
            cardManager.CardsHaveBeenSwapped -= callback;
        }
        
        DarkenCard(firstTapCard);
        
        // Re-enable swiping as a valid input.
        Settings.Game.DisableSwipe = false;
        
        // Start the outro and hand animation and wait until it is done.
        hand.Deactivate();
        // PlayOutro lets the popup's own Update deactivate it when the outro stops, which makes
        // IsDone true.
        swapPopup.PlayOutro();
        while (!swapPopup.IsDone)
            yield return null;
        
        GotoState((int) States.ExplainClear);
    }

    private IEnumerator ExplainClearCoroutine()
    {
        swipePopup.Activate();
        
        // Show and animate the second card.
        LightenCard(pairCard);
        cardManager.UpdateMatches(false);
        
        hand.Activate(HandGraphic.AnimNames.Swipe2Horiz, gameBoard.GlobalBoardSlotPositions[new Vector2(2, 2)]);
        
        var cardsCleared = false;
        // Same subscribe, wait and unsubscribe pattern as the swap step. Any clear on the board
        // ends this step, because the delegate ignores its arguments.
        CardsHaveBeenClearedEventType lamda =
            delegate(List<Card> f, IEnumerable<MatchBase> matches) { cardsCleared = true; };
        cardManager.CardsHaveBeenCleared += lamda;
        // The tester drags along row 2, from slot (0,2) to slot (3,2).
        if (AutomatedTester.Instance != null)
            AutomatedTester.Instance.DragWorld(gameBoard.GlobalBoardSlotPositions[new Vector2(0, 2)],
                gameBoard.GlobalBoardSlotPositions[new Vector2(3, 2)]);
        while (!cardsCleared)
            yield return null;
        cardManager.CardsHaveBeenCleared -= lamda;
        
        // Start the outro and hand animation and wait until it is done.
        hand.Deactivate();
        swipePopup.PlayOutro();
        while (!swipePopup.IsDone)
            yield return null;
        
        GotoState((int) States.AskAboutHands);
    }

    private IEnumerator AskIfUserNeedsPokerHandsTutorial()
    {
        var showTutorial = false;
        
        AnalyticsManager.LogTutorialEventReached("Ask if need poker hand explanation", "104");
        Settings.ScreenTraversal.DisablePauseButton = true;
        
        var isDone = false;
        // Any response ends the wait; only Ok turns on the poker-hand popups.
        Action<MessagePopup.Responses> callback = delegate(MessagePopup.Responses response)
        {
            isDone = true;
            if (response == MessagePopup.Responses.Ok)
                showTutorial = true;
        };
        MessagePopup.Activate(Localization.Get("1096"), Localization.Get("523"), 3, callback,
            Localization.Get("524"), Localization.Get("525"));
        // The tester presses the popup's button at position 0.
        if (AutomatedTester.Instance != null)
            AutomatedTester.Instance.ClickAtWorldLocation(MessagePopup.ButtonPositions(0));
        while (!isDone)
            yield return null;
        
        if (showTutorial)
        {
            UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);
            // Each popup waits for the one before it to finish, and the dark blocker stays on for
            // the whole series.
            for (var popupI = 0; popupI < pokerHandPopups.Length; popupI++)
            {
                pokerHandPopups[popupI].Activate();
                while (!pokerHandPopups[popupI].IsDone)
                    yield return null;
            }
            UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        }

        // The pause button is turned back on here, and HowPlayReminder leaves it on.
        Settings.ScreenTraversal.DisablePauseButton = false;
        GotoState((int) States.HowPlayReminder);
    }

    private IEnumerator ExplainChallengeCoroutine()
    {
        // Relights every card that the earlier steps darkened, so the whole board shows during the
        // challenge.
        LightenCards(cardManager.ActiveCards);
        cardManager.UpdateMatches(false);
        
        Settings.ScreenTraversal.DisablePauseButton = true;
        
        // The pause button is disabled only while the challenge popup is showing.
        ChallengePopup.ShowPopup();
        while (ChallengePopup.IsShowing)
            yield return null;
        
        Settings.ScreenTraversal.DisablePauseButton = false;
        //start the game.
        GotoState((int) States.PlayGame);
    }
    
}
