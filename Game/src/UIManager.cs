/*
 * Keeps one scene-wide instance of the shared UI (input blockers, loading screens, headers, nav
 * bar) and exposes it only through static members. Awake registers the first instance and
 * subscribes to the ad events, and every static member reads that instance, so none may be called
 * before Awake or after OnDestroy. Element visibility goes through ToggleUIElement, which
 * SetActiveUIElements drives for the non-overlay elements. SetActiveNavButtons resets the buttons
 * claimed by the previous settings list, then claims free pooled buttons and positions, labels and
 * decorates them. The ad handlers raise the nav bar for a banner and lower it again, tracked by a
 * static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UIManager : MonoBehaviour
{
    [SerializeField] private GameObject inputBlocker;
    [SerializeField] private DarkInputBlocker inputBlockerDark;
    [SerializeField] private DarkInputBlocker superInputBlockerDark;
    [SerializeField] private DarkInputBlocker adInputBlockerDark;
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private GameObject superLoadingScreen;

    [SerializeField] private Header compactHeader;
    [SerializeField] private UIButton compactChipButton;
    [SerializeField] private Header expandedHeader;

    [SerializeField] private Transform compactChipIcon;
    [SerializeField] private Transform expandedChipIcon;
    [SerializeField] private Transform multiplierMeter;

    [SerializeField] private GameObject navBar;
    [SerializeField] private TweenPosition navBarTweener;
    [SerializeField] private GameObject dialogPanel;
    /// <summary>
    /// Fixed pools of buttons per width in cells. SetActiveNavButtons claims the first inactive one
    /// of the requested size, so an array's length caps how many buttons of that width can show at
    /// once. Width four has a single button that is used without any free check.
    /// </summary>
    [SerializeField] private NavButton[] navButtons1x1 = new NavButton[6];
    [SerializeField] private NavButton[] navButtons2x1 = new NavButton[3];
    [SerializeField] private NavButton[] navButtons3x1 = new NavButton[2];
    [SerializeField] private NavButton navButton4x1;
    /// <summary>
    /// Inset in local units from the background's edge, used when an overlay is justified left or
    /// right.
    /// </summary>
    [SerializeField] private int overlayPadding = 10;
    /// <summary>
    /// Local x of cell 0's left edge. With the default cell size, -318 is half of six cells of 106,
    /// so cells 0 to 5 span -318 to 318.
    /// </summary>
    [SerializeField] private int navBarOffset = -318;
    [SerializeField] private int navBarCellSize = 106;
    [SerializeField] private GameObject unreadMessageIndicatorPrefab;
    /// <summary>
    /// Local position given to a newly created unread-message indicator under its button; Unity
    /// widens the Vector2 to a Vector3 with a z of zero.
    /// </summary>
    [SerializeField] private Vector2 unreadMessageIndicatorOffset = new Vector2(25, 25);

    /// <summary>
    /// Set only by the first Awake. Every static member dereferences it, so calling any of them
    /// with no live UIManager throws a NullReferenceException.
    /// </summary>
    private static UIManager instance;
    /// <summary>
    /// Settings from the last SetActiveNavButtons call. The caller's list object itself is kept,
    /// not copied, and the next call walks it to reset the buttons those settings claimed.
    /// </summary>
    private static List<NavButtonSettings> currentNavButtonSettings = new List<NavButtonSettings>(6);

    private enum NavBarLocationState
    {
        Init,
        Bottom,
        AdPosition
    }
    /// <summary>
    /// Static, so it outlives any one UIManager. Init means no ad event has arrived yet, which lets
    /// the first banner place the bar instantly instead of tweening it.
    /// </summary>
    private static NavBarLocationState navBarLocationState = NavBarLocationState.Init;
    #region Properties

    /// <summary>
    /// World position of the chip icon in whichever header is active. The compact header wins if
    /// both are active, and with neither active a fixed point 350 units above the origin is
    /// returned.
    /// </summary>
    public static Vector3 ChipStashLocation
    {
        get
        {
            if (instance.compactHeader.gameObject.activeInHierarchy)
            {
                return instance.compactChipIcon.position;
            }
            else if (instance.expandedHeader.gameObject.activeInHierarchy)
            {
                return instance.expandedChipIcon.position;
            }
            return 350 * Vector3.up;
        }
    }
    public static Vector3 MultiplierMeterLocation
    {
        get
        {
            return instance.multiplierMeter.position;
        }
    }
    public static GameObject DialogPanel
    {
        get
        {
            return instance.dialogPanel;
        }
    }
    /// <summary>
    /// True while any one of the plain blocker, the two non-ad dark blockers or the two loading
    /// screens is active; the ad input blocker is not part of this check.
    /// </summary>
    public static bool IsInputBlocked
    {
        get
        {
            return instance.inputBlocker.activeInHierarchy
                || instance.inputBlockerDark.gameObject.activeInHierarchy
                || instance.superInputBlockerDark.gameObject.activeInHierarchy
                || instance.loadingScreen.activeInHierarchy
                || instance.superLoadingScreen.activeInHierarchy;
        }
    }
    public static float NavBarDefaultBottomY
    {
        get
        {
            //This is the Transformed local y for the nav bar, -50 is a vertical offset thats used throughout the scene.
            return instance.navBar.transform.TransformPoint(new Vector3(0, -50, 0)).y;
        }
    }

    #endregion

    void Awake()
    {
        // A second UIManager logs and leaves instance pointing at the first. It also skips the ad
        // subscriptions, so only the first one moves the nav bar.
        if (instance != null)
        {
            Debug.LogError("Multiple instances of the UIManager exist. This should only be found on a single GameObject containing the common UI elements. Subsequent interactions will access the first instantiated object");
            return;
        }

        instance = this;

        AdManager.onAdAppear += MakeRoomForBannerAds;
        AdManager.onAdRemoved += RestoreBannerAdLocation;
    }
    void OnDestroy()
    {
        // Removing a handler that was never added is a no-op for C# events, so a duplicate that
        // returned early from Awake can run this without error.
        AdManager.onAdAppear -= MakeRoomForBannerAds;
        AdManager.onAdRemoved -= RestoreBannerAdLocation;
        // Cleared only when this is the registered instance, so destroying a duplicate does not
        // unregister the first.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Shows the compatible UIElements within the given list and hides all other compatible UIElements.
    /// Can be used to only show specific UIElements and disable all others.
    /// </summary>
    public static void SetActiveUIElements(List<UIElement> elementsToShow)
    {
        // Walks every enum value rather than the list, so any element missing from elementsToShow
        // is switched off. None, the three dark blockers and the two loading screens are skipped
        // and keep their state; the plain InputBlocker is not skipped, so it is hidden unless
        // listed.
        foreach (UIElement element in Enum.GetValues(typeof(UIElement)))
        {
            if (element == UIElement.None || element == UIElement.InputBlockerDark
                || element == UIElement.SuperInputBlockerDark || element == UIElement.LoadingScreen
                || element == UIElement.SuperLoadingScreen || element == UIElement.AdInputBlockerDark)
            {
                continue;
            }

            // Listing an element more than once has no extra effect.
            ToggleUIElement(element, elementsToShow.Contains(element));
        }
    }
    /// <summary>
    /// Returns the current active state of the target UIElement.
    /// </summary>
    public static bool IsUIElementActive(UIElement element)
    {
        switch (element)
        {
            case UIElement.InputBlocker:
                return instance.inputBlocker.activeInHierarchy;
            case UIElement.InputBlockerDark:
                return instance.inputBlockerDark.gameObject.activeInHierarchy;
            case UIElement.SuperInputBlockerDark:
                return instance.superInputBlockerDark.gameObject.activeInHierarchy;
            case UIElement.AdInputBlockerDark:
                return instance.adInputBlockerDark.gameObject.activeInHierarchy;
            case UIElement.LoadingScreen:
                return instance.loadingScreen.activeInHierarchy;
            case UIElement.SuperLoadingScreen:
                return instance.superLoadingScreen.activeInHierarchy;
            case UIElement.NavBar:
                return instance.navBar.activeInHierarchy;
            case UIElement.CompactHeader:
                return instance.compactHeader.gameObject.activeInHierarchy;
            case UIElement.ExpandedHeader:
                return instance.expandedHeader.gameObject.activeInHierarchy;
            // Reports whether the chip button is clickable, matching how ToggleUIElement treats
            // this element, not whether it is shown.
            case UIElement.BuyChipsButton:
                return instance.compactChipButton.isEnabled;
            default:
                // Unhandled values log and report inactive instead of throwing.
                Debug.LogError("Attempting to check status of an unsupported UIElement: " + element);
                return false;
        }
    }
    /// <summary>
    /// Changes the visibility of a single UIElement.
    /// When enabled, the UIElement will be turned on.
    /// When disabled, the UIElement will be turned off.
    /// </summary>
    public static void ToggleUIElement(UIElement element, bool enabled)
    {

        switch (element)
        {
            case UIElement.InputBlocker:
                instance.inputBlocker.SetActive(enabled);
                break;
            // The dark blockers and headers switch through their own Show/Hide and
            // TransitionIn/TransitionOut rather than SetActive on their GameObject.
            case UIElement.InputBlockerDark:
                if(enabled)
                    instance.inputBlockerDark.Show();
                else
                    instance.inputBlockerDark.Hide();
                break;
            case UIElement.SuperInputBlockerDark:
                if (enabled)
                    instance.superInputBlockerDark.Show();
                else
                    instance.superInputBlockerDark.Hide();
                break;
            case UIElement.AdInputBlockerDark:
                if (enabled)
                {
                    instance.adInputBlockerDark.Show();
                }
                else
                {
                    instance.adInputBlockerDark.Hide();
                }
                break;
            case UIElement.LoadingScreen:
                instance.loadingScreen.SetActive(enabled);
                break;
            case UIElement.SuperLoadingScreen:
                instance.superLoadingScreen.SetActive(enabled);
                break;
            case UIElement.NavBar:
                instance.navBar.SetActive(enabled);
                break;
            case UIElement.CompactHeader:
                if (enabled)
                   instance.compactHeader.TransitionIn();
                else
                    instance.compactHeader.TransitionOut();
                break;
            case UIElement.ExpandedHeader:
                if (enabled)
                    instance.expandedHeader.TransitionIn();
                else
                    instance.expandedHeader.TransitionOut();
                break;
            case UIElement.BuyChipsButton:
                // Changes only whether the chip button responds, not its visibility.
                instance.compactChipButton.isEnabled = enabled;
                break;
            default:
                Debug.LogError("Attempting to toggle an unsupported UIElement: " + element);
                break;
        }
    }

    /// <summary>
    /// Sets the visibility of that NavButtons per the list provided. All previous NavButtons will be turned off.
    /// </summary>
    public static void SetActiveNavButtons(List<NavButtonSettings> navButtonsToShow)
    {
        // reset the previous buttons
        for (int i = 0; i < currentNavButtonSettings.Count; i++)
        {
            NavButtonSettings navButtonSettings = currentNavButtonSettings[i];
            if (navButtonSettings.navButton == null)
            {
                continue;
            }
            // Scale is restored first because the pulse tween may have left the button anywhere
            // between 1 and 1.2. The button is then hidden, its pulse stopped, its press scaler
            // turned back on and its key shortcut cleared, so a pooled button carries nothing into
            // its next use.
            navButtonSettings.navButton.gameObject.transform.localScale = Vector3.one;
            navButtonSettings.navButton.gameObject.SetActive(false);
            navButtonSettings.navButton.pulseTween.enabled = false;
            navButtonSettings.navButton.buttonScaler.enabled = true;
            navButtonSettings.navButton.keyBinding.keyCode = KeyCode.None;
            navButtonSettings.navButton = null;
        }
        // Stored before the new buttons are assigned. Each setting's navButton is filled in below,
        // and that is what the reset loop reads on the next call.
        currentNavButtonSettings = navButtonsToShow;

        // set and activate the new buttons
        for (int i = 0; i < navButtonsToShow.Count; i++)
        {
            NavButton navButton;
            NavButtonSettings navButtonSettings = navButtonsToShow[i];
            switch (navButtonSettings.buttonSize)
            {
                case NavButtonSize.One:
                    // A pooled button counts as free while its GameObject is inactive; the reset
                    // loop above has deactivated each button the previous list recorded.
                    navButton = instance.navButtons1x1.FirstOrDefault(b => !b.gameObject.activeSelf);
                    break;
                case NavButtonSize.Two:
                    navButton = instance.navButtons2x1.FirstOrDefault(b => !b.gameObject.activeSelf);
                    break;
                case NavButtonSize.Three:
                    navButton = instance.navButtons3x1.FirstOrDefault(b => !b.gameObject.activeSelf);
                    break;
                case NavButtonSize.Four:
                    // The single four-cell button is taken without checking whether it is already
                    // in use.
                    navButton = instance.navButton4x1;
                    break;
                default:
                    navButton = null;
                    Debug.LogError("Unimplemented NavButton size requested: " + navButtonSettings.buttonSize, instance);
                    break;
            }
            // An unknown size, or a size with no free button left, skips this setting and moves on
            // to the next.
            if (navButton == null)
            {
                Debug.LogError("Not enough room for requested NavButtons.", instance);
                continue;
            }
               
            navButtonSettings.navButton = navButton;
            navButton.onClick = navButtonSettings.onClick;
            // IsClickable sets both the button's enabled state and the enabled flag of its key
            // binding component.
            navButton.button.isEnabled = navButtonSettings.IsClickable;
            navButton.keyBinding.keyCode = navButtonSettings.Keybind;
            navButton.keyBinding.enabled = navButtonSettings.IsClickable;
            SetNavButtonPosition(navButton, navButtonSettings.startCell);
            SetNavButtonText(navButton, navButtonSettings.localizationKey, navButtonSettings.textJustification);
            SetNavButtonOverlay(navButton, navButtonSettings.overlay, navButtonSettings.overlayJustification);
            SetNavButtonUnreadMessagesIndicator(navButton, navButtonSettings.useUnreadMessageIndicator);
            // A hidden setting still claims and configures a button but leaves its GameObject
            // inactive, so that button still counts as free to the pool search for later settings
            // of the same size.
            navButton.gameObject.SetActive(!navButtonSettings.IsHidden);

            if (navButtonSettings.pulseAnimate)
            {
                // While pulsing, the press scaler is switched off and only the tween drives scale:
                // a one-second ping-pong between normal size and 1.2 times in x and y.
                navButton.buttonScaler.enabled = false;
                navButton.pulseTween.duration = 1;
                navButton.pulseTween.from = Vector3.one;
                navButton.pulseTween.to = new Vector3(1.2f, 1.2f, 1.0f);
                navButton.pulseTween.style = UITweener.Style.PingPong;
                navButton.pulseTween.PlayForward();
            }
            else
            {
                navButton.buttonScaler.enabled = true;
                navButton.pulseTween.enabled = false;
            }
        }
    }
    private static void SetNavButtonPosition(NavButton navButton, int startCell)
    {
        // The cell count comes from the chosen button's own buttonSize cast to an int, not from
        // the requested setting.
        int cellSize = (int)navButton.buttonSize;
        // Only x is replaced below; y and z stay as they were.
        Vector3 buttonPosition = navButton.gameObject.transform.localPosition;

        // Convert the cell location to a button location
        int cellStart = startCell * instance.navBarCellSize;
        int cellEnd = cellStart + cellSize * instance.navBarCellSize;
        // Example with the defaults: a button whose size casts to 2, placed at startCell 1, spans
        // 106 to 318 with centre 212, so its local x becomes 212 - 318 = -106. Both bounds are
        // multiples of the even cell size 106, so the integer halving loses nothing.
        int cellCenter = (cellStart + cellEnd) / 2;
        buttonPosition.x = cellCenter + instance.navBarOffset;
        navButton.gameObject.transform.localPosition = buttonPosition;
    }
    private static void SetNavButtonText(NavButton navButton, string localizationKey, Justification justification)
    {
        // A null or empty key hides the label and returns before alignment or text is touched,
        // leaving the old text in place.
        if (string.IsNullOrEmpty(localizationKey))
        {
            navButton.label.cachedGameObject.SetActive(false);
            return;
        }
        switch (justification)
        {
            case Justification.Center:
                navButton.label.alignment = NGUIText.Alignment.Center;
                break;
            case Justification.Left:
                navButton.label.alignment = NGUIText.Alignment.Left;
                break;
            case Justification.Right:
                navButton.label.alignment = NGUIText.Alignment.Right;
                break;
            default:
                // Unknown justifications log and fall back to centre alignment.
                Debug.LogError("Unimplemented NavButton text justification requested: " + justification + ". Defaulting to Center.", instance);
                navButton.label.alignment = NGUIText.Alignment.Center;
                break;
        }
        // The displayed string is looked up by key now, and the label is shown only after text and
        // alignment are set.
        navButton.label.text = Localization.Get(localizationKey);
        navButton.label.cachedGameObject.SetActive(true);
    }
    private static void SetNavButtonOverlay(NavButton navButton, UINavButtonOverlay btnOverlay, Justification justification)
    {
        Transform overlayTransform = navButton.overlay.cachedTransform;
        // An x scale of -1 mirrors the sprite horizontally; the justification step below uses this
        // exact value to recognise a mirrored overlay.
        Vector3 flipCompensation = new Vector3(-1, 1, 1);
        switch (btnOverlay)
        {
            // None disables the overlay and returns before positioning, so its old sprite, scale
            // and position stay.
            case UINavButtonOverlay.None:
                navButton.overlay.enabled = false;
                return;
            case UINavButtonOverlay.LeftArrow:
                // No separate left arrow sprite is used: the right arrow is reused and mirrored by
                // the flip scale. This branch resizes through the widget's own MakePixelPerfect,
                // the others through NGUITools on the transform.
                navButton.overlay.spriteName = "Button_Overlay_RightArrow";
                navButton.overlay.MakePixelPerfect();
                overlayTransform.localScale = flipCompensation;
                break;
            case UINavButtonOverlay.RightArrow:
                navButton.overlay.spriteName = "Button_Overlay_RightArrow";
                NGUITools.MakePixelPerfect(overlayTransform);
                // Scale is reset to one so an overlay mirrored in an earlier use does not stay
                // flipped.
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Pause:
                navButton.overlay.spriteName = "Button_Overlay_Pause";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.AddPerson:
                navButton.overlay.spriteName = "Button_Overlay_AddFriend";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Play:
                navButton.overlay.spriteName = "Button_Overlay_Play_Gold";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.MainMenu:
                navButton.overlay.spriteName = "Button_Overlay_MainMenu";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Options:
                navButton.overlay.spriteName = "Button_Overlay_Options";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Share:
                navButton.overlay.spriteName = "Button_Overlay_Share";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Replay:
                navButton.overlay.spriteName = "Button_Overlay_Refresh";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Lists:
                navButton.overlay.spriteName = "Button_Overlay_Lists";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Inbox:
                navButton.overlay.spriteName = "Button_Overlay_Inbox";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            case UINavButtonOverlay.Leaderboard:
                navButton.overlay.spriteName = "Button_Overlay_Leaderboard";
                NGUITools.MakePixelPerfect(overlayTransform);
                overlayTransform.localScale = Vector3.one;
                break;
            default:
                Debug.LogError("Attempting to set an unimplemented NavButton overlaytext: " + btnOverlay + ", Defaulting to none.", instance);
                navButton.overlay.enabled = false;
                return;
        }
        Vector3 overlayLocalPosition = overlayTransform.localPosition;
        // Left and right pin the overlay to the matching edge of the background, inset by
        // overlayPadding. For example, a background 200 wide with padding 10 puts x at -90 for
        // Left and 90 for Right.
        switch (justification)
        {
            case Justification.Left:
                // A mirrored sprite has its sides swapped, so the pivot is swapped too, keeping
                // the overlay extending inward from the edge it is pinned to.
                if (overlayTransform.localScale == flipCompensation)
                {
                    navButton.overlay.pivot = UIWidget.Pivot.Right;
                }
                else
                {
                    navButton.overlay.pivot = UIWidget.Pivot.Left;
                }
                overlayLocalPosition.x = -0.5f * navButton.background.width + instance.overlayPadding;
                break;
            case Justification.Center:
                navButton.overlay.pivot = UIWidget.Pivot.Center;
                overlayLocalPosition.x = 0;
                break;
            case Justification.Right:
                if (overlayTransform.localScale == flipCompensation)
                {
                    navButton.overlay.pivot = UIWidget.Pivot.Left;
                }
                else
                {
                    navButton.overlay.pivot = UIWidget.Pivot.Right;
                }
                overlayLocalPosition.x = 0.5f *navButton.background.width - instance.overlayPadding;
                break;
            default:
                Debug.LogError("Attempting to set an unimplemented NavButton text justification: " + justification + ", Defaulting to center.", instance);
                navButton.overlay.pivot = UIWidget.Pivot.Center;
                overlayLocalPosition.x = 0;
                break;
        }
        overlayTransform.localPosition = overlayLocalPosition;
        // Enabled only after sprite, pivot and position are all set.
        navButton.overlay.enabled = true;
    }

    private static void SetNavButtonUnreadMessagesIndicator(NavButton navButton, bool useUnreadMessagesIndicator)
    {
        // The indicator is created once as a child of the button and kept across calls. It is
        // destroyed only when a later call asks for none, so repeated calls with the same flag
        // change nothing.
        if (useUnreadMessagesIndicator &&  navButton.unreadMessageIndicator == null)
        {
            navButton.unreadMessageIndicator = NGUITools.AddChild(navButton.gameObject, instance.unreadMessageIndicatorPrefab);
            navButton.unreadMessageIndicator.transform.localPosition = instance.unreadMessageIndicatorOffset;
        }
        else if (!useUnreadMessagesIndicator && navButton.unreadMessageIndicator != null)
        {
            // Unity's Destroy removes the object at the end of the frame, but the reference is
            // cleared now so the next call sees no indicator.
            Destroy(navButton.unreadMessageIndicator);
            navButton.unreadMessageIndicator = null;
        }
    }

    /// <summary>
    /// Checks to see if input is blocked before processing the selected click.
    /// </summary>
    public static void NavButtonClicked(EventDelegate eventDelegate)
    {
        // Clicks arriving while IsInputBlocked is true are dropped, not deferred.
        if (!IsInputBlocked)
        {
            eventDelegate.Execute();
        }
    }



    //move the nav bar up when banner ads are visible
    private void MakeRoomForBannerAds()
    {
        // The raised target is always recomputed as the tween's start plus the current banner
        // height, even when the bar is already raised, so later forward or reverse plays use the
        // new height.
        navBarTweener.to = navBarTweener.from + new Vector3(0, GameManager.BannerAdHeight, 0);
        // From Bottom the bar animates up. From Init, before any ad event, it jumps straight to
        // the raised position. If already at AdPosition, only the target changes.
        if (navBarLocationState == NavBarLocationState.Bottom)
        {
            navBarTweener.PlayForward();
        }
        else if (navBarLocationState == NavBarLocationState.Init)
        {
            navBar.transform.localPosition = navBarTweener.to;
        }
        navBarLocationState = NavBarLocationState.AdPosition;
    }


    private void RestoreBannerAdLocation()
    {
        // Reverses only when raised. From Init the state becomes Bottom without moving the bar,
        // which also makes the next banner animate instead of jump.
        if (navBarLocationState == NavBarLocationState.AdPosition)
        {
            navBarTweener.PlayReverse();
        }
        navBarLocationState = NavBarLocationState.Bottom;

    }
}
