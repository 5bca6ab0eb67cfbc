/*
 * Slides a pause-window section between an offset position and its local origin with a position
 * tween, and tracks which direction is playing. Only the outward move has a follow-up: when that
 * tween finishes, the section is marked Hidden and its game object is deactivated.
 */
using UnityEngine;

public class PauseWindowSection : MonoBehaviour
{
	private enum States
	{
		Hidden,
		ComingIn,
		Active,
		GoingOut
	}

	public TweenPosition tweener;

	public PausePopup pauseWindow;

	private States state;

	private void Awake()
	{
		EventDelegate.Add(tweener.onFinished, OnTransitionEnd);
		state = States.Hidden;
	}

	public void TransitionIn(Vector3 fromLocation, float duration)
	{
		state = States.ComingIn;
		tweener.from = fromLocation;
		tweener.to = Vector3.zero;
		tweener.duration = duration;
		tweener.ResetToBeginning();
		tweener.Play(true);
	}

	public void TransitionOut(Vector3 toLocation, float duration)
	{
		state = States.GoingOut;
		tweener.from = Vector3.zero;
		tweener.to = toLocation;
		tweener.duration = duration;
		tweener.ResetToBeginning();
		tweener.Play(true);
	}

	private void OnTransitionEnd()
	{
		// When an inward tween finishes, the state stays ComingIn.
		if (state == States.GoingOut)
		{
			state = States.Hidden;
			base.gameObject.SetActive(false);
		}
	}
}
