/*
 * Watches for an idle player and plays a pointing-hand animation that shows either a swap making a
 * pair or a swipe over an existing match. A four-state machine drives it: GotoState ends the
 * current state, removing its card-event handlers, before starting the next, which adds its own.
 * Awake hooks gameplay start, end and time-out to move between Inactive and Watching. Watching
 * counts idle time in Update, and the two describe states follow selections, swaps and clears,
 * falling back to Watching when the player strays or no hint can be found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HintManager : MonoBehaviour
{
    private enum States
    {
        Inactive,
        Watching,
        DescribeSwap,
        DescribeSwipe,
    }

    private enum DescribeSwapSubStates
    {
        NoneSelected,
        FirstSelected,
    }

    /// <summary>
    /// Plays the hint animations at board slot positions; both describe states deactivate it on
    /// exit.
    /// </summary>
    public HandGraphic hand;

    /// <summary>
    /// The maximum amount of time that the player can let pass while not performing a match or swap before we assume they need help.
    /// </summary>
    public float maxWatchTimeInSec = 5;

    /// <summary>
    /// Starts as Inactive, so the GotoState call in Awake has nothing to tear down.
    /// </summary>
    private States currentState = States.Inactive;
    /// <summary>
    /// Idle seconds counted in Watching; reset to 0 on entry and on any select, deselect, clear or
    /// swap.
    /// </summary>
    private float timer = 0;

    /// <summary>
    /// Shared between the DescribeSwap_SuggestSwap coroutine, which waits on it, and the selection
    /// handlers, which advance it once swapTargetA is selected.
    /// </summary>
    private DescribeSwapSubStates describeSwapSubState;
    /// <summary>
    /// Set by ComputeSwapTargets: A is tapped first, B is the card to swap it with.
    /// </summary>
    private Card swapTargetA, swapTargetB;

    #region Methods

    /// <summary>
    /// StartState can call GotoState again when no hint is found; the nested call then ends the
    /// half-started state, where removing handlers that were never added does nothing.
    /// </summary>
    private void GotoState(States state)
    {
        EndState(currentState);
        currentState = state;
        StartState(currentState);
    }

    private void StartState(States state)
    {
        switch (state)
        {
        case States.Inactive:
            break;

        case States.Watching:
            timer = 0;
            TouchManager.CardsHaveBeenSelected += this.Watching_CardsHaveBeenSelectedHandler;
            // Deselection also resets the timer, so both events share one handler, removed the
            // same way in EndState.
            TouchManager.CardsHaveBeenDeselected += this.Watching_CardsHaveBeenSelectedHandler;
            GameManager.CardManager.CardsHaveBeenCleared += this.Watching_CardsHaveBeenClearedHandler;
            GameManager.CardManager.CardsHaveBeenSwapped += this.Watching_CardsHaveBeenSwappedHandler;
            break;

        case States.DescribeSwap:
            ComputeSwapTargets();
            // Both targets must exist and differ; otherwise the state logs and falls back to
            // Watching in the same frame.
            if (swapTargetA != null && swapTargetB != null && swapTargetA != swapTargetB)
            {
                base.StartCoroutine(DescribeSwap_SuggestSwap());
                TouchManager.CardsHaveBeenSelected += this.DescribeSwap_CardsHaveBeenSelectedHandler;
                TouchManager.CardsHaveBeenDeselected += this.DescribeSwap_CardsHaveBeenUnselectedHandler;
                GameManager.CardManager.CardsHaveBeenSwapped += this.DescribeSwap_CardsHaveBeenSwappedHandler;
            }
            else
            {
                Debug.LogWarning("HintManager::StartState - Wasn't able to find a two valid swap targets.");
                GotoState(States.Watching);
            }
            break;

        case States.DescribeSwipe:
            if (GameManager.CardManager.Matches != null && GameManager.CardManager.Matches.Count > 0)
            {
                var nonHiddenMatches = GameManager.CardManager.Matches.Where(m => !m.IsHidden).ToList();
                // Hidden matches are skipped, and one of the rest is picked at random; the int
                // overload of Random.Range excludes its upper bound.
                MatchBase matchToDescribe = nonHiddenMatches.Count > 0 ? nonHiddenMatches[UnityEngine.Random.Range(0, nonHiddenMatches.Count)] : null;
                if (matchToDescribe != null)
                {
                    // The hand starts on the topmost card of a vertical match or the leftmost card
                    // of a horizontal one.
                    if (matchToDescribe.IsVertical)
                    {
                        var topMost = GetTopMost(matchToDescribe);
                        var anim = GetHandAnimForMatch(matchToDescribe);
                        hand.Activate(anim, GameManager.GameBoard.GlobalBoardSlotPositions[topMost.Position]);
                    }
                    else
                    {
                        var leftMost = GetLeftMost(matchToDescribe);
                        var anim = GetHandAnimForMatch(matchToDescribe);
                        hand.Activate(anim, GameManager.GameBoard.GlobalBoardSlotPositions[leftMost.Position]);
                    }

                    GameManager.CardManager.CardsHaveBeenCleared += this.DescribeSwipe_CardsHaveBeenClearedHandler;
                    GameManager.CardManager.CardsHaveBeenSwapped += this.DescribeSwipe_CardsHaveBeenSwappedHandler;
                }
                else
                {
                    Debug.LogWarning("HintManager::StartState - Wasn't able to find a non-hidden match target.");
                    GotoState(States.Watching);
                }
            }
            else
            {
                Debug.LogWarning("HintManager::StartState - Wasn't able to find a valid match target.");
                GotoState(States.Watching);
            }
            break;
        }
    }

    private void UpdateState()
    {
        switch (currentState)
        {
        case States.Inactive:
            break;

        case States.Watching:
            Watching_Update();
            break;

        case States.DescribeSwap:
            break;

        case States.DescribeSwipe:
            break;
        }
    }

    private void EndState(States state)
    {
        switch (state)
        {
        case States.Inactive:
            break;

        case States.Watching:
            TouchManager.CardsHaveBeenSelected -= this.Watching_CardsHaveBeenSelectedHandler;
            TouchManager.CardsHaveBeenDeselected -= this.Watching_CardsHaveBeenSelectedHandler;
            GameManager.CardManager.CardsHaveBeenCleared -= this.Watching_CardsHaveBeenClearedHandler;
            GameManager.CardManager.CardsHaveBeenSwapped -= this.Watching_CardsHaveBeenSwappedHandler;
            break;

        case States.DescribeSwap:
            TouchManager.CardsHaveBeenSelected -= this.DescribeSwap_CardsHaveBeenSelectedHandler;
            TouchManager.CardsHaveBeenDeselected -= this.DescribeSwap_CardsHaveBeenUnselectedHandler;
            GameManager.CardManager.CardsHaveBeenSwapped -= this.DescribeSwap_CardsHaveBeenSwappedHandler;

            // Stops the suggestion coroutine if it is still waiting for the first card, along with
            // any other coroutine on this component.
            base.StopAllCoroutines();
            hand.Deactivate();
            break;

        case States.DescribeSwipe:
            GameManager.CardManager.CardsHaveBeenCleared -= this.DescribeSwipe_CardsHaveBeenClearedHandler;
            GameManager.CardManager.CardsHaveBeenSwapped -= this.DescribeSwipe_CardsHaveBeenSwappedHandler;
            hand.Deactivate();
            break;
        }
    }

    /// <summary>
    /// Values outside 1 to 14 never match, which keeps face-down slots (stored as -1) out of pairs;
    /// a wild matches any in-range value.
    /// </summary>
    private bool AreCardsEqual(int val1, int val2)
    {
        if (val1 > 14 || val2 > 14 || val1 <= 0 || val2 <= 0)
            return false;

        if (val1 == WildCard.Value || val2 == WildCard.Value)
            return true;

        return val1 == val2;
    }

    private bool IsPairMade(int[,] map, int col, int row)
    {
        if ((col + 1 < 5 && AreCardsEqual(map[col, row], map[col + 1, row])) ||
            (col - 1 >= 0 && AreCardsEqual(map[col, row], map[col - 1, row])) ||
            (row + 1 < 5 && AreCardsEqual(map[col, row], map[col, row + 1])) ||
            (row - 1 >= 0 && AreCardsEqual(map[col, row], map[col, row - 1])))
        {
            return true;
        }

        return false;
    }

    private void Swap(int[,] map, int col0, int row0, int col1, int row1)
    {
        int temp = map[col0, row0];
        map[col0, row0] = map[col1, row1];
        map[col1, row1] = temp;
    }

    /// <summary>
    /// For n from Count down to 1, moves a random element from the first n into slot n - 1. With
    /// three cards, one of all three goes to index 2, then one of the first two to index 1. This
    /// makes the first pair found, and so the hint, vary.
    /// </summary>
    private void Shuffle(List<Card> list)
    {
        for (int n = list.Count; n > 0; n--)
        {
            int k = UnityEngine.Random.Range(0, n);
            var temp = list[k];
            list.RemoveAt(k);
            list.Insert(n - 1, temp);
        }
    }

    /// <summary>
    /// Builds a 5x5 grid of face-up values (-1 for face-down), then tries each unordered pair of
    /// swappable cards by swapping their grid values. It tests only whether cardA's value, now in
    /// cardB's slot, touches an equal neighbour. When a card is already selected, it stays
    /// swapTargetA and only pairs that include it are accepted; otherwise the first hit wins. If
    /// nothing qualifies, swapTargetB stays null and StartState falls back to Watching.
    /// </summary>
    private void ComputeSwapTargets()
    {
        List<Card> cards = GameManager.CardManager.ActiveCards.ToList();
        swapTargetA = swapTargetB = null;

        Shuffle(cards);

        int[,] values = new int[5, 5];
        for (int y = 0; y < 5; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                var card = GameManager.GameBoard.BoardEntities[new Vector2(x, y)];
                if (card.FaceDown)
                    values[x, y] = -1;
                else
                    values[x, y] = card.CardValue;
            }
        }

        // The first selected card in shuffled order becomes the fixed first target.
        for (int i = 0; i < cards.Count; i++)
        {
            if (GameManager.TouchManager.IsCardSelected(cards[i]))
            {
                swapTargetA = cards[i];
                break;
            }
        }

        for (int i = 0; i < cards.Count; i++)
        {
            var cardA = cards[i];
            if (cardA.IsInvalidForSwapping())
                continue;

            int col0 = (int)cardA.Position.x;
            int row0 = (int)cardA.Position.y;

            for (int j = i + 1; j < cards.Count; j++)
            {
                var cardB = cards[j];
                if (cardB.IsInvalidForSwapping())
                    continue;

                int col1 = (int)cardB.Position.x;
                int row1 = (int)cardB.Position.y;

                Swap(values, col0, row0, col1, row1);
                if (IsPairMade(values, col1, row1))
                {
                    if (swapTargetA != null)
                    {
                        if (cardA == swapTargetA)
                        {
                            swapTargetB = cardB;
                            return;
                        }
                        else if (cardB == swapTargetA)
                        {
                            swapTargetB = cardA;
                            return;
                        }
                    }
                    else
                    {
                        swapTargetA = cardA;
                        swapTargetB = cardB;
                        return;
                    }
                }

                // Restores the grid so the next pair is tested against the current board.
                Swap(values, col0, row0, col1, row1);
            }
        }
    }

    /// <summary>
    /// Ties keep the earliest card; MatchedCards must not be empty.
    /// </summary>
    private Card GetLeftMost(MatchBase match)
    {
        Card leftMost = match.MatchedCards[0];

        for (int i = 0; i < match.MatchedCards.Count; i++)
        {
            if (match.MatchedCards[i].Position.x < leftMost.Position.x)
                leftMost = match.MatchedCards[i];
        }

        return leftMost;
    }

    /// <summary>
    /// The largest y is treated as the top.
    /// </summary>
    private Card GetTopMost(MatchBase match)
    {
        Card topMost = match.MatchedCards[0];

        for (int i = 0; i < match.MatchedCards.Count; i++)
        {
            if (match.MatchedCards[i].Position.y > topMost.Position.y)
                topMost = match.MatchedCards[i];
        }

        return topMost;
    }

    /// <summary>
    /// Match sizes other than 2 to 5 fall back to the Tap animation.
    /// </summary>
    private HandGraphic.AnimNames GetHandAnimForMatch(MatchBase match)
    {
        if (match.IsVertical)
        {
            switch (match.MatchedCards.Count)
            {
            case 2:
                return HandGraphic.AnimNames.Swipe2Vert;
            case 3:
                return HandGraphic.AnimNames.Swipe3Vert;
            case 4:
                return HandGraphic.AnimNames.Swipe4Vert;
            case 5:
                return HandGraphic.AnimNames.Swipe5Vert;
            }
        }
        else
        {
            switch (match.MatchedCards.Count)
            {
            case 2:
                return HandGraphic.AnimNames.Swipe2Horiz;
            case 3:
                return HandGraphic.AnimNames.Swipe3Horiz;
            case 4:
                return HandGraphic.AnimNames.Swipe4Horiz;
            case 5:
                return HandGraphic.AnimNames.Swipe5Horiz;
            }
        }

        return HandGraphic.AnimNames.Tap;
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        GotoState(States.Inactive);
        GameplayScreen.InteractiveGameplayStarted += this.InteractiveGameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += this.InteractiveGameplayEnded;
        GameManager.TimeManager.TimerCompleted += this.GameplayTimeCompleted;
    }

    private void Update()
    {
        UpdateState();
    }

    #endregion

    #region Misc Game Events

    private void InteractiveGameplayStarted()
    {
        // When hints are disallowed, the component stays Inactive for the session.
        if (ScenarioManager.GameplaySettings.Game.AllowHints)
            GotoState(States.Watching);
    }

    private void InteractiveGameplayEnded()
    {
        // Going to Inactive ends whichever state is running, removing its handlers and hiding the
        // hand.
        if (currentState != States.Inactive)
            GotoState(States.Inactive);
    }

    private void GameplayTimeCompleted()
    {
        if (currentState != States.Inactive)
            GotoState(States.Inactive);
    }

    #endregion

    #region Watching State

    private void Watching_CardsHaveBeenSelectedHandler()
    {
        timer = 0;
    }

    private void Watching_CardsHaveBeenClearedHandler(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        timer = 0;
    }

    private void Watching_CardsHaveBeenSwappedHandler(Card a, Card b)
    {
        timer = 0;
    }

    private void Watching_Update()
    {
        if (GameplayScreen.IsInGamePlayState && GameManager.TimeManager.IsTimerRunning && !GameManager.TimeManager.IsGamePaused && !TutorialPopup.IsAnInstanceActive)
        {
            timer += Time.deltaTime;

            if (timer >= maxWatchTimeInSec)
            {
                // The idle timer only counts up while play is live, the game is not paused and no
                // tutorial is showing. An existing non-hidden match gets a swipe hint, and a swap
                // hint is shown only when there is none.
                if (GameManager.CardManager.Matches.Any(m => !m.IsHidden))
                    GotoState(States.DescribeSwipe);
                else
                    GotoState(States.DescribeSwap);
            }
        }
    }

    #endregion

    #region DescribeSwap State

    /// <summary>
    /// Lives for the DescribeSwap state: taps swapTargetA, checking once per frame until a
    /// selection handler sets FirstSelected, then moves the tap to swapTargetB. Ending the state
    /// stops it through StopAllCoroutines.
    /// </summary>
    private IEnumerator DescribeSwap_SuggestSwap()
    {
        this.describeSwapSubState = DescribeSwapSubStates.NoneSelected;

        if (!GameManager.TouchManager.IsCardSelected(this.swapTargetA))
        {
            // The first card must be selected first.
            hand.Activate(HandGraphic.AnimNames.Tap, GameManager.GameBoard.GlobalBoardSlotPositions[this.swapTargetA.Position]);

            while (this.describeSwapSubState == DescribeSwapSubStates.NoneSelected)
            {
                yield return null;
            }
        }
        else
        {
            // Otherwise, skip to the second card.
            this.describeSwapSubState = DescribeSwapSubStates.FirstSelected;
        }

        hand.Activate(HandGraphic.AnimNames.Tap, GameManager.GameBoard.GlobalBoardSlotPositions[this.swapTargetB.Position]);
    }

    /// <summary>
    /// Selecting swapTargetA releases the coroutine's wait. Any other selection while waiting, or a
    /// selection that leaves swapTargetB unselected once A is chosen, cancels the hint.
    /// </summary>
    private void DescribeSwap_CardsHaveBeenSelectedHandler()
    {
        switch (this.describeSwapSubState)
        {
        case DescribeSwapSubStates.NoneSelected:
            if (GameManager.TouchManager.IsCardSelected(this.swapTargetA))
                this.describeSwapSubState = DescribeSwapSubStates.FirstSelected;
            else
                GotoState(States.Watching);
            break;

        case DescribeSwapSubStates.FirstSelected:
            if (!GameManager.TouchManager.IsCardSelected(this.swapTargetB))
                GotoState(States.Watching);
            break;
        }
    }

    /// <summary>
    /// Deselection only cancels after the first target was chosen; before that it is ignored.
    /// </summary>
    private void DescribeSwap_CardsHaveBeenUnselectedHandler()
    {
        if (this.describeSwapSubState == DescribeSwapSubStates.FirstSelected)
            GotoState(States.Watching);
    }

    /// <summary>
    /// A swap made after the first target was chosen leads to a swipe hint, which itself falls back
    /// to Watching when no visible match exists; any other swap returns straight to Watching.
    /// </summary>
    private void DescribeSwap_CardsHaveBeenSwappedHandler(Card a, Card b)
    {
        if (this.describeSwapSubState == DescribeSwapSubStates.FirstSelected)
            GotoState(States.DescribeSwipe);
        else
            GotoState(States.Watching);
    }

    #endregion

    #region DescribeSwipe State

    /// <summary>
    /// Any clear or swap ends the swipe hint and restarts idle watching with the timer at 0.
    /// </summary>
    private void DescribeSwipe_CardsHaveBeenClearedHandler(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        GotoState(States.Watching);
    }

    private void DescribeSwipe_CardsHaveBeenSwappedHandler(Card a, Card b)
    {
        GotoState(States.Watching);
    }

    #endregion
}
