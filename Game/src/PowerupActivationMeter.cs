/*
 * Press-and-hold control on a powerup card. Pressing starts a fill that eases from empty to full
 * over timeToActivate seconds of real time, and holding past that plus a percentEndDelay margin
 * activates the card's powerup. Releasing, or dragging off an object named "Button", shows a
 * reminder flyout above the card and fades the meter out, and the end of the alpha fade hides the
 * sprite. Initialize must be called with the card before any press, and presses do nothing on
 * cards flagged ScenarioDisabled.
 */
using UnityEngine;


public class PowerupActivationMeter : MonoBehaviour 
{
    //---------------------------------
    // Members
    //---------------------------------
    public UISprite meter;
    public TweenScale tweenScale;
    public TweenAlpha tweenAlpha;
    /// <summary>
    /// Seconds for the fill to go from empty to full.
    /// </summary>
    public float timeToActivate = 0.35f;
    public float tweenDuration = 0.2f;
    /// <summary>
    /// Extra hold after the meter is full, as a percentage of timeToActivate; 30 with 0.35 s means
    /// activation after 0.455 s.
    /// </summary>
    public int percentEndDelay = 30;

    private float enabledTime;
    private PowerupCard powerupCard;
    private bool isInialized;

	//---------------------------------
    // Functions
    //---------------------------------

    public void Initialize(PowerupCard powerupCard)
    {
        this.powerupCard = powerupCard;
        isInialized = true;
    }

    //---------------------------------
    // Messages
    //---------------------------------

    void Awake()
    {
        meter.fillAmount = 0.0f;
        // The same duration goes to both tweens so scale and alpha fade together.
        tweenScale.duration = tweenDuration;
        tweenAlpha.duration = tweenDuration;

        // The sprite is disabled only when the alpha tween finishes, so the meter stays visible
        // while it fades.
        EventDelegate.Add(tweenAlpha.onFinished, new EventDelegate.Callback(Disable));
    }

    //---------------------------------
    // UI Message Handlers
    //---------------------------------

    public void OnPress(bool pressed)
    {
        if(!powerupCard.CheckFlag(CardFlags.ScenarioDisabled))
        {
            if (pressed)
            {
                Show();
            }
            // If released, show a reminder as to why a powerup can't be activated manually
            else
            {
                // If either reference is missing, the release is ignored and the meter is not
                // hidden.
                if (ReferenceManager.Object.MajorEffectsPanel.cachedGameObject != null
                    && ReferenceManager.Prefab.PowerupReminderLabel != null)
                {
                    GameObject indicator = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, ReferenceManager.Prefab.PowerupReminderLabel);
                    indicator.transform.position = powerupCard.WorldPosition;

                    Vector3 position = indicator.transform.localPosition;
                    // Lifts the flyout 100 local units above the card.
                    position.y += 100.0f;
                    position.z = -1.0f;
                    indicator.transform.localPosition = position;

                    indicator.GetComponent<FlyoutLabel>().Activate(Localization.Get("511"), 200);
                    Hide();
                }
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        // Dragging onto anything other than an object named "Button" is handled as a release.
        if(UICamera.hoveredObject == null || UICamera.hoveredObject.name != "Button")
        {
            OnPress(false);
        }
    }

    void Show()
    {
        // An uninitialized meter logs an error and never starts filling.
        if (!isInialized)
        {
            Debug.LogError("A PowerupActivationMeter is trying to Show, but it was not intialized properly.", this);
            return;
        }
        
        meter.fillAmount = 0.0f;

        // Both tweens are stopped and rewound so each press starts from their initial state.
        tweenScale.enabled = false;
        tweenScale.ResetToBeginning();
        tweenAlpha.enabled = false;
        tweenAlpha.ResetToBeginning();

        meter.enabled = true;

        // Enabling the component lets Update run each frame; Hide turns it off again.
        enabled = true;
        // realtimeSinceStartup is unaffected by Time.timeScale, so the hold time stays the same
        // while game time is scaled or paused.
        enabledTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float timeDif = Time.realtimeSinceStartup - enabledTime;
        float percent = timeDif / timeToActivate;
		
        // Clamp the value between 0 and 1 
        float clampedPercent = Mathf.Clamp01(percent);

        // Smooth between the values. Make't twice continuously differentiable
        float smoothPercent = clampedPercent * clampedPercent * clampedPercent * 
        (clampedPercent * (clampedPercent * 6.0f - 15.0f) + 10.0f);

        // Assign the fill amount to the meter
        meter.fillAmount = smoothPercent;

        // Uses the unclamped percent, so activation waits past a full meter; with the defaults,
        // percent reaches 1.3 after 0.455 s.
        if(percent >= 1.0f + 0.01f * percentEndDelay)
        {
            // ActivatePowerup calls Hide, which disables Update, so activation fires once per
            // hold.
            ActivatePowerup();
        }
    }
    
    void Hide()
    {
        // Unlike Show, this returns silently when not initialized.
        if (!isInialized)
        {
            return;
        }

        enabled = false;
        // Played forward from the state Show rewound them to.
        tweenScale.Play(true);
        tweenAlpha.Play(true);
    }

    void Disable()
    {
        meter.enabled = false;
    }

    void ActivatePowerup()
    {
        powerupCard.Activate();
        Hide();
    }
}
