using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues Kiip reward moments and sends only one at a time, blocking input while a save is in
/// flight or an offer is on screen.
/// </summary>
public class KiipAdManager : MonoBehaviour
{	
	#region Public Members

	public bool allowKiipAds = false;
	public GameObject kiipPrefab;
	public float netTimeOutInSec = 5.0f;
	
	public static bool AllowKiipAds
	{	get { return instance.allowKiipAds; }
		set { instance.allowKiipAds = value; }
	}
	public static bool SavedMoment { get; private set; }		// Has a momemt been saved?
	public static bool IsLoadingOrDisplaying
	{	get { return instance.currentState != States.InactiveOrQueued; }
	}
	public static bool TimedOut { get; private set; }			// TRUE if network timed-out during a moment save
	
	#endregion
	
	#region Private Members
	/// <summary>
	/// Kiip callbacks are subscribed only while in Sent, so late replies after a timeout are
	/// ignored.
	/// </summary>
	private enum States
	{	InactiveOrQueued = 0,										// This manager is inactive or there is a kiip reward queued up
		Sent,														// Kiip reward has been sent to the kiip system to save.
		DisplayingOffer												// The ad provided by Kiip has been displayed to user.
	};
	
	private struct AwardData
	{	public string message;
		public int value;
	}
	private static List<AwardData> storedAwards = new List<AwardData>();
	
	private static KiipAdManager instance;
	
	private GameObject kiipObject;

	private float timeInState;
	
	private States currentState;
	
	#endregion
	
	#region Private Methods
	
	// Exit the current state, goto a new state. Then Start the new state.
	private void GotoState(States state)
	{	EndState();
		// EndState runs for the old state before it changes, so each UI blocker and subscription
		// added in StartState is removed exactly once.
		currentState = state;
		timeInState = 0.0f;
		StartState();
	}
	// Performa any Start state-specific actions
	private void StartState()
	{	switch (currentState)
		{	case States.InactiveOrQueued: break;			// Do nothing
			case States.Sent:
				// Show an indicator to block input from reaching underlying UI. So user does not interact with possible ad
				UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);				
				Kiip.onSaveMomentFinishedEvent += OnKiipSaveMomentSuccess;
				Kiip.onSaveMomentFailedEvent += OnKiipSaveMomentFailed;
				break;
			case States.DisplayingOffer:
				// Make sure the input is disabled from GameplayScreen's side to prevent any input from priority trying to inst. Makes things much cleaner.
				UIManager.ToggleUIElement(UIElement.AdInputBlockerDark, true);
				if (ScreenManager.CurrentScreen == GameScreenType.Gameplay)
					GameManager.TimeManager.PauseApplication(true);
				break;
			default:
				Debug.LogError("KiipAdManager::StartState - Unhandled state.");
				break;
		}
	}
	// Perfomr anything that we need updatd while in a state
	private void UpdateState()
	{	if (currentState == States.Sent)
		{	timeInState += Time.deltaTime;
			// A save with no reply within netTimeOutInSec is dropped and the input blocker comes
			// down.
			if (timeInState >= netTimeOutInSec)
			{	// Time limit has exceeded for award save round-trip. Put if into queue so it can be sent later
				TimedOut = true;		// Use it or lose it. This will reset everytime you attempt to save an award.
				GotoState(States.InactiveOrQueued);
			}
		}
	}
	// Performa any End state-specific actions
	private void EndState()
	{	switch (currentState)
		{	case States.InactiveOrQueued: break;			// Do nothing
			case States.Sent:
				UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
				Kiip.onSaveMomentFinishedEvent -= OnKiipSaveMomentSuccess;
				Kiip.onSaveMomentFailedEvent -= OnKiipSaveMomentFailed;
				break;
			case States.DisplayingOffer:
				UIManager.ToggleUIElement(UIElement.AdInputBlockerDark, false);
				if (ScreenManager.CurrentScreen == GameScreenType.Gameplay)
					GameManager.TimeManager.PauseApplication(false);
				break;
			default:
				Debug.LogError("KiipAdManager::EndState - Unhandled state.");
				break;
		}
	}
	
	#region MonoBehaviour
	
	private void Awake()
	{	if (instance != null)
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		instance = this;
		SavedMoment = false;
		Kiip.onShowModalEvent += OnKiipModalBegin;
		Kiip.onDismissModalEvent += OnKiipModalEnd;
		// Also used by OnDestroy to undo whatever the current state turned on before the instance
		// goes away.
		GotoState(States.InactiveOrQueued);		// Move to our default, inactive state.
	}
	
	private void Update()
	{	UpdateState();
	}
	
	private void OnDestroy()
	{	Kiip.onShowModalEvent -= OnKiipModalBegin;
		Kiip.onDismissModalEvent -= OnKiipModalEnd;
		GotoState(States.InactiveOrQueued);
		instance = null;
	}
	#endregion
	
	#region Public Methods
	
	public static void GiveAward(string msg)
	{	if (AllowKiipAds == false) return;
		// Every award has value 3 here, so the highest-value pick in FulfillAwards takes the first
		// one queued.
		storedAwards.Add(new AwardData { message=msg,value=3 });
	}
	
	public static void FulfillAwards()
	{	SavedMoment = false;
		TimedOut = false;
		if (storedAwards.Count <= 0) return;
		
		if (AllowKiipAds == false || instance.currentState != States.InactiveOrQueued)
			return;
		
		// Nothing is sent from the editor; the queue is kept.
		if(Application.isEditor)
			return;
		
		// Only the single highest-value award is sent; on a tie the earliest wins, and the whole
		// queue is then cleared.
		int max = -1;
		int maxIndex = 0;
		for (int i = 0; i < storedAwards.Count; ++i)
		{	if (storedAwards[i].value > max)
			{	max = storedAwards[i].value;
				maxIndex = i;
			}
		}
		
		Debug.Log("KiipAdManager::FulfillKiipAwards - Gained Kiip Award, MSG: "
			+ storedAwards[maxIndex].message + ", Value: " + storedAwards[maxIndex].value.ToString());

		// The state is entered before saveMoment so the result handlers are subscribed before Kiip
		// can reply.
		instance.GotoState(States.Sent);
		Kiip.saveMoment(storedAwards[maxIndex].message, storedAwards[maxIndex].value);
		
		AnalyticsManager.LogKiipAdShown();
		
		storedAwards.Clear();
	}
	
	public static void InitializeKiip()
	{	if (AllowKiipAds == false) return;
		// The Kiip object is created only once, however often this is called.
		if (instance.kiipObject == null)
			instance.kiipObject = NGUITools.AddChild(instance.gameObject, instance.kiipPrefab);
	}
	
	#endregion
	
	#region Event Handlers
	// Kiip tells us it sent us the save award we posted. This does not mean they show an ad.
	private void OnKiipSaveMomentSuccess()
	{	Debug.Log("KiipAdManager::OnKiipSaveMomentSuccess - Saved kiip moment.");
		SavedMoment = true;
		GotoState(States.InactiveOrQueued);
	}
	// Kiip informed us that it failed to save reward moment
	private void OnKiipSaveMomentFailed(string msg)
	{	Debug.LogWarning("KiipAdManager::OnKiipSaveMomentFailed - Unable to save kiip moment: " + msg);
		GotoState(States.InactiveOrQueued);
	}
	// Kiip telling us they put their frakin' ad on-screen to view
	private void OnKiipModalBegin()
	{	Debug.Log("KiipAdManager::OnKiipModalBegin - Kiip Ad Showing.");
		// A modal shown also counts as a saved moment, even if no save-success reply came first.
		SavedMoment = true;
		GotoState(States.DisplayingOffer);
	}
	// They told us that player is done viewing their offer
	private void OnKiipModalEnd()
	{	Debug.Log("KiipAdManager::OnKiipModalEnd - Kiip Ad Off.");
		GotoState(States.InactiveOrQueued);
	}
	#endregion
	
	#endregion
}
