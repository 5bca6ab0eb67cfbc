/*
 * Routes navigation between the game's UI screens, held by a single scene instance. Start maps
 * each GameScreenType to its screen component and shows the first screen. GoToScreen preloads the
 * target behind a loading screen, then PerformScreenTransition swaps screens, either with animated
 * transitions under an input blocker or by disabling one screen and enabling the other. A static
 * history stack feeds GoBack. The shared static fields currentScreen and nextScreen make new
 * requests wait while an animated change runs, until TransitionCompleteHandler settles it.
 * ScreenChanged reports the destination when a change starts; ScreenChangeComplete fires only when
 * an animated change finishes.
 */
using System;
using System.Collections.Generic;
using BradaNo;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// Screen components assigned in the scene; the static properties below read them through the
    /// instance, and Start maps each one to its GameScreenType.
    /// </summary>
    public HomeScreen homeScreenRef;
    public LeaderboardScreen leaderboardScreen;
    public AwardScreen awardScreenRef;
    public InviteScreen inviteScreenRef;
    public TableDetailsScreen tableDetailsScreenRef;
    public PowerupSelectionScreen soloPowerupSelectionScreenRef;
    public MultiplayerPowerupSelectionScreen multPowerupSelectionScreenRef;
    public GameplayScreen gameplayScreenRef;
    public ResultsScreen resultsScreenRef;
    public RankScreen rankScreenRef;
    public AboutScreen aboutScreenRef;
    public SettingsScreen SettingsScreenRef;
    public InboxScreen inboxScreenRef;
    public MainMenuScreen mainMenuScreenRef;
    public WelcomeScreen welcomeScreenRef;
    public MapScreen mapScreenRef;
    public TablesScreen tablesScreenRef;
    /// <summary>
    /// Screen that Start shows for any player who is not brand new; it must be one of the types
    /// Start maps, or the dictionary lookup in Start throws KeyNotFoundException.
    /// </summary>
    public GameScreenType startScreen;
    public GameScreenType progressionStartScreen;

    /// <summary>
    /// Set by Awake; every static screen property reads its reference through this.
    /// </summary>
    private static ScreenManager instance;
    
    public static bool doInstanceTransition = false;


    /// <summary>
    /// Static, so it outlives the component and is rebuilt by Start; it never holds an entry for
    /// None or Changing.
    /// </summary>
    private static Dictionary<GameScreenType, GameScreen> screenObjectDict = new Dictionary<GameScreenType, GameScreen>();
    /// <summary>
    /// Back history whose top is the screen GoBack returns to; pushed and cleared by
    /// PerformScreenTransition, GoBack, ClearHistory and PopLastScreen.
    /// </summary>
    private static Stack<GameScreenType> screenStack = new Stack<GameScreenType>();

    /// <summary>
    /// Holds Changing while an animated transition runs, which makes GoToScreen and GoBack turn
    /// away new requests.
    /// </summary>
    private static GameScreenType currentScreen = GameScreenType.None;
    /// <summary>
    /// Destination of the running animated transition, None when idle; GoToScreen refuses to start
    /// while it is set, and TransitionCompleteHandler resets it.
    /// </summary>
    private static GameScreenType nextScreen = GameScreenType.None;

    /// <summary>
    /// Raised with the destination as soon as a change begins, before any animation ends, and once
    /// from Start for the first screen.
    /// </summary>
    public static event Action<GameScreenType> ScreenChanged;
    /// <summary>
    /// Raised only from TransitionCompleteHandler, so instant, non-animated switches never raise
    /// it.
    /// </summary>
    public static event Action ScreenChangeComplete;


    /// <summary>
    /// Returns the home screen reference; Start maps it to GameScreenType.Home.
    /// </summary>
    public static HomeScreen MainMenuScreen
    {
        get { ConfirmValidInstance(); return instance.homeScreenRef; }
    }
    public static InviteScreen InviteScreen
    {
        get { ConfirmValidInstance(); return instance.inviteScreenRef; }
    }
    public static TableDetailsScreen TableDetailsScreen
    {
        get { ConfirmValidInstance(); return instance.tableDetailsScreenRef; }
    }
    public static PowerupSelectionScreen SoloPowerupSelectionScreen
    {
        get { ConfirmValidInstance(); return instance.soloPowerupSelectionScreenRef; }
    }
    public static MultiplayerPowerupSelectionScreen MultPowerupSelectionScreen
    {
        get { ConfirmValidInstance(); return instance.multPowerupSelectionScreenRef; }
    }
    public static GameplayScreen GameplayScreen
    {
        get { ConfirmValidInstance(); return instance.gameplayScreenRef; }
    }
    public static ResultsScreen ResultsScreen
    {
        get { ConfirmValidInstance(); return instance.resultsScreenRef; }
    }
    public static RankScreen RankScreen
    {
        get { ConfirmValidInstance(); return instance.rankScreenRef; }
    }
    public static AwardScreen AwardScreen
    {
        get { ConfirmValidInstance(); return instance.awardScreenRef;}
    }
    public static LeaderboardScreen LeaderboardScreen
    {
        get { ConfirmValidInstance(); return instance.leaderboardScreen; }
    }
    public static InboxScreen InboxScreen
    {
        get { ConfirmValidInstance(); return instance.inboxScreenRef; }
    }
    public static AboutScreen AboutScreen
    {
        get { ConfirmValidInstance(); return instance.aboutScreenRef; }
    }
    public static SettingsScreen SettingsScreen
    {
        get { ConfirmValidInstance(); return instance.SettingsScreenRef; }
    }
    /// <summary>
    /// Returns the main-menu screen reference; Start maps it to GameScreenType.MainMenu.
    /// </summary>
    public static MainMenuScreen FacebookSettingsScreen
    {
        get { ConfirmValidInstance(); return instance.mainMenuScreenRef; }
    }
    public static WelcomeScreen WelcomeScreen
    {
        get { ConfirmValidInstance(); return instance.welcomeScreenRef; }
    }
    public static MapScreen MapScreen
    {
        get { ConfirmValidInstance(); return instance.mapScreenRef; }
    }
    public static TablesScreen TablesScreen
    {
        get { ConfirmValidInstance(); return instance.tablesScreenRef; }
    }


    public static bool CanGoBack
    {
        // True when GoBack has an entry to pop.
        get { return screenStack.Count > 0; }
    }


    public static GameScreenType CurrentScreen
    {
        get { return currentScreen; }
    }


    public static GameScreenType PreviousScreen
    {
        // Uses Peek, not Pop, so reading this leaves the history unchanged; returns None when the
        // history is empty.
        get { return screenStack.Count > 0 ? screenStack.Peek() : GameScreenType.None; }
    }


    private void Awake()
    {
        // A second instance is only logged; it still replaces the first as the static instance.
        if (instance != null)
        {
            Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
        }
        instance = this;
    }

    
    void Start()
    {
        screenObjectDict.Clear();
        // Walks every enum value: None and Changing are navigation states with no screen, and any
        // value without a case is only logged and left unmapped.
        foreach (GameScreenType screenType in Enum.GetValues(typeof(GameScreenType)))
        {
            switch (screenType)
            {
                case GameScreenType.None:
                case GameScreenType.Changing:
                    break;
                case GameScreenType.Home:
                    // Each Add throws if the same type is already present, so the static map is
                    // cleared at the top of Start.
                    screenObjectDict.Add(screenType, MainMenuScreen);
                    break;
                case GameScreenType.Invite:
                    screenObjectDict.Add(screenType, InviteScreen);
                    break;
                case GameScreenType.TableDetails:
                    screenObjectDict.Add(screenType, TableDetailsScreen);
                    break;
                case GameScreenType.PowerupSelection:
                    screenObjectDict.Add(screenType, SoloPowerupSelectionScreen);
                    break;
                case GameScreenType.MultPowerupSelection:
                    screenObjectDict.Add(screenType, MultPowerupSelectionScreen);
                    break;
                case GameScreenType.Gameplay:
                    screenObjectDict.Add(screenType, GameplayScreen);
                    break;
                case GameScreenType.Results:
                    screenObjectDict.Add(screenType, ResultsScreen);
                    break;
                case GameScreenType.Rank:
                    screenObjectDict.Add(screenType, RankScreen);
                    break;
                case GameScreenType.Award:
                    screenObjectDict.Add(screenType, AwardScreen);
                    break;
                case GameScreenType.Leaderboard:
                    screenObjectDict.Add(screenType, LeaderboardScreen);
                    break;
                case GameScreenType.Inbox:
                    screenObjectDict.Add(screenType, InboxScreen);
                    break;
                case GameScreenType.About:
                    screenObjectDict.Add(screenType, AboutScreen);
                    break;
                case GameScreenType.Settings:
                    screenObjectDict.Add(screenType, SettingsScreen);
                    break;
                case GameScreenType.MainMenu:
                    screenObjectDict.Add(screenType, FacebookSettingsScreen);
                    break;
                case GameScreenType.Welcome:
                    screenObjectDict.Add(screenType, WelcomeScreen);
                    break;
                case GameScreenType.Map:
                    screenObjectDict.Add(screenType, MapScreen);
                    break;
                case GameScreenType.Tables:
                    screenObjectDict.Add(screenType, TablesScreen);
                    break;
                default:
                    Debug.LogError("Unhandled screen type.");
                    break;
            }				
        }

        // Second pass gives each mapped screen its own type and lets it set up banner-ad callbacks
        // and store its transition objects before any screen is shown.
        foreach (GameScreenType screenType in screenObjectDict.Keys)
        {
            screenObjectDict[screenType].ScreenType = screenType;
            screenObjectDict[screenType].SetupBannerAdCallbacks();
            screenObjectDict[screenType].StoreObjectsToTransition();
        }

        // A brand-new player always starts on Welcome, whatever startScreen holds.
        GameScreenType screenToStart = UserData.IsAbsoluteNewPlayer ? GameScreenType.Welcome : startScreen;
        // The first screen is enabled directly with no transition, and nothing is pushed to
        // history, so CanGoBack is false at startup.
        screenObjectDict[screenToStart].EnableScreen();

        currentScreen = screenToStart;
        if (ScreenChanged != null)
        {
            ScreenChanged(currentScreen);
        }
    }
    

    private void Destroy()
    {
        instance = null;
    }
    
    
    /// <summary>
    /// Logs an error naming this class when Awake has not yet registered an instance.
    /// </summary>
    private static void ConfirmValidInstance()
    {
        if (instance == null)
        {
            Debug.LogError("Attempting to access " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType + ", but it is not Awake.");
        }
    }
    
    
    /// <summary>
    /// Stack enumeration runs from top to bottom, so the log lists the most recent screen first.
    /// </summary>
    private static void PrintScreenStack()
    {
        string debug = "ScreenStack:";
        foreach (GameScreenType screenType in screenStack)
        {
            debug += "\n" + screenType;
        }
        Debug.Log(debug);
    }

    
    /// <summary>
    /// Does the swap once GoToScreen's preload has succeeded: it first updates the history from the
    /// screen being left, then picks animated or instant switching, then raises ScreenChanged with
    /// the destination.
    /// </summary>
    private static void PerformScreenTransition(GameScreenType newScreen, bool addScreenToStack = true)
    {
        // A current value with no map entry, such as Changing, stops the move before any history
        // or screen is touched.
        if (!screenObjectDict.ContainsKey(currentScreen))
        {
            Debug.LogWarning("ScreenManager::PerformScreenTransition - Current screen variable was corrupted, cannot transition: " + currentScreen);
            return;
        }
        else if (screenObjectDict[currentScreen].allowReturnWithBackButton)
        {
            // Leaving a screen that allows back navigation records it, unless addScreenToStack is
            // false. Leaving one that does not allow it wipes all history, so Back can never land
            // behind it. Example: Home to Tables pushes Home and Tables to Gameplay pushes Tables;
            // if Gameplay disallows return, moving on to Results empties the stack.
            if (addScreenToStack)
            {
                screenStack.Push(currentScreen);
            }
        }
        else
        {
            screenStack.Clear();
        }

        // Animates only when both the old and the new screen allow transitions; otherwise the
        // instant branch below runs.
        if (screenObjectDict[currentScreen].allowTransitions && screenObjectDict[newScreen].allowTransitions)
        {
            // Input stays blocked until TransitionCompleteHandler lifts it.
            UIManager.ToggleUIElement(UIElement.InputBlocker, true);
            screenObjectDict[currentScreen].TransitionOut(true);
            nextScreen = newScreen;
            // Subscribed before TransitionIn starts, so a completion raised during that call is
            // still handled.
            screenObjectDict[nextScreen].TransitionComplete += TransitionCompleteHandler;
            // Changing makes GoToScreen and GoBack refuse requests until the handler stores
            // nextScreen as current.
            currentScreen = GameScreenType.Changing;
            screenObjectDict[nextScreen].TransitionIn(true);
        }
        else
        {
            // Instant switch: currentScreen moves straight to the target and nextScreen stays
            // None, so no completion handler or ScreenChangeComplete follows.
            screenObjectDict[currentScreen].DisableScreen();
            screenObjectDict[newScreen].EnableScreen();
            currentScreen = newScreen;
        }

        if (ScreenChanged != null)
        {
            ScreenChanged(newScreen);
        }
    }


    /// <summary>
    /// Public entry for forward navigation. It is turned away with a warning while a transition
    /// runs; otherwise the target's PreloadScreen runs behind the loading screen and receives a
    /// success callback and a failure callback.
    /// </summary>
    public static void GoToScreen(GameScreenType newScreen, bool addScreenToStack = true)
    {
        if (currentScreen == GameScreenType.Changing || nextScreen != GameScreenType.None)
        {
            Debug.LogWarning("Attempting to go to screen " + newScreen + " but a transition is already in progress.");
        }
        else
        {
            UIManager.ToggleUIElement(UIElement.LoadingScreen, true);
            screenObjectDict[newScreen].PreloadScreen(
                () => 
                {
                    // On success the loading screen is hidden first, then the transition runs with
                    // addScreenToStack passed on.
                    UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
                    PerformScreenTransition(newScreen, addScreenToStack);
                },
                () => 
                {
                    // On failure only the loading screen is hidden; the current screen and the
                    // history stay as they were.
                    UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
                });
        }
    }


    /// <summary>
    /// Returns to the top history entry or, when overrideScreen is given, to that screen after
    /// dropping all other history.
    /// </summary>
    public static void GoBack(GameScreenType overrideScreen = GameScreenType.None)
    {
        if (currentScreen == GameScreenType.Changing)
        {
            Debug.LogError("Attempting to go back a screen but atransition is already in progress.");
        }
        else
        {
            if (overrideScreen != GameScreenType.None)
            {
                // The override replaces the whole history with one entry, which is popped at once,
                // so the stack is empty after the move.
                screenStack.Clear();
                screenStack.Push(overrideScreen);
            }
            
            // An empty history with no override is only logged; nothing changes.
            if (screenStack.Count == 0)
            {
                Debug.LogError("A GameScreen has called ScreenManager.GoBack, but there are no more GameScreens in the stack");
            }
            else
            {
                // The screen being left is not pushed, so repeated calls walk down the history.
                nextScreen = screenStack.Pop();
                // Copied because the instant branch resets nextScreen to None before ScreenChanged
                // is raised.
                GameScreenType backScreen = nextScreen;
                if (screenObjectDict[currentScreen].allowTransitions && screenObjectDict[nextScreen].allowTransitions)
                {
                    UIManager.ToggleUIElement(UIElement.InputBlocker, true);
                    // Both calls get false where forward navigation passes true.
                    screenObjectDict[currentScreen].TransitionOut(false);
                    screenObjectDict[nextScreen].TransitionComplete += TransitionCompleteHandler;
                    currentScreen = GameScreenType.Changing;
                    screenObjectDict[nextScreen].TransitionIn(false);
                }
                else
                {
                    screenObjectDict[currentScreen].DisableScreen();
                    screenObjectDict[nextScreen].EnableScreen();
                    currentScreen = nextScreen;
                    nextScreen = GameScreenType.None;
                }

                if (ScreenChanged != null)
                {
                    ScreenChanged(backScreen);
                }
            }
        }
    }


    /// <summary>
    /// Drops all history so CanGoBack becomes false; the current screen is unchanged.
    /// </summary>
    public static void ClearHistory()
    {
        screenStack.Clear();
    }


    /// <summary>
    /// Removes the newest history entry without navigating; Stack.Pop throws
    /// InvalidOperationException when the history is empty.
    /// </summary>
    public static void PopLastScreen()
    {
        screenStack.Pop();
    }
    
    
    /// <summary>
    /// Attached to the destination's TransitionComplete by PerformScreenTransition and GoBack; it
    /// finishes the animated change.
    /// </summary>
    private static void TransitionCompleteHandler()
    {
        // Detached first so the handler stays attached for only one transition and does not pile
        // up on screens that are visited again.
        screenObjectDict[nextScreen].TransitionComplete -= TransitionCompleteHandler;
        currentScreen = nextScreen;
        nextScreen = GameScreenType.None;
        UIManager.ToggleUIElement(UIElement.InputBlocker, false);
        if (ScreenChangeComplete != null)
        {
            ScreenChangeComplete();
        }
    }
}
