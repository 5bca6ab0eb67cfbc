/*
 * Base component for a game scenario. It holds the scenario's localized name, rules and character
 * data, and runs an integer state machine whose StartState and EndState hooks subclasses override.
 * Initialize takes manager references from GameManager and the ScenarioSettings component, then
 * calls InitializeScenario; Deinitialize clears them. SetupGame counts attempts, logs analytics
 * and calls SetupGameRules. Helpers cover deck ordering and card darkening, and each tutorial
 * coroutine waits on popups or game conditions frame by frame, then calls GotoState with the state
 * it was given, which lets a subclass chain its steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ScenarioSettings))]
public class Scenario : MonoBehaviour
{
    /// <summary>
    /// Serialized character details. name and firstName hold localization keys, and the properties
    /// look them up on every read instead of storing translated text.
    /// </summary>
    [System.Serializable]
    public class CharacterData
    {
        [SerializeField] string name;
        [SerializeField] string firstName;
        public string[] qoutes;
        /// <summary>
        /// Drives both IconSpriteName and IsBoss.
        /// </summary>
        public Scenario.IconTypes icon;

        public string Name
        {
            get { return Localization.Get(name); }
        }
        public string FirstName
        {
            get { return Localization.Get(firstName); }
        }
    }

    public enum IconTypes
    {
        Timed,
        Moves,
        Pickups,
        LearnHand,
        Powerup,
        Boss_Lock,
        Boss_Hand,
        Boss_Fair,
        Boss_Five,
        Boss_Time,
        Boss_Swap,
        Boss_Bomb,
        Boss_Nega,
        Boss_Flip,
        Infinite,
        FirstScenario,
        StarGoals,
        Facedown
    }

    protected enum CardMark
    {
        Darken,
        Lighten
    }

    /// <summary>
    /// One step of ExplainSequenceCoroutine: the popup to show, plus an arrow at arrowLocation with
    /// arrowRotation, used only when isArrowActive is set.
    /// </summary>
    [System.Serializable]
    public class ExplainData
    {
        public TutorialPopup popup;
        public Vector3 arrowLocation = new Vector3(0.0f, 0.0f, 0.0f);
        public bool isArrowActive = false;
        public float arrowRotation = 0.0f;
    }

    /// <summary>
    /// An entry for SetDeckOrder: the first card matching type and cardValue is moved to position
    /// desiredIndex in the deck.
    /// </summary>
    [System.Serializable]
    public class CardInfo
    {
        public CardType type;
        public int cardValue;
        public int desiredIndex = 0;
    }

    public string ScenarioName
    {
        get { return Localization.Get(scenarioNameID); }
    }

    public string RulesOfPlay
    {
        get { return Localization.Get(rulesOfPlayID); }
    }

    public CharacterData Character
    {
        get { return character; }
    }

    /// <summary>
    /// Reads through character, so character must be assigned before this, IconSpriteName or IsBoss
    /// is used.
    /// </summary>
    public IconTypes Icon
    {
        get { return character.icon; }
    }

    /// <summary>
    /// Both counters are advanced only by SetupGame. Attempts counts every setup, and
    /// AttemptsBeforePass counts only setups made while the current level is still unpassed.
    /// </summary>
    public int Attempts
    {
        get;
        set;
    }
    public int AttemptsBeforePass
    {
        get;
        set;
    }

    public string IconSpriteName
    {
        get
        {
            // Every IconTypes value has its own case. The default branch is reached only by a
            // value cast outside the enum, and it falls back to the timed-level sprite.
            switch (character.icon)
            {
                case IconTypes.Timed:  return "icon_level_timebased";
                case IconTypes.Moves:  return "icon_level_movesbased";
                case IconTypes.Pickups:  return "icon_level_pickupbased";
                case IconTypes.LearnHand:  return "icon_level_handbased";
                case IconTypes.Powerup:  return "icon_level_powerupbased";
                case IconTypes.Boss_Lock:  return "BernieLockenstien";
                case IconTypes.Boss_Hand:  return "CoolHandJake";
                case IconTypes.Boss_Fair:  return "FairplayFranceska";
                case IconTypes.Boss_Five:  return "FiveCardFreddy";
                case IconTypes.Boss_Time:  return "JerryTimefeld";
                case IconTypes.Boss_Swap:  return "JohannSwappington";
                case IconTypes.Boss_Bomb:  return "BellaBombs";
                case IconTypes.Boss_Nega:  return "NegativeNancy";
                case IconTypes.Boss_Flip:  return "aman_theodor1";
                case IconTypes.Infinite:  return "icon_level_infinitetime";
                case IconTypes.FirstScenario:  return "icon_level_start";
                case IconTypes.StarGoals:  return "icon_level_stargoals";
                case IconTypes.Facedown:   return "icon_level_facedown";
                default:  return "icon_level_timebased";
            }
        }
    }

    public bool IsBoss
    {
        get
        {
            // True for the nine Boss_ values only; every other icon, including Infinite and
            // StarGoals, is not a boss.
            switch (character.icon)
            {
                case IconTypes.Boss_Lock:  return true;
                case IconTypes.Boss_Hand:  return true;
                case IconTypes.Boss_Fair:  return true;
                case IconTypes.Boss_Five:  return true;
                case IconTypes.Boss_Time:  return true;
                case IconTypes.Boss_Swap:  return true;
                case IconTypes.Boss_Bomb:  return true;
                case IconTypes.Boss_Nega:  return true;
                case IconTypes.Boss_Flip:  return true;
                default: break;
            }
            return false;
        }
    }

    /// <summary>
    /// Filled by Initialize from the required ScenarioSettings component when it is not already
    /// set.
    /// </summary>
    public ScenarioSettings Settings
    {
        get;
        protected set;
    }

    public int CurrentState
    {
        get { return currentState; }
    }
    public int PreviousState
    {
        get { return previousState; }
    }
    public float TimeInState
    {
        get { return timeInState; }
    }

    /// <summary>
    /// A negative state means no state: EndState is skipped when leaving one and StartState is
    /// skipped when entering one. previousState is updated before StartState runs, so an override
    /// already sees the state just left. Example: from 2, GotoState(5) calls EndState(2), sets
    /// previous to 2 and current to 5, zeroes timeInState, then calls StartState(5).
    /// </summary>
    public void GotoState(int newState)
    {
        int oldState = currentState;
        if (currentState >= 0)
            EndState(oldState);
        previousState = currentState;
        currentState = newState;
        timeInState = 0.0f;
        if (currentState >= 0)
            StartState(newState);
    }
    /// <summary>
    /// GotoState overwrites previousState, so calling this twice in a row returns to the starting
    /// state. At 3 after coming from 2, it goes to 2, then back to 3.
    /// </summary>
    public void GotoPreviousState()
    {
        GotoState(previousState);
    }
    /// <summary>
    /// From the initial state of -1, this enters state 0 without any EndState call.
    /// </summary>
    public void NextState()
    {
        GotoState(currentState + 1);
    }

    protected virtual void StartState(int newState)
    {

    }
    protected virtual void EndState(int oldState)
    {

    }

    protected virtual void InitializeScenario()
    {

    }
    protected virtual void DeinitializeScenario()
    {

    }
    protected virtual void SetupGameRules()
    {

    }
    protected virtual void EndGameRules()
    {

    }

    /// <summary>
    /// Manager references are taken before InitializeScenario runs, so overrides can use them. An
    /// absent ScenarioSettings is only logged, and the hook still runs with Settings null.
    /// </summary>
    public void Initialize()
    {
        timeManager = GameManager.TimeManager;
        cardManager = GameManager.CardManager;
        multiManager = GameManager.MultiplierManager;
        gameBoard = GameManager.GameBoard;

        if (Settings == null)
            Settings = GetComponent<ScenarioSettings>();
        if (Settings == null)
            Debug.LogError("Scenario::Initialize - This scenario object doesn't have a scenario settings component. This is needed!");

        InitializeScenario();
    }
    /// <summary>
    /// References are cleared before DeinitializeScenario, so an override sees timeManager,
    /// cardManager, multiManager and gameBoard as null.
    /// </summary>
    public void Deinitialize()
    {
        timeManager = null;
        cardManager = null;
        multiManager = null;
        gameBoard = null;

        DeinitializeScenario();
    }

    /// <summary>
    /// Counts the attempt and logs the start with CurrentScenarioNumber plus one. SetupGameRules
    /// runs last, so the counts are already updated when a subclass sets its rules.
    /// </summary>
    public void SetupGame()
    {
        Attempts++;
        bool lvl_passed = UserData.HasUserPassedCurrentLevel( );
        if( lvl_passed == false ) {
            AttemptsBeforePass++;
        }

        AnalyticsManager.LogScenarioStarted(
            ScenarioManager.CurrentScenarioNumber + 1
        );

        SetupGameRules();
    }

    public void EndGame()
    {
        EndGameRules();
    }

    /// <summary>
    /// Each pass pulls a card from index i or higher and puts it at the front. Random.Range with
    /// ints excludes its upper bound, so the bound is cards.Count and any remaining card can be picked.
    /// With one card, the pick is Range(0, 1), which returns 0.
    /// </summary>
    protected void RandomizeDeck(List<Card> cards)
    {
        // Inserting at the front shifts earlier picks right by one. At the start of pass i the
        // unpicked cards therefore sit at index i and above, so every card is picked exactly once.
        for (int i = 0; i < cards.Count; i++)
        {
            int tempInt = Random.Range(i, cards.Count);
            Card tempCard = cards[tempInt];
            cards.RemoveAt(tempInt);
            cards.Insert(0, tempCard);
        }
    }

    /// <summary>
    /// Returns the list position of the first card with both the type and the value, so with
    /// duplicates the earliest one wins. A miss is logged and returns -1, which SetDeckOrder treats
    /// as skipping that entry.
    /// </summary>
    protected int FindCard(CardType type, int cardValue, List<Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].Type == type && cards[i].CardValue == cardValue)
                return i;
        }

        Debug.LogError("Scenario::FindCard - Couldn't find card: " + type.ToString() + "_" + cardValue.ToString());
        return -1;
    }
    /// <summary>
    /// Matches on sortIndex, not on list position. It returns -1 silently, which SetDeckOrder reads
    /// as no card holding that slot.
    /// </summary>
    protected int FindCardBySortIndex(int sortIndex, List<Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].sortIndex == sortIndex)
                return i;
        }

        return -1;
    }
    /// <summary>
    /// Orders cards ascending by sortIndex for the final sort in SetDeckOrder.
    /// </summary>
    private int CardSorter(Card a, Card b)
    {
        return a.sortIndex - b.sortIndex;
    }
    /// <summary>
    /// Works on sortIndex values instead of list positions and sorts once at the end, so positions
    /// returned by FindCard stay valid for the whole pass. indexList holds slots freed by moved
    /// cards. A card pushed out of a wanted slot takes the oldest freed slot, or a temporary slot
    /// at or beyond cards.Count when none is free. Example: with A,B,C,D and D wanted at 0, A is
    /// parked at 4, slot 3 is freed, and D takes 0. The cleanup gives A slot 3, and the sort yields
    /// D,B,C,A.
    /// </summary>
    protected void SetDeckOrder(CardInfo[] order, List<Card> cards)
    {
        // Enumerate the cards so that our sorting is easier.
        for (int k = 0; k < cards.Count; k++)
            cards[k].sortIndex = k;

        // Change the order of the cards if the user wants
        List<int> indexList = new List<int>();
        // Temporary slots start at cards.Count, past every real index, so a parked card can be
        // recognized later by a sortIndex of at least cards.Count.
        int lastIndex = cards.Count;
        for (int i = 0; i < order.Length; i++)
        {
            int newIndex = FindCard(order[i].type, order[i].cardValue, cards);
            if (newIndex >= 0)
            {
                // This card doesn't need to move. Go to the next iteration...
                if (cards[newIndex].sortIndex == order[i].desiredIndex)
                    continue;
                // Try to add this new index into the index list first
                if (!indexList.Contains(order[i].desiredIndex))
                {
                    // Move the card currently in the desired spot out of the way.
                    int tempIndex = FindCardBySortIndex(order[i].desiredIndex, cards);
                    // When no card holds the wanted slot, nothing has to be moved aside.
                    if (tempIndex >= 0)
                    {
                        if (indexList.Count <= 0)
                        {
                            cards[tempIndex].sortIndex = lastIndex;
                            lastIndex++;
                        }
                        else
                        {
                            // Reusing the earliest freed slot fills gaps left by earlier moves
                            // before another temporary slot is needed.
                            cards[tempIndex].sortIndex = indexList[0];
                            indexList.RemoveAt(0);
                        }
                    }
                }
                // If it's already in there, this remove the index because we are reclaiming the index as ours
                else
                {
                    // The wanted slot was freed by an earlier move, so claiming it only takes it
                    // back off the free list.
                    indexList.Remove(order[i].desiredIndex);
                }

                // The moved card's old slot becomes free for later displaced cards or for the
                // cleanup pass.
                indexList.Add(cards[newIndex].sortIndex);
                cards[newIndex].sortIndex = order[i].desiredIndex;
            }
        }
        // Add in any left over indexes
        for (int i = 0; i < indexList.Count; i++)
        {
            // A freed slot at or beyond cards.Count was a temporary one, not a real position to
            // fill.
            if (indexList[i] >= cards.Count)
                continue;
            // This is extremely slow, but I don't want to hear complaints...
            for (int j = 0; j < cards.Count; j++)
            {
                // Each remaining real slot goes to the first card still parked beyond the deck,
                // which brings parked cards back into range before the sort.
                if (cards[j].sortIndex >= cards.Count)
                {
                    cards[j].sortIndex = indexList[i];
                    break;
                }
            }
        }

        cards.Sort(CardSorter);
    }

    /// <summary>
    /// Pairs the visual darkening with the Unclearable, Unmovable and ScenarioDisabled flags.
    /// LightenCard removes exactly these three, so the two undo each other.
    /// </summary>
    protected void DarkenCard(Card card)
    {
        card.Darken();
        card.AddFlag(CardFlags.Unclearable);
        card.AddFlag(CardFlags.Unmovable);
        card.AddFlag(CardFlags.ScenarioDisabled);
    }
    protected void DarkenCards(List<Card> cards)
    {
        foreach (Card card in cards)
            DarkenCard(card);
    }
    protected void DarkenCardAtLocation(int x, int y)
    {
        // The board is looked up by a Vector2 built from the integer column and row. A null entry
        // is logged instead of darkened.
        Card card = gameBoard.BoardEntities[new Vector2(x, y)];
        if (card != null)
            DarkenCard(card);
        else
            Debug.LogError("Scenario::DarkenCardAtLocation - Invalid card location: (" + x.ToString() + ", " + y.ToString() + ")");
    }

    protected void LightenCard(Card card)
    {
        card.Lighten();
        card.RemoveFlag(CardFlags.Unclearable);
        card.RemoveFlag(CardFlags.Unmovable);
        card.RemoveFlag(CardFlags.ScenarioDisabled);
    }
    protected void LightenCards(List<Card> cards)
    {
        foreach (Card card in cards)
            LightenCard(card);
    }
    protected void LightenCardAtLocation(int x, int y)
    {
        Card card = gameBoard.BoardEntities[new Vector2(x, y)];
        if (card != null)
            LightenCard(card);
        else
            Debug.LogError("Scenario::LightenCardAtLocation - Invalid card location: (" + x.ToString() + ", " + y.ToString() + ")");
    }

    /// <summary>
    /// Shows the dark input blocker and disables pause until the popup reports IsDone, which is
    /// polled once per frame. The UI is restored before GotoState, so the next state's StartState
    /// runs with normal input.
    /// </summary>
    protected virtual IEnumerator DisplayPopupThenProceedCoroutine(TutorialPopup popup, int nextState)
    {
        popup.Activate();
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);
        Settings.ScreenTraversal.DisablePauseButton = true;
        while (!popup.IsDone)
            yield return null;
        Settings.ScreenTraversal.DisablePauseButton = false;
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);

        GotoState(nextState);
    }

    /// <summary>
    /// Waits until HasInteractiveGameplayStarted, then fades the screen, blocks input, disables
    /// pause and pauses the game for the whole sequence. Steps run one after another, each waiting
    /// for its popup. Teardown mirrors setup, and an empty sequence still fades in and out before
    /// moving to nextState.
    /// </summary>
    protected IEnumerator ExplainSequenceCoroutine(ExplainData[] sequence, ArrowGraphic arrowGfx, bool useDarkInputBlocker, int nextState)
    {
        // Ensure they are actually playing the game for real if we are still calling the scenario's RedoMatches
        while (!HasInteractiveGameplayStarted())
            yield return null;

        ScreenManager.GameplayScreen.screenFader.PlayForward();
        UIManager.ToggleUIElement(useDarkInputBlocker ? UIElement.InputBlockerDark : UIElement.InputBlocker, true);
        Settings.ScreenTraversal.DisablePauseButton = true;
        GameManager.TimeManager.PauseGame(true);
        for (int i = 0; i < sequence.Length; i++)
        {
            sequence[i].popup.Activate();
            // The arrow is shown only when the step asks for it, but it is deactivated after every
            // step, so no arrow carries over into the next step.
            if (arrowGfx != null && sequence[i].isArrowActive)
            {
                arrowGfx.Activate(sequence[i].arrowLocation, true);
                arrowGfx.SetAngle(sequence[i].arrowRotation);
            }

            while (!sequence[i].popup.IsDone)
                yield return null;

            sequence[i].popup.Deactivate();
            if (arrowGfx != null)
                arrowGfx.Deactivate();
        }
        GameManager.TimeManager.PauseGame(false);
        Settings.ScreenTraversal.DisablePauseButton = false;
        UIManager.ToggleUIElement(useDarkInputBlocker ? UIElement.InputBlockerDark : UIElement.InputBlocker, false);
        ScreenManager.GameplayScreen.screenFader.PlayReverse();

        GotoState(nextState);
    }

    /// <summary>
    /// Ends at once if the powerup is already owned. Otherwise it frees inventory slot 0 when the
    /// inventory is full and adds the powerup's cost to chips when they fall short, so the purchase
    /// can be made. It then points the hand at the first grid item and waits.
    /// </summary>
    protected IEnumerator WaitForUserToBuyPowerupCoroutine(TutorialPopup popup, HandGraphic hand, PowerupType pow, int nextState)
    {
        // If a powerup of this type is already in the inventory, just bail out...
        if (PowerupManager.IsPowerupInInventory(pow))
        {
            GotoState(nextState);
            yield break;
        }

        // Remove a powerup to make 100% sure we have a spot for this ... 
        if (!PowerupManager.IsPowerupInventoryRoomAvailable())
            PowerupManager.RemovePowerup(0);

        if (UserData.Chips < PowerupManager.PowerupCost(pow))
        {
            UserData.Chips += PowerupManager.PowerupCost(pow);
            Debug.LogWarning("Scenario::WaitForUserToBuyPowerupCoroutine - We had to bail the user out of a non-progress bug. Tell the user.");
        }

        if (popup != null)
            popup.Activate();

        GameObject gridItem = ScreenManager.SoloPowerupSelectionScreen.GetPowerupObject(0);
        if (hand != null)
            hand.Activate(HandGraphic.AnimNames.Tap, gridItem.transform.position);

        bool powerupChosen = false;
        // Any InventoryChanged event ends the wait, whichever powerup was bought. The handler is
        // removed right afterward, so it does not outlive the wait.
        System.Action<PowerupType[]> callback = (PowerupType[] inventory) =>
        {
            powerupChosen = true;
        };
        PowerupManager.InventoryChanged += callback;
        while (!powerupChosen)
            yield return null;
        PowerupManager.InventoryChanged -= callback;

        if (hand != null)
            hand.Deactivate();

        if (popup != null)
        {
            // The outro is awaited through IsDone, so the next state starts only after the popup
            // has left.
            popup.PlayOutro();
            while (!popup.IsDone)
                yield return null;
        }

        GotoState(nextState);
        yield break;
    }

    protected IEnumerator WaitForAllPopupsToFinishCoroutine(int nextState)
    {
        // Waits at least 0.1 seconds before polling. It then checks every frame until no table
        // status popup is shown or queued.
        yield return new WaitForSeconds(0.1f);
        while (TableStatusPopup.IsPopupActiveOrQueued())
            yield return null;

        GotoState(nextState);
    }

    /// <summary>
    /// Pauses only the timer, not the whole game. It darkens every active card and re-lightens the
    /// one at (x, y), so that card is the only one without the scenario flags, and UpdateMatches is
    /// rerun after each change of flags. Afterward every active card is lightened, including cards
    /// darkened before this coroutine began.
    /// </summary>
    protected IEnumerator ExplainCardCoroutine(TutorialPopup popup, int x, int y, int nextState)
    {
        // Ensure they are actually playing the game for real if we are still calling the scenario's RedoMatches
        while (!HasInteractiveGameplayStarted())
            yield return null;

        timeManager.PauseTimer(true);
        DarkenCards(cardManager.ActiveCards);
        LightenCardAtLocation(x, y);
        cardManager.UpdateMatches(false);

        popup.Activate();
        Settings.ScreenTraversal.DisablePauseButton = true;
        while (!popup.IsDone)
            yield return null;

        LightenCards(cardManager.ActiveCards);
        cardManager.UpdateMatches(false);
        Settings.ScreenTraversal.DisablePauseButton = false;
        timeManager.PauseTimer(false);

        GotoState(nextState);
    }

    /// <summary>
    /// All three conditions must hold: the gameplay screen is in play, no owned GameStart powerups
    /// remain, and no major visual effects are queued. The tutorial coroutines poll this each
    /// frame.
    /// </summary>
    protected bool HasInteractiveGameplayStarted()
    {
        if (!GameplayScreen.IsInGamePlayState )
            return false;
        if (PowerupManager.GetOwnedPowerupsOfUseType(Powerup.UseType.GameStart).Count > 0)
            return false;
        if (GameManager.VFXManager.AreMajorEffectsQueued())
            return false;
        return true;
    }

    protected bool AreAnyCardsSwapping()
    {
        for (int i = 0; i < cardManager.ActiveCards.Count; i++)
        {
            if (cardManager.ActiveCards[i].IsSwapping)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the picked card from the list, so repeated calls draw without replacement. Returns
    /// null on an empty list. The one-card branch gives the same result as Range(0, 1).
    /// </summary>
    protected Card GetRandomCard(List<Card> list)
    {
        Card retval = null;
        if (list.Count > 0)
        {
            if (list.Count == 1)
                retval = list[0];
            else
                retval = list[Random.Range(0, list.Count)];
            list.Remove(retval);
        }
        return retval;
    }

    /// <summary>
    /// These fields hold localization keys; ScenarioName and RulesOfPlay look them up on each read.
    /// </summary>
    [SerializeField]
    protected string scenarioNameID;
    [SerializeField]
    protected string rulesOfPlayID;
    [SerializeField]
    protected CharacterData character;

    protected TimeManager timeManager;
    protected CardManager cardManager;
    protected GameBoard gameBoard;
    protected MultiplierManager multiManager;
    protected HotHand hotHand;

    private float timeInState;
    /// <summary>
    /// -1 means no state, and GotoState skips the StartState and EndState hooks for negative
    /// values.
    /// </summary>
    private int currentState = -1;
    private int previousState = -1;
}
