/*
 * Popup that scales in and out with a TweenScale and can show a dark input blocker behind it. Show
 * enables the children and plays the tween forward; Hide plays it backward and, when it finishes,
 * either hides the children and blocker or destroys the object, depending on destroyOnHide.
 * IsPopupActive makes repeated Show calls do nothing until Hide.
 */
using UnityEngine;

public class ScalingPopup : Popup
{
	public DarkInputBlocker blocker;
	public TweenScale tweener;
    public bool destroyOnHide;

    public bool IsPopupActive { get; protected set; }
    public bool IsHiding { get; protected set; }

    protected TweenScale Tweener
    {
        get { return tweener; }
    }

	protected virtual void Start()
	{
        IsPopupActive = false;
	}

	public override void Show()
	{
        if (IsPopupActive) { return; }

		if (blocker != null)
		{
			blocker.Show();
		}

		NGUITools.SetActiveChildren(gameObject, true);
        IsPopupActive = true;
		
		// Drops finish handlers left by an unfinished hide, so reversing mid-hide does not hide or
		// destroy the popup when the show ends.
		EventDelegate.Remove(Tweener.onFinished, HideComplete);
		EventDelegate.Remove(Tweener.onFinished, Destroy);
		IsHiding = false;

		// The final argument registers a one-shot handler, removed after it fires once.
		EventDelegate.Add(Tweener.onFinished, ShowComplete, true);
		Tweener.Play(true);
	}

	protected virtual void ShowComplete()
	{
	}

	public override void Hide()
	{
        if (destroyOnHide)
        {
            EventDelegate.Add(Tweener.onFinished, Destroy, true);
        }
        else
        {
            EventDelegate.Add(Tweener.onFinished, HideComplete, true);
        }

        // Cleared at the start of the hide, so Show can run again even before the animation ends.
        IsPopupActive = false;
        IsHiding = true;
		Tweener.Play(false);
	}

	protected virtual void HideComplete()
	{
        IsHiding = false;
		NGUITools.SetActiveChildren(gameObject, false);
		
		if (blocker != null)
		{
			blocker.Hide();
        }
    }

    protected void Destroy()
    {
        IsHiding = false;
        Destroy(gameObject);
    }
}
