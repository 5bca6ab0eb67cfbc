/*
 * Highlight placed over a card. Select and Deny both move it to the card and play the intro clip
 * followed by the ready clip. Deny skips powerup cards and hides the highlight again once the
 * intro clip's length has passed.
 */
using System;
using UnityEngine;
using System.Collections;

public class CardSelectionIndicator : MonoBehaviour
{
	public UISprite sprite;
	public Animation animator;
	public AnimationClip intro, ready;
	
	private string introClipName, readyClipName;
	
	void Awake()
	{
		introClipName = intro.name;
		readyClipName = ready.name;		
	}
	
	
	private void Activate(Card card)
	{
		gameObject.transform.localPosition = card.LocalPosition;
		gameObject.SetActive(true);
		
		// Stopping first makes the queue restart from the intro.
		animator.Stop();
		animator.PlayQueued(introClipName);
		animator.PlayQueued(readyClipName);
	}
	
	public void Select(Card card)
	{
		Activate(card);
		
		
	}
	
	public void Deactivate()
	{
		if (gameObject.activeSelf)
		{
			animator.Stop();
			gameObject.SetActive(false);
		}
	}
	
	public void Deny(Card card)
	{
		if (card.Type != CardType.PowerupCard)
		{
			Activate(card);
			StopAllCoroutines();
			StartCoroutine(DenyCoroutine());		
		}
	}
	
	private IEnumerator DenyCoroutine()
	{
		yield return new WaitForSeconds(intro.length);
		Deactivate();
	}
}
