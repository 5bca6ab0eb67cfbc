/*
 * Popup that slides in from off screen with a TweenPosition and toggles the shared input blocker.
 * Awake takes the placed position as the tween's end and starts it one screen width to the left or
 * one screen height above; Show plays forward, Hide plays backward and then hides the children or
 * destroys the object. With autoHide set, it hides itself autoHideTime seconds after being fully
 * shown.
 */
using UnityEngine;
using System.Collections;

public class SlidingPopup : Popup
{
	public enum Style { Vertical, Horizontal };
	
	public bool IsActive { get; private set; }
	[SerializeField]
	private bool destroyOnHide;
	[SerializeField]
	protected bool autoHide;
	[SerializeField]
	private TweenPosition tweener;
	protected UIElement inputBlocker;
	[SerializeField]
	private bool useInputBlocker = true;
	[SerializeField]
	private Style slideDirection = Style.Horizontal;
	[SerializeField]
	protected float autoHideTime = 2.0f;
	
	public override void Show()
	{
		if (IsActive)
		{
			return;
		}
		
		// With useInputBlocker false this switches the blocker off rather than leaving it as it
		// was.
		UIManager.ToggleUIElement(inputBlocker, useInputBlocker);
		NGUITools.SetActiveChildren(gameObject, true);
		
		IsActive = true;
		
		// Drops finish handlers from an unfinished hide so they do not fire when this show
		// finishes.
		EventDelegate.Remove(tweener.onFinished, HideComplete);
		EventDelegate.Remove(tweener.onFinished, Destroy);
		EventDelegate.Add(tweener.onFinished, ShowComplete, true);
		tweener.Play(true);
	}
	
	public override void Hide()
	{
        if (destroyOnHide)
        {
            EventDelegate.Add(tweener.onFinished, Destroy, true);
        }
        else
        {
            EventDelegate.Add(tweener.onFinished, HideComplete, true);
        }
		
		IsActive = false;
		
		tweener.Play(false);
	}
	
	protected virtual void Awake()
	{
		inputBlocker = UIElement.InputBlocker;
		
		// The position set in the scene is the on-screen one; e.g. at x 0 on an 800-pixel-wide
		// screen the horizontal start is x -800.
		tweener.to = transform.localPosition;
		tweener.from = tweener.to;
		
		if (slideDirection == Style.Horizontal)
		{
			tweener.from.x -= Screen.width;
		}
		else
		{
			tweener.from.y += Screen.height;
		}
	}
	
	protected virtual void ShowComplete()
	{
		if (autoHide)
		{
			StartCoroutine(HideInSeconds(autoHideTime));
		}
	}
	
	protected virtual IEnumerator HideInSeconds(float autoHideTime)
	{
		float time = 0.0f;
		float lastRealTime = Time.realtimeSinceStartup;
		while (time < autoHideTime)
		{
			yield return null;
			
			// Counts real time when the tween ignores time scale, so the delay matches the slide
			// even when game time is scaled; otherwise scaled frame time is used.
			if (tweener.ignoreTimeScale)
			{
				time += (Time.realtimeSinceStartup - lastRealTime);
				// Advanced every frame so each step adds only the time since the previous frame.
				lastRealTime = Time.realtimeSinceStartup;
			}
			else
			{
				time += Time.deltaTime;
			}
		}
		Hide();
	}
	
	protected virtual void HideComplete()
	{
		NGUITools.SetActiveChildren(gameObject, false);
		
		if (useInputBlocker)
		{
			UIManager.ToggleUIElement(inputBlocker, false);
		}
    }

    protected void Destroy()
    {
        Destroy(gameObject);

        // Mirrors HideComplete, so the blocker is released whichever way the hide ends.
        if (useInputBlocker)
        {
            UIManager.ToggleUIElement(inputBlocker, false);
        }
    }
}
