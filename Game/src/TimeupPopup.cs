/*
 * Round-end popup that scales and fades its children in on Show and out on Hide, with text and
 * icon chosen by mode: moves, infinite time or time's up. Hide and HideWithDelay re-queue
 * themselves on the scale-in tween's finish while that tween is still running, so the popup never
 * starts closing mid-entrance. IsActive is true from Show until Hide, and IsHiding is true from
 * Hide until HideComplete. HideComplete deactivates the children and clears the delays that
 * HideWithDelay sets.
 */
using UnityEngine;

public class TimeupPopup : MonoBehaviour {
    [SerializeField]
    private TweenScale  tweenScaleIn;
    [SerializeField]
    private TweenAlpha  tweenAlpha;
    [SerializeField]
    private TweenScale  tweenScaleOut;
    [SerializeField]
    private UISprite    icon;
    [SerializeField]
    private UILabel     text;
    [SerializeField]
    protected float     timeToDisplay = 1f;

    public bool IsActive { get; private set; }
    public bool IsHiding { get; private set; }

    public virtual void Show() {
        // A Show while the popup is already active is ignored.
        if (!IsActive) {
            NGUITools.SetActiveChildren(gameObject, true);

            EventDelegate.Add(tweenScaleIn.onFinished, ShowComplete, true);
            tweenScaleIn.ResetToBeginning();
            tweenScaleIn.Play(true);
            tweenAlpha.Play(true);

            IsActive = true;
            IsHiding = false;

            if (text != null && icon != null) {
                if (ScenarioManager.GameplaySettings.MoveMode.enabled) {
                    text.text = Localization.Get("770");
                    icon.spriteName = "Countdown_Moves";
                } else if (ScenarioManager.GameplaySettings.Game.InfiniteTimeMode) {
                    text.text = Localization.Get("817");
                    icon.spriteName = "Award_Overlay_Check";
                } else {
                    text.text = Localization.Get("329");
                    icon.spriteName = "Timesup";
                }
            }
        }
    }

    public virtual void Hide() {
        //Add Callback if tween is not complete. Will call hide once tweenScaleIn is finished.
        if (tweenScaleIn.enabled) {
            EventDelegate.Add(tweenScaleIn.onFinished, Hide, true);
            return;
        }

        IsActive = false;
        IsHiding = true;

        EventDelegate.Add(tweenScaleOut.onFinished, HideComplete, true);
        tweenScaleOut.ResetToBeginning();
        tweenScaleOut.Play(true);
        // Playing the alpha tween in reverse fades the popup out.
        tweenAlpha.Play(false);
    }

    public virtual void HideWithDelay() {
        //Add Callback if tween is not complete. Will call hide once tweenScaleIn is finished.
        if (tweenScaleIn.enabled) {
            EventDelegate.Add(tweenScaleIn.onFinished, HideWithDelay, true);
            return;
        }

        // The delays hold the popup on screen for timeToDisplay seconds before fading out, and
        // HideComplete sets them back to 0 so a later plain Hide starts at once.
        tweenScaleOut.delay = timeToDisplay;
        tweenAlpha.delay = timeToDisplay;
        Hide();
    }

    protected virtual void ShowComplete() {

    }

    protected virtual void HideComplete() {
        NGUITools.SetActiveChildren(gameObject, false);
        
        IsHiding = false;

        tweenScaleOut.delay = 0;
        tweenAlpha.delay = 0;
    }
}
