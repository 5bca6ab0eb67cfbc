/*
 * Runs a single friend-picker popup as a small state machine. Show stores the caller's callback
 * and exclusion list, then enters Downloading, which subscribes to SocialMediaManager's loaded
 * events and asks for the friends list. The first result event to fire removes both handlers and
 * moves the popup to DownloadSucceeded or DownloadFailed, unless the popup has closed in the
 * meantime. GoToState runs the old state's End method before the new state's Begin method, so each
 * state turns its UI objects and event subscriptions on and off in pairs. Confirm passes the
 * selected friend ids to the callback, and HideComplete clears the stored data and returns the
 * popup to None.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class FriendUnlockPopup : ScalingPopup
{
	private enum State {
		None,
		Downloading,
		DownloadFailed,
		DownloadSucceeded,
	}

	[SerializeField] private FacebookFriendsList friendList;
	[SerializeField] private UILabel title;
	[SerializeField] private UIButton confirmButton;
	[SerializeField] private GameObject[] loadSucceededContent;
	[SerializeField] private GameObject loadingContent;
	[SerializeField] private GameObject loadFailedContent;

	private List<string> excludeTheseFriends;
	private Action<List<string>, bool> friendsSelectedCallback;

	private static FriendUnlockPopup instance;
	private State state;

	/// <summary>
	/// This reads the static instance, so Awake must already have run on one. The value is true
	/// from Show until HideComplete sets the state back to None.
	/// </summary>
	public static bool IsActive {
		get { return instance.state != State.None; }
	}
	
	/// <summary>
	/// Skipping a move to the current state keeps a Begin method from running twice. For
	/// DownloadSucceeded, a second run would add SelectedFriendsChangedHandler a second time.
	/// </summary>
	private void GoToState(State newState)
	{
		if(state != newState) {
			EndState();
			state = newState;
			BeginState();
		}
	}
	
	private void BeginState()
	{
		switch(state) {
		case State.None: break;
		case State.Downloading: BeginStateDownloading(); break;
		case State.DownloadFailed: BeginStateDownloadFailed(); break;
		case State.DownloadSucceeded: BeginStateDownloadSucceeded(); break;
		default:
			Debug.LogError(this.GetType().ToString() + " entering unimplemented state " + state, this);
			break;
		}
	}
	
	private void EndState()
	{
		switch(state) {
		case State.None: break;
		case State.Downloading: EndStateDownloading(); break;
		case State.DownloadFailed: EndStateDownloadFailed(); break;
		case State.DownloadSucceeded: EndStateDownloadSucceeded(); break;
		default: break;
		}
	}

	private void BeginStateDownloading()
	{
		friendList.DeactivateFastScroller();
		loadingContent.SetActive(true);
		LoadFriendsList();
	}
	
	private void EndStateDownloading()
	{
		loadingContent.SetActive(false);
	}
	
	private void BeginStateDownloadFailed()
	{
		loadFailedContent.SetActive(true);
	}
	
	private void EndStateDownloadFailed()
	{
		loadFailedContent.SetActive(false);
	}
	
	private void BeginStateDownloadSucceeded()
	{
		// This subscription pairs with the removal in EndStateDownloadSucceeded, so the confirm
		// button follows the selection only while the loaded list is shown.
		friendList.SelectedFriendsChanged += SelectedFriendsChangedHandler;
		foreach(GameObject go in loadSucceededContent) {
			go.SetActive (true);		
		}
	}
	
	private void EndStateDownloadSucceeded()
	{
		friendList.SelectedFriendsChanged -= SelectedFriendsChangedHandler;
		foreach(GameObject go in loadSucceededContent) {
			go.SetActive (false);
		}
		// Turning confirm off on exit means the next successful load starts with it off until
		// SelectedFriendsChangedHandler finds a selection.
		confirmButton.isEnabled = false;
	}

	private void Awake()
	{
		if (instance != null) {
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		}
		instance = this;
		// Calls the succeeded-state exit directly so the loaded content starts hidden and the
		// confirm button starts disabled. Removing a handler that was never added has no effect in
		// C#.
		EndStateDownloadSucceeded();
	}
	
	/// <summary>
	/// excludeTheseFriends may be null. It is kept as given and passed to friendList.Initialize
	/// once a load succeeds.
	/// </summary>
	public static void Show(Action<List<string>, bool> onFriendsSelected, bool showFBNotifyToggle, List<string> excludeTheseFriends = null)
	{
		instance.friendsSelectedCallback = onFriendsSelected;
		instance.excludeTheseFriends = excludeTheseFriends;
		instance.Show();
	}
	
	public override void Show()
	{
		base.Show();
		GoToState(State.Downloading);
	}
	
	/// <summary>
	/// Because the callback and exclusion list are dropped here, a later Show must supply them
	/// again. Moving to None also runs the current state's End method, which hides whatever that
	/// state showed.
	/// </summary>
	protected override void HideComplete()
	{
		base.HideComplete();
		excludeTheseFriends = null;
		friendsSelectedCallback = null;
		GoToState(State.None);
	}
	
	/// <summary>
	/// Both handlers are added before the request, so the result is still caught even if
	/// RetrieveFriendsList raises it during the call.
	/// </summary>
	private void LoadFriendsList()
	{
		SocialMediaManager.FriendsListLoadedSuccess += FriendsListLoadedSuccessHandler;
		SocialMediaManager.FriendsListLoadedFailure += FriendsListLoadedFailureHandler;
		SocialMediaManager.RetrieveFriendsList();
	}

	private void FriendsListLoadedSuccessHandler()
	{
		SocialMediaManager.FriendsListLoadedSuccess -= FriendsListLoadedSuccessHandler;
		SocialMediaManager.FriendsListLoadedFailure -= FriendsListLoadedFailureHandler;
		// Both handlers are removed before this check, so a result that arrives after the popup
		// has closed leaves no subscription behind and changes no state.
		if(!IsPopupActive) { return; }
		
		// The state changes first so that the SelectedFriendsChanged subscription exists before
		// the list is initialized. The direct handler call then sets the confirm button from the
		// starting selection.
		GoToState(State.DownloadSucceeded);
		friendList.Initialize(excludeTheseFriends);
		friendList.SetFilter(FriendsListFilter.All);
		SelectedFriendsChangedHandler();
	}
	
	private void FriendsListLoadedFailureHandler()
	{
		SocialMediaManager.FriendsListLoadedSuccess -= FriendsListLoadedSuccessHandler;
		SocialMediaManager.FriendsListLoadedFailure -= FriendsListLoadedFailureHandler;
		if(!IsPopupActive) { return; }
		
		GoToState(State.DownloadFailed);
	}


	private void SelectedFriendsChangedHandler()
	{
		confirmButton.isEnabled = friendList.NumSelectedFriends > 0;
	}

	/// <summary>
	/// From DownloadFailed this re-enters Downloading, which hides the failure content and sends a
	/// new request.
	/// </summary>
	public void RetryButtonClicked()
	{
		GoToState(State.Downloading);
	}

	public void CancelButtonPressed()
	{
		Hide();
	}
	
	public void ConfirmButtonPressed()
	{
		//NOTE: this button will only be interactable when there is at least one friend selected
		if(friendsSelectedCallback != null) {
			// ToList gives the callback a new list of the selected ids, and this path passes false
			// as the second argument.
			friendsSelectedCallback(friendList.SelectedFriends.ToList(), false);
		}
		
		Hide();
	}
}
