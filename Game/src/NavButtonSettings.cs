/*
 * Serializable inspector configuration for one navigation button. Its public fields set size,
 * layout, text and the click action. navButton links it to the live NavButton at runtime. The
 * IsHidden, IsClickable and Keybind setters store their value and, when that link is set, push the
 * change onto the button.
 */
using System;
using UnityEngine;

[Serializable]
public class 
    NavButtonSettings
{
    [SerializeField]
    private bool isClickable = true;

    [SerializeField]
    private KeyCode keybind;

    /// <summary>
    /// Not serialized, so every load starts visible.
    /// </summary>
    [NonSerialized]
    private bool isHidden;

    [NonSerialized]
    public NavButton navButton;

    #region Public variables
    public string key;

    public NavButtonSize buttonSize = NavButtonSize.One;
    public int startCell;

    public bool pulseAnimate;
    public bool useUnreadMessageIndicator;

    public UINavButtonOverlay overlay;
    public Justification overlayJustification;

    public string localizationKey;
    public Justification textJustification;

    [EventDelegate("On Click")]
    public EventDelegate onClick;
    #endregion
    #region Public properties
    public bool IsHidden
    {
        get
        {
            return isHidden;
        }
        set
        {
            isHidden = value;
            if (navButton != null)
            { 
                navButton.gameObject.SetActive(!isHidden);
            }
        }
    }

    public bool IsClickable
    {
        get 
        { 
            return isClickable;
        }
        set
        {
            isClickable = value;
            if (navButton != null)
            {
                // Pointer clicks and the key binding both follow the clickable flag.
                navButton.button.isEnabled = isClickable;
                navButton.keyBinding.enabled = isClickable;
            }
        }
    }

    public KeyCode Keybind
    {
        get
        {
            return keybind;
        }
        set
        {
            keybind = value;
            if (navButton != null)
            {
                // Re-applies the clickable flag to the live key binding's enabled state.
                navButton.keyBinding.enabled = isClickable;
            }
        }
    }
    #endregion
}
