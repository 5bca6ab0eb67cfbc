/*
 * Holds one navigation button's NGUI parts, which NavButtonSettings toggles at runtime. Clicks are
 * forwarded to UIManager with the configured EventDelegate.
 */
using UnityEngine;

public class NavButton : MonoBehaviour
{
    //
    // Variables
    //
    #region Variables
    public UISprite background;
    public UISprite overlay;
    public UILabel label;
    public UIButton button;
    public UIKeyBinding keyBinding;
    public NavButtonSize buttonSize;

    public EventDelegate onClick;

    #region NGUI Components
    #region UIButtonScale
    public UIButtonScale buttonScaler;
    #endregion
    #region Pulse Tween Animation
    public TweenScale pulseTween;
    #endregion
    #region New Message Indicator
    public GameObject unreadMessageIndicator;
    #endregion
    #endregion
    #endregion

    //
    // Methods
    //
    void OnClick()
    {
        // call event delegate on the navButtonSettings
        if (onClick.isValid)
        {
            // Only a configured delegate is forwarded; an unset one logs a warning naming the
            // current screen instead.
            UIManager.NavButtonClicked(onClick);
        }
        else
        {
            Debug.LogWarning("A NavButton's onClick delegate is not properly configured in the Editor. " +
                             "Probably on the " + ScreenManager.CurrentScreen);
        }
    }
}
