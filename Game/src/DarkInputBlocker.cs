/*
 * Fades a darkening overlay in and out with a TweenAlpha, tracked by a four-state machine. Show
 * and Hide ignore calls whose direction is already under way or complete. Reversing mid-tween
 * removes the pending completion callback before starting the opposite tween, so a stale
 * HideComplete cannot deactivate a blocker that is being shown again. The object stays active from
 * Show until the fade-out finishes.
 */
using UnityEngine;

public class DarkInputBlocker : MonoBehaviour
{
    [SerializeField] private TweenAlpha tweener;

    private enum States
    { 
        Disabled,
        TweeningIn,
        Active,
        TweeningOut
    }

    private States state;
    /// <summary>
    /// True only after the fade-in has finished, not while TweeningIn.
    /// </summary>
    public bool IsActive { get { return this.state == DarkInputBlocker.States.Active; } }

	void Awake()
	{
        state = States.Disabled;
	}
	
    /// <summary>
    /// Registers ShowComplete as a one-shot finish callback, then plays forward; Hide removes that
    /// callback if it reverses first.
    /// </summary>
    private void StartTweenIn()
    {
        // set to tweening in state
        state = States.TweeningIn;

        // add delegate to set active/inactive after tween
        EventDelegate.Add(tweener.onFinished, ShowComplete, true);

        // begin tween
        tweener.Play(true);
    }

    private void StartTweenOut()
    {
        // set to tweening out state
        state = States.TweeningOut;

        // add delegate to set active/inactive after tween
        EventDelegate.Add(tweener.onFinished, HideComplete, true);

        // begin tween
        tweener.Play(false);
    }

    public void Show()
    {
        switch (state)
        {
            case States.Disabled:
                StartTweenIn();
                gameObject.SetActive(true);
                break;
            case States.TweeningIn:
                break;
            case States.Active:
                break;
            case States.TweeningOut:
                EventDelegate.Remove(tweener.onFinished, HideComplete);
                StartTweenIn();
                break;
        }
    }

    public void Hide()
    {
        switch (state)
        {
            case States.Disabled:
                break;
            case States.TweeningIn:
                EventDelegate.Remove(tweener.onFinished, ShowComplete);
                StartTweenOut();
                break;
            case States.Active:
                StartTweenOut();
                break;
            case States.TweeningOut:
                break;
        }
    }

    // helper method for callback
    private void ShowComplete()
    {
        state = States.Active;
    }

    // helper method for callback
    private void HideComplete()
    {
        // Deactivating only here, after the fade-out, keeps the overlay present and blocking until
        // it is fully transparent.
        gameObject.SetActive(false);
        state = States.Disabled;
    }
}
