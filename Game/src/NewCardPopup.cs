/*
 * Shows a card popup by playing its position tween forward. It hides the popup by playing the
 * tween backward, then, when that reverse tween finishes, deactivates the object and raises
 * PopUpDisabledEvent.
 */
using UnityEngine;
using System;
public class NewCardPopup : MonoBehaviour
{
	public TweenPosition tween;

	public UISprite CardSprite;
	public UILabel CardLabel;
	public UILabel CardDescription;

	public static event Action PopUpDisabledEvent;
	
	public void Activate()
	{
		gameObject.SetActive(true);
		tween.Play(true);
	}
	
	public void Deactivate()
	{
		// Removing TweenEndCB here stops a leftover finish callback from deactivating the popup
		// after its next forward tween.
		EventDelegate.Remove(tween.onFinished, TweenEndCB);
		gameObject.SetActive(false);
	}
	
	public void TransitionOut()
	{
		if(!tween.enabled)
		{
			EventDelegate.Add(tween.onFinished, TweenEndCB);
			tween.Play(false);
		}
		// need to make sure that Transtion Up animation is finished and active == true, before running transition out
		else
		{
			// While the intro tween is still playing, TransitionOutAfterTween waits for it to end,
			// swaps itself for TweenEndCB and then starts the reverse tween.
			EventDelegate.Add(tween.onFinished, TransitionOutAfterTween);
		}
	}
	
	public void ForceTransitionOut()
	{
		if (!tween.enabled) {
			EventDelegate.Add(tween.onFinished, TweenEndCB);
			tween.Play(false);
		}
		else {
			// Unlike TransitionOut, this does not wait for a playing tween: the popup closes at
			// once and still raises the event.
			Deactivate();
			if(PopUpDisabledEvent != null) {
				PopUpDisabledEvent();
			}
		}
	}
	
	private void TweenEndCB()
	{
		Deactivate();	
		if(PopUpDisabledEvent != null) {
			PopUpDisabledEvent();
		}
	}
	
	private void TransitionOutAfterTween()
	{
		EventDelegate.Remove(tween.onFinished, TransitionOutAfterTween);
		EventDelegate.Add(tween.onFinished, TweenEndCB);
		
		tween.Play(false);
	}
}
