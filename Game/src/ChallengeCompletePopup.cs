/*
 * Shows completed challenges one at a time through a single scene instance. Display queues a
 * challenge and shows it at once if nothing is on screen. Show plays the tween forward, Hide plays
 * it back after secondsToDisplay, and Done clears isActive so Update can dequeue the next one.
 * When a pregame starts, the queue is emptied and the popup is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeCompletePopup : MonoBehaviour
{
	
	[SerializeField] private UILabel challengeLabel;
	[SerializeField] private TweenScale tweener;
	[SerializeField] private int secondsToDisplay;	
	
	/// <summary>
	/// Static so that Display can queue without an object reference. The instance set by the most
	/// recent Awake owns the display.
	/// </summary>
	private static Queue<Challenge> queue = new Queue<Challenge>();
	private static ChallengeCompletePopup instance;
	private static bool isActive = false;
	
	void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("Multiple instances of the "+GetType()+" created. There can be only one.");
		}
		instance = this;

		GameplayScreen.PregameStarted += PregameStartedHandler;
	}
	
	private void Update()
	{
		if (!isActive && queue.Count > 0)
		{
			Show();
		}
	}

    void OnDestroy()
    {
        GameplayScreen.PregameStarted -= PregameStartedHandler;
		instance = null;
    }
	
	public static void Display(Challenge challenge)
	{
		// A challenge completed while the popup is missing or inactive is dropped, not queued.
		if (instance == null || !instance.gameObject.activeInHierarchy)
		{
			return;
		}
			
		queue.Enqueue(challenge);

		if (!isActive)
		{
			instance.Show();
		}
	}
	
	private void Show()
	{
        challengeLabel.text = queue.Dequeue().Text;
		// Registers Hide as a one-shot handler, so it fires once when the forward tween ends; Hide
		// then registers Done the same way for the reverse tween.
		EventDelegate.Add(tweener.onFinished, Hide, true);
		tweener.delay = 0.0f;
		tweener.Play(true);
		GameManager.SoundManager.PlaySound("ChallengeCompleted", 1f);
		isActive = true;
		NGUITools.SetActiveChildren(gameObject, true);
	}
	
	private void Hide()
	{
		EventDelegate.Add(tweener.onFinished, Done, true);
		// The delay keeps the label on screen for secondsToDisplay before the reverse tween
		// starts.
		tweener.delay = secondsToDisplay;
		tweener.Play(false);
	}
	
	private void Done()
	{
		isActive = false;
		NGUITools.SetActiveChildren(gameObject, false);
	}

    /// <summary>
    /// Stops the tween and clears its pending callbacks so that a leftover Hide or Done cannot fire
    /// during the next game. It needs instance to be non-null, which holds while this handler is
    /// subscribed between Awake and OnDestroy.
    /// </summary>
    private static void PregameStartedHandler()
    {
        isActive = false;
        NGUITools.SetActiveChildren(instance.gameObject, false);
        instance.tweener.enabled = false;
        instance.tweener.onFinished.Clear();
        queue.Clear();
    }
}
