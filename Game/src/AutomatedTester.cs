/*
 * Drives the game with no hardware input by sending simulated presses, releases and drags to the
 * UI camera. A state machine runs the steps in turn: reach the home screen, start the scenario at
 * scenarioIndex, buy three powerups and start gameplay. During gameplay it loops through random
 * card swaps, match drags and timed powerup taps until gameplay ends, then returns through the
 * results screen to powerup selection. GotoState ends the old state and starts the new one, and
 * most states hand off to a coroutine that later calls GotoState itself. Gameplay and time events
 * are subscribed once per game and unsubscribed in their handlers. The nested AutoTouch holds at
 * most one simulated touch and its on-screen marker.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

/// <summary>
/// AutomatedTester.cs
/// Purpose:
///     The AutomatedTester allows us to run through the game with no input from the hardware
///     keyboard, mouse, or touch screen.
/// </summary>
public class AutomatedTester : MonoBehaviour
{
    /// <summary>
    /// Tells the input helpers how to read a position: Viewport and World points are converted to
    /// screen points before being sent, and Screen points are sent unchanged.
    /// </summary>
    public enum CoordsType
    {
        Viewport,
        World,
        Screen
    }

    /// <summary>
    /// Seconds a tap holds its press before TapCoroutine releases it.
    /// </summary>
    public float tapTime = 0.2f;

    /// <summary>
    /// Marker shown where the simulated touch is; AutoTouch moves and toggles it, and it is hidden
    /// when gameplay ends or the component is disabled.
    /// </summary>
    public GameObject touchGfx = null;

    public RateUsPopup ratePopup;
    public LevelUpPopup levelPopups;

    /// <summary>
    /// Index passed to ScenarioManager.PlayScenario when the ChooseLevel state runs.
    /// </summary>
    public int scenarioIndex = 0;

    private AutoTouch autoToucher;

    /// <summary>
    /// The card tapped by Swap1; Swap2 rerolls until it picks a different card.
    /// </summary>
    private Card firstCard = null;
    private Card secondCard = null;


    private enum States
    {
        Uninit,
        GetToPowerupScreen,
        ChoosePowerups,
        GetToGameplay,
        Play,
        Swap1,
        Swap2,
        Swipe,
        UsePowerup,
        GameEnd,
        ResultsScreen,
        GetToMapScreen,
        ChooseLevel,
        WaitForInput
    }

    /// <summary>
    /// Current step of the run; change it only through GotoState so that the matching StartState
    /// work runs.
    /// </summary>
    [SerializeField]
    private States state;

    /// <summary>
    /// Set in Awake; a second instance logs an error and then replaces the first.
    /// </summary>
    private static AutomatedTester instance = null;
    public static AutomatedTester Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Powerup cards counted in the board corners when gameplay starts; ActivatePowerup decrements
    /// it, and UseAPowerup uses it to choose which corner to tap.
    /// </summary>
    private int numPowerups = 0;
    /// <summary>
    /// Raised by PowerupTrigger at each time checkpoint and cleared once the powerup tap finishes
    /// or no powerup is found; PlayCoroutine waits while it is set.
    /// </summary>
    private bool usePowerup = false;

    /// <summary>
    /// True while a match drag is in progress, from ClearMatch until 0.75 seconds after
    /// DragCoroutine releases; SwipeStuff starts no new drag while it is set.
    /// </summary>
    private bool isClearing = false;
    /// <summary>
    /// True while SwipeStuff is still working through the board's matches; PlayCoroutine waits on
    /// it before the next swap.
    /// </summary>
    private bool isMatching = false;

    /// <summary>
    /// EndState runs for the old state before the field changes, then StartState runs for the new
    /// one. States backed by coroutines return at once, so the caller continues while the new
    /// state's work runs on later frames.
    /// </summary>
    private void GotoState(States nextState)
    {
        EndState();
        state = nextState;
        StartState();
    }

    /// <summary>
    /// Swap1, Swap2 and UsePowerup do their work inside this call, and coroutine states run up to
    /// their first yield here. Uninit and GameEnd start nothing, and a state with no case logs an
    /// error.
    /// </summary>
    private void StartState()
    {
        switch(state)
        {
        case States.Uninit:
            break;
        case States.GetToMapScreen:
            StartCoroutine(GetToMapScreenCoroutine());
            break;
        case States.ChoosePowerups:
            StartCoroutine(ChoosePowerupsCoroutine());
            break;
        case States.ChooseLevel:
            StartCoroutine(ChooseLevelCoroutine());
            break;
        case States.GetToGameplay:
            StartCoroutine(GetToGameplayCoroutine());
            break;
        case States.Play:
            StartCoroutine(PlayCoroutine());
            break;
        case States.Swap1:
            Swap1Stuff();
            break;
        case States.Swap2:
            Swap2Stuff();
            break;
        case States.Swipe:
            StartCoroutine(SwipeStuff());
            break;
        case States.UsePowerup:
            UseAPowerup();
            break;
        case States.GameEnd:
            break;
        case States.ResultsScreen:
            StartCoroutine(ResultsScreenCoroutine());
            break;
        case States.WaitForInput:
            StartCoroutine(WaitForInputCoroutine());
            break;
        default:
            Debug.LogError("AutomatedTester::StartState - Unhandled state: " + state.ToString());
            break;
        }
    }

    /// <summary>
    /// Every state has a case here but none does any work; the default only logs states missing
    /// from the switch.
    /// </summary>
    private void EndState()
    {
        switch(state)
        {
        case States.Uninit:
            break;
        case States.GetToPowerupScreen:
            break;
        case States.ChoosePowerups:
            break;
        case States.GetToGameplay:
            break;
        case States.Play:
            break;
        case States.Swap1:
            break;
        case States.Swap2:
            break;
        case States.Swipe:
            break;
        case States.UsePowerup:
            break;
        case States.GameEnd:
            break;
        case States.ResultsScreen:
            break;
        case States.ChooseLevel:
            break;
        case States.WaitForInput:
            break;
        case States.GetToMapScreen:
            break;
        default:
            Debug.LogError("AutomatedTester::EndState - Unhandled state: " + state.ToString());
            break;
        }
    }

    /// <summary>
    /// Waits, presses at the location, holds for tapTime, then releases. Because AutoTouch ignores
    /// a press while it is already touching, a tap that starts during another held tap sends
    /// nothing.
    /// </summary>
    private IEnumerator TapCoroutine(Vector3 location, int nextState, CoordsType type = CoordsType.Viewport, float waitTime = 0)
    {
        yield return new WaitForSeconds(waitTime);
        autoToucher.Press(location, type);
        yield return new WaitForSeconds(tapTime);
        autoToucher.Release();
    }

    /// <summary>
    /// Presses at start, then moves the touch 0.05 units toward end each frame, so a 0.3-unit drag
    /// takes about six frames. The loop stops once 0.05 or less remains, and release happens at the
    /// last tracked point. isClearing stays set for 0.75 seconds after release, so SwipeStuff waits
    /// that long before starting the next drag.
    /// </summary>
    private IEnumerator DragCoroutine(Vector3 start, Vector3 end, CoordsType type = CoordsType.World)
    {
        Vector3 tracker = start;
        autoToucher.Press(start, type);
        yield return new WaitForEndOfFrame();

        while (Vector3.Distance(tracker, end) > 0.05)
        {
            autoToucher.Drag(Vector3.MoveTowards(tracker, end, 0.05f) - tracker);
            tracker = Vector3.MoveTowards(tracker, end, 0.05f);
            yield return new WaitForEndOfFrame();
        }

        autoToucher.Release();
        yield return new WaitForSeconds(0.75f);
        isClearing = false;
    }

    /// <summary>
    /// Picks random cells in rows and columns 0 to 4. Empty cells and powerup or special cards are
    /// skipped without counting a try, while each ordinary card counts as one. The search ends at
    /// the first card valid for swapping or after five counted tries, returning the last card
    /// checked even if it is invalid.
    /// </summary>
    private Card SelectRandomCard()
    {
        int row = -1;
        int col = -1;
        bool noPowerups = false;
        Card randomCard = GameManager.GameBoard.BoardEntities.FirstOrDefault(card => card.Key == new Vector2(0, 0)).Value;

        int tries = 0;

        while (!noPowerups && tries < 5)
        {
            row = UnityEngine.Random.Range(0, 5);
            col = UnityEngine.Random.Range(0, 5);

            randomCard = GameManager.GameBoard.BoardEntities.FirstOrDefault(card => card.Key == new Vector2(row, col)).Value;
            if (randomCard == null)
                continue;

            if (randomCard.Type == CardType.PowerupCard || randomCard.Type == CardType.SpecialCard)
                continue;

            tries++;
            if (!randomCard.IsInvalidForSwapping())
                noPowerups = true;
        }

        return randomCard;
    }

    /// <summary>
    /// A null powerup, meaning the corner held no PowerupCard, only clears usePowerup and leaves
    /// numPowerups unchanged. Otherwise it decrements the count, releases any held touch, presses
    /// the powerup's world position for one second and releases, then clears usePowerup so that
    /// PlayCoroutine resumes.
    /// </summary>
    private IEnumerator ActivatePowerup(PowerupCard powerup)
    {
        if (powerup == null)
        {
            usePowerup = false;
            yield break;
        }

        numPowerups--;
        yield return new WaitForSeconds(1f);
        autoToucher.Release();
        autoToucher.Press(powerup.WorldPosition, CoordsType.World);
        yield return new WaitForSeconds(1f);
        autoToucher.Release();
        usePowerup = false;
    }

    /// <summary>
    /// Chooses the corner from the remaining count: (4,4) with three left, (4,0) with two and (0,0)
    /// with one. Example: numPowerups 2 selects (4,0). With none left it only clears usePowerup.
    /// </summary>
    private void UseAPowerup()
    {
        if (numPowerups > 2)
        {
            StartCoroutine(ActivatePowerup(
                GameManager.GameBoard.BoardEntities.FirstOrDefault(
                    card => card.Key == new Vector2(4, 4)).Value as PowerupCard
                )
            );
        }
        else if (numPowerups > 1)
        {
            StartCoroutine(ActivatePowerup(
                GameManager.GameBoard.BoardEntities.FirstOrDefault(
                    card => card.Key == new Vector2(4, 0)).Value as PowerupCard
                )
            );
        }
        else if (numPowerups > 0)
        {
            StartCoroutine(ActivatePowerup(
                GameManager.GameBoard.BoardEntities.FirstOrDefault(
                    card => card.Key == new Vector2(0, 0)).Value as PowerupCard
                )
            );
        }
        else
        {
            usePowerup = false;
        }
    }

    /// <summary>
    /// The public tap entry points act only while the state is WaitForInput; in any other state the
    /// call does nothing.
    /// </summary>
    public void ClickAtWorldLocation(Vector3 location)
    {
        if (state == States.WaitForInput)
            StartCoroutine(TapCoroutine(location, (int) States.GetToPowerupScreen, CoordsType.World, 0.5f));
    }

    public void ClickAtScreenLocation(Vector3 location)
    {
        if (state == States.WaitForInput)
            StartCoroutine(TapCoroutine(location, (int) States.GetToPowerupScreen, CoordsType.Screen, 0.5f));
    }

    public void ClickAtViewportLocation(Vector3 location)
    {
        if (state == States.WaitForInput)
            StartCoroutine(TapCoroutine(location, (int) States.GetToPowerupScreen, CoordsType.Viewport, 0.5f));
    }

    /// <summary>
    /// The drag entry points follow the same WaitForInput rule and run DragCoroutine, which also
    /// clears isClearing when it finishes.
    /// </summary>
    public void DragWorld(Vector3 start, Vector3 end)
    {
        if (state == States.WaitForInput)
            StartCoroutine(DragCoroutine(start, end, CoordsType.World));
    }

    public void DragScreen(Vector3 start, Vector3 end)
    {
        if (state == States.WaitForInput)
            StartCoroutine(DragCoroutine(start, end, CoordsType.Screen));
    }

    public void DragViewport(Vector3 start, Vector3 end)
    {
        if (state == States.WaitForInput)
            StartCoroutine(DragCoroutine(start, end, CoordsType.Viewport));
    }

    /// <summary>
    /// Ends gameplay through the same handler the InteractiveGameplayEnded event uses, which
    /// unsubscribes the time triggers and stops all coroutines.
    /// </summary>
    public void ChewieGetUsOutOfHere()
    {
        HandleInteractiveGameplayEnded();
    }

    /// <summary>
    /// After two seconds, taps the same viewport point GetToGameplay taps and subscribes to the end
    /// of gameplay.
    /// </summary>
    private IEnumerator WaitForInputCoroutine()
    {
        yield return new WaitForSeconds(2f);

        StartCoroutine(TapCoroutine(new Vector3(0.675f, 0.327f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;
    }

    /// <summary>
    /// Starts the scenario at scenarioIndex directly through ScenarioManager after one second, then
    /// moves on to powerup selection.
    /// </summary>
    private IEnumerator ChooseLevelCoroutine()
    {
        yield return new WaitForSeconds(1f);
        ScenarioManager.PlayScenario(scenarioIndex, false);

        GotoState(States.ChoosePowerups);
    }

    /// <summary>
    /// Taps near the bottom-left corner once a second until the current screen is Home, then taps
    /// the upper centre and moves to ChooseLevel half a second later. Each TapCoroutine runs on its
    /// own, so the loop does not wait for a tap to finish.
    /// </summary>
    private IEnumerator GetToMapScreenCoroutine()
    {
        while(ScreenManager.CurrentScreen != GameScreenType.Home)
        {
            StartCoroutine(TapCoroutine(new Vector3(0.1f, 0.05f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
            yield return new WaitForSeconds(1f);
        }

        StartCoroutine(TapCoroutine(new Vector3(0.5f, 0.76f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
        yield return new WaitForSeconds(0.5f);
        GotoState(States.ChooseLevel);
    }

    /// <summary>
    /// Opens powerup selection if it is not showing and closes the discount popup if it is active.
    /// After buying, it taps near the bottom-right corner and moves to GetToGameplay in the same
    /// frame as that tap.
    /// </summary>
    private IEnumerator ChoosePowerupsCoroutine()
    {
        yield return new WaitForSeconds(2f);

        if (ScreenManager.CurrentScreen != GameScreenType.PowerupSelection)
        {
            ScreenManager.GoToScreen(GameScreenType.PowerupSelection, true);
            yield return new WaitForSeconds(1f);
        }

        PowerupDiscountPopup popup = ScreenManager.MultPowerupSelectionScreen.DiscountPopup;

        if (popup != null && popup.root.activeInHierarchy)
        {
            StartCoroutine(TapCoroutine(new Vector3(0.925f, 0.802f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
            yield return new WaitForSeconds(0.5f);
        }

        int temp = 0;

        // Buys the level's powerups at random until three are owned; a level that sells fewer never
        // finishes this.
        while (PowerupManager.PowerupInventoryCount < 3)
        {
            // Random.Range with int arguments excludes the upper bound, so temp is always an index
            // inside Allowed.
            temp = UnityEngine.Random.Range(0, ScenarioManager.GameplaySettings.Powerups.Allowed.Length);
            PowerupManager.BuyPowerup(ScenarioManager.GameplaySettings.Powerups.Allowed[temp]);
            yield return new WaitForSeconds(0.75f);
        }

        StartCoroutine(TapCoroutine(new Vector3(0.828f, 0.054f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));

        GotoState(States.GetToGameplay);
    }

    /// <summary>
    /// Waits two seconds, taps, and subscribes to gameplay start and end; the next state change
    /// comes from HandleInteractiveGameplayStarted.
    /// </summary>
    private IEnumerator GetToGameplayCoroutine()
    {
        yield return new WaitForSeconds(2f);

        StartCoroutine(TapCoroutine(new Vector3(0.675f, 0.327f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
        GameplayScreen.InteractiveGameplayStarted += HandleInteractiveGameplayStarted;
        GameplayScreen.InteractiveGameplayEnded += HandleInteractiveGameplayEnded;
    }

    /// <summary>
    /// Unsubscribes from gameplay end and the three time checkpoints, hides the marker and stops
    /// every coroutine, including PlayCoroutine. It then enters GameEnd, which starts nothing; the
    /// run resumes when HandleLeavingScreen fires.
    /// </summary>
    private void HandleInteractiveGameplayEnded()
    {
        GameplayScreen.InteractiveGameplayEnded -= HandleInteractiveGameplayEnded;
        GameManager.TimeManager.ThreeQuartersLeft -= PowerupTrigger;
        GameManager.TimeManager.HalfLeft -= PowerupTrigger;
        GameManager.TimeManager.OneQuarterLeft -= PowerupTrigger;

        touchGfx.SetActive(false);
        StopAllCoroutines();
        
        GotoState(States.GameEnd);
    }

    /// <summary>
    /// Runs once per game and unsubscribes itself first. It counts powerup cards in the same three
    /// corners UseAPowerup taps, then subscribes to leaving the screen and to the time checkpoints.
    /// It also resets flags that a stopped coroutine may have left set, then starts Play.
    /// </summary>
    private void HandleInteractiveGameplayStarted()
    {
        GameplayScreen.InteractiveGameplayStarted -= HandleInteractiveGameplayStarted;

        if (GameManager.GameBoard.BoardEntities[new Vector2(0, 0)].Type == CardType.PowerupCard)
            numPowerups++;
        if (GameManager.GameBoard.BoardEntities[new Vector2(4, 0)].Type == CardType.PowerupCard)
            numPowerups++;
        if (GameManager.GameBoard.BoardEntities[new Vector2(4, 4)].Type == CardType.PowerupCard)
            numPowerups++;

        GameplayScreen.LeavingScreen += HandleLeavingScreen;
        
        GameManager.TimeManager.ThreeQuartersLeft += PowerupTrigger;
        GameManager.TimeManager.HalfLeft += PowerupTrigger;
        GameManager.TimeManager.OneQuarterLeft += PowerupTrigger;

        isClearing = false;
        isMatching = false;
        GotoState(States.Play);
    }

    /// <summary>
    /// Fires when the gameplay screen closes; it unsubscribes itself and moves to the results
    /// screen.
    /// </summary>
    private void HandleLeavingScreen()
    {
        GameplayScreen.LeavingScreen -= HandleLeavingScreen;
        GotoState(States.ResultsScreen);
    }

    /// <summary>
    /// Subscribed to three time checkpoints, so at most three powerup uses are requested per game.
    /// </summary>
    private void PowerupTrigger()
    {
        usePowerup = true;
    }

    /// <summary>
    /// Taps the bottom-right point twice, one second apart, and closes the chip promo popup if it
    /// is showing. It then returns to ChoosePowerups, so the next game starts without going back
    /// through the map.
    /// </summary>
    private IEnumerator ResultsScreenCoroutine()
    {
        yield return new WaitForSeconds(3f);
        StartCoroutine(TapCoroutine(new Vector3(0.925f,0.05f,0), (int) States.Uninit, CoordsType.Viewport, 0f));

        yield return new WaitForSeconds(1f);
        StartCoroutine(TapCoroutine(new Vector3(0.925f, 0.05f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
        
        yield return new WaitForSeconds(1f);
        if (ChipPromoPopUp.IsActive())
        {
            StartCoroutine(TapCoroutine(new Vector3(0.928f, 0.784f, 0), (int) States.Uninit, CoordsType.Viewport, 0f));
            yield return new WaitForSeconds(0.5f);
        }

        GotoState(States.ChoosePowerups);
    }

    /// <summary>
    /// Loops while the state is one of the gameplay states it switches between itself. Each pass
    /// uses a triggered powerup and waits for it, waits half a second, clears all current matches
    /// by dragging, then taps two random cards 0.1 seconds apart. SwipeStuff sets isMatching before
    /// its first yield, so the wait after entering Swipe cannot pass before matching starts.
    /// </summary>
    private IEnumerator PlayCoroutine()
    {
        while (state == States.Play || state == States.Swap1 || state == States.Swap2  || state == States.Swipe || state == States.UsePowerup)
        {
            if (usePowerup)
            {
                GotoState(States.UsePowerup);
                while (usePowerup)
                {
                    yield return null;
                }
            }
            yield return new WaitForSeconds(0.5f);

            GotoState(States.Swipe);
            while (isMatching)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);
            GotoState(States.Swap1);
            yield return new WaitForSeconds(0.1f);
            GotoState(States.Swap2);
        }
    }
    
    /// <summary>
    /// Taps the card's world position, with z set to the camera's near clip plane.
    /// </summary>
    private void Swap1Stuff()
    {
        firstCard = SelectRandomCard();

        StartCoroutine(TapCoroutine(
            new Vector3(firstCard.WorldPosition.x, firstCard.WorldPosition.y, UICamera.mainCamera.nearClipPlane), 
            (int) States.Swap2, CoordsType.World, 0f));
    }

    /// <summary>
    /// Rerolls until the card differs from firstCard, then taps it the same way as Swap1Stuff.
    /// </summary>
    private void Swap2Stuff()
    {
        secondCard = SelectRandomCard();

        while (secondCard == firstCard)
        {
            secondCard = SelectRandomCard();
        }

        StartCoroutine(TapCoroutine(
            new Vector3(secondCard.WorldPosition.x, secondCard.WorldPosition.y, UICamera.mainCamera.nearClipPlane), 
            (int)States.Play, CoordsType.World, 0f));
    }

    /// <summary>
    /// While the card manager reports matches, starts a drag for the first match whenever no drag
    /// is running, checking again each frame. isMatching clears only once the list is empty.
    /// </summary>
    private IEnumerator SwipeStuff()
    {
        isMatching = true;
        while(GameManager.CardManager.Matches.Count > 0)
        {
            if(!isClearing)
            {
                StartCoroutine(ClearMatch(GameManager.CardManager.Matches[0]));
            }
            yield return new WaitForEndOfFrame();
        }
        isMatching = false;
    }

    /// <summary>
    /// Drags from the first matched card to the second, moving the end point 0.1 world units
    /// further along each axis where their board positions differ. Example: start at (1,2) and end
    /// at (2,2) adds 0.1 to endPos.x and leaves y alone. Needs at least two matched cards;
    /// DragCoroutine clears isClearing.
    /// </summary>
    private IEnumerator ClearMatch(MatchBase match)
    {
        isClearing = true;
        Card start = match.MatchedCards[0];
        Card end = match.MatchedCards[1];

        Vector3 startPos = start.WorldPosition;
        Vector3 endPos = end.WorldPosition;
        

        if(end.Position.x > start.Position.x)
            endPos.x += 0.1f;
        else if(end.Position.x < start.Position.x)
            endPos.x -= 0.1f;

        if(end.Position.y > start.Position.y)
            endPos.y += 0.1f;
        else if(end.Position.y < start.Position.y)
            endPos.y -= 0.1f;

        StartCoroutine(DragCoroutine(startPos, endPos, CoordsType.World));

        yield break;
    }

    /// <summary>
    /// Converts the point to screen coordinates by its type before sending the simulated drag.
    /// </summary>
    public static void DEBUG_OnDrag(Vector3 loc, CoordsType type)
    {
        switch(type)
        {
        case CoordsType.Screen:
            UICamera.SendSimulatedDrag(loc);
            break;
        case CoordsType.Viewport:
            UICamera.SendSimulatedDrag(UICamera.mainCamera.ViewportToScreenPoint(loc));
            break;
        case CoordsType.World:
            UICamera.SendSimulatedDrag(UICamera.mainCamera.WorldToScreenPoint(loc));
            break;
        }
    }

    /// <summary>
    /// Same conversion as DEBUG_OnDrag, sending a press when isDown is true and a release when it
    /// is false.
    /// </summary>
    public static void DEBUG_OnPress(bool isDown, Vector3 loc, CoordsType type)
    {
        switch(type)
        {
        case CoordsType.Screen:
            UICamera.SendSimulatedClick(loc, isDown);
            break;
        case CoordsType.Viewport:
            UICamera.SendSimulatedClick(UICamera.mainCamera.ViewportToScreenPoint(loc), isDown);
            break;
        case CoordsType.World:
            UICamera.SendSimulatedClick(UICamera.mainCamera.WorldToScreenPoint(loc), isDown);
            break;
        }
    }

    /// <summary>
    /// Disables itself right after registering, so nothing runs until the component is enabled.
    /// AutoTouch is built here from touchGfx, so that field must be assigned before Awake.
    /// </summary>
    void Awake()
    {
       if(instance != null)
        Debug.LogError("AutomatedTester::Awake - Duplicate instance of this object in the heirarchy. Only use 1.", this);

        instance = this;
        enabled = false;

        autoToucher = new AutoTouch(touchGfx);
    }

    /// <summary>
    /// Forwards each frame to AutoTouch, whose Update does no work in any state.
    /// </summary>
    void Update()
    {
        
        autoToucher.Update();
    }

    /// <summary>
    /// Grants 100000 chips, turns off ads and marks the game as rated. It also releases any touch
    /// left from a previous run, prepares the UI camera's simulator and starts from GetToMapScreen.
    /// </summary>
    void OnEnable()
    {
        UserData.Chips += 100000;
        autoToucher.Release();
        UICamera.InitializeSimulator();
        UserData.DisableAllAds = true;
        UserData.HasRatedTheGame = true;
        GotoState(States.GetToMapScreen);
    }

    /// <summary>
    /// The state field keeps its last value, and the next enable starts again from GetToMapScreen.
    /// </summary>
    void OnDisable()
    {
        touchGfx.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// Holds one simulated touch, either NoTouch or Touch. Press acts only from NoTouch and Release
    /// only from Touch, so presses do not stack and an extra release does nothing.
    /// </summary>
    private class AutoTouch
    {
        private enum TouchStates
        {
            Uninit,
            NoTouch,
            Touch
        }

        private TouchStates  state;
        /// <summary>
        /// Kept as a Vector2, so the z of a pressed location is dropped and the coordinate
        /// conversions see z = 0.
        /// </summary>
        private Vector2 touchLocation = Vector2.zero;
        private GameObject touchGfx;
        /// <summary>
        /// Coordinate type of the current press, reused by Release and Drag.
        /// </summary>
        private CoordsType _type;

        public AutoTouch(GameObject touchGraphicObj)
        {
            touchGfx = touchGraphicObj;
            GotoState(TouchStates.NoTouch);
        }

        private void GotoState(TouchStates newState)
        {
            EndState();
            state = newState;
            StartState();
        }

        /// <summary>
        /// On entering Touch, converts the press location to world space by its type and shows the
        /// marker there.
        /// </summary>
        private void StartState()
        {
            if (state == TouchStates.Touch)
            {
                if (_type == CoordsType.Screen)
                {
                    touchGfx.transform.position = UICamera.mainCamera.ScreenToWorldPoint(touchLocation);
                }
                else if (_type == CoordsType.Viewport)
                {
                    touchGfx.transform.position = UICamera.mainCamera.ViewportToWorldPoint(touchLocation);
                }
                else
                {
                    touchGfx.transform.position = touchLocation;
                }

                touchGfx.SetActive(true);
            }
        }

        /// <summary>
        /// On leaving Touch, moves the marker to the origin and hides it.
        /// </summary>
        private void EndState()
        {
            if (state == TouchStates.Touch)
            {
                touchGfx.transform.position = Vector3.zero;
                touchGfx.SetActive(false);
            }
        }

        public void Press(Vector3 location, CoordsType type)
        {
            if (state == TouchStates.NoTouch)
            {
                touchLocation = location;
                _type = type;
                DEBUG_OnPress(true, touchLocation, type);
                GotoState(TouchStates.Touch);
            }
        }

        public void Release()
        {
            if(state == TouchStates.Touch)
            {
                DEBUG_OnPress(false, touchLocation, _type);
                GotoState(TouchStates.NoTouch);
            }
        }

        /// <summary>
        /// Adds the delta to the stored location and moves the marker by the same amount in world
        /// units, then sends the new location as a drag in the press's coordinate type; does
        /// nothing when not touching.
        /// </summary>
        public void Drag(Vector2 delta)
        {
            if(state == TouchStates.Touch)
            {
                touchLocation += delta;
                touchGfx.transform.position = touchGfx.transform.position + new Vector3(delta.x, delta.y, 0);
                DEBUG_OnDrag(touchLocation, _type);
            }
        }

        public void Update()
        {
           switch(state)
           {
               case TouchStates.Touch:
                   break;
               default:
                   break;
           }
        }
    }
}
