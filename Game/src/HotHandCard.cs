/*
 * Holds one hot-hand card's sprites and plays its intro, invoking the callback given to
 * PlayIntroAnimation when AnimationIntroComplete runs.
 */
using System;
using UnityEngine;

public class HotHandCard : MonoBehaviour
{
	public UISprite suitSprite;

	public UISprite numberSprite;

	public Animation animation;

	private Action onCompleteCallback;

	public void PlayIntroAnimation(Action onCompleteCallback)
	{
		this.onCompleteCallback = onCompleteCallback;
		this.animation.Play();
	}

	public void AnimationIntroComplete()
	{
		if (this.onCompleteCallback != null)
		{
			this.onCompleteCallback();
		}
	}
}
