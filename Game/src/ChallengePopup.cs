/*
 * Shows the current scenario's challenge in a sliding popup, with a fill bar that counts down to
 * an automatic hide unless the player pauses it. Awake stores the single instance that the static
 * ShowPopup and HidePopup forward to, so those calls need the popup to have woken first. The
 * wait/done button toggles: the first press stops the countdown and swaps the overlays, and the
 * second press hides the popup. IsShowing stays true from Show until HideComplete, so it also
 * covers the hide animation.
 */
using System; 
using System.Collections; 
using UnityEngine; 
using Random = UnityEngine.Random;
 
public class ChallengePopup : SlidingPopup
{
	
	#region Static Vars & Properties
	public static bool IsShowing { get; private set; }
	
	public static System.Action ChallengePopupStarted;
	public static System.Action ChallengePopupHiding;
	#endregion
	
	[SerializeField]
	private GameObject timer;
	[SerializeField]
	private UISprite timerFill;
	[SerializeField]
	private UIButton waitDoneButton;
	[SerializeField]
	private GameObject waitOverlay;
	[SerializeField]	private GameObject doneOverlay;
	[SerializeField]
	private UILabel scenarioNameLabel;
	[SerializeField]
	private UILabel scenarioDescriptionLabel;
	[SerializeField]
	private UISprite scenarioIcon;
	[SerializeField]
	private DarkInputBlocker blocker;
	
	private bool isPaused;
	
	private static ChallengePopup instance;
	
	
	protected override void Awake()
	{
		base.Awake();
		
		if( instance != null )
		{
			Debug.LogError("ChallengePopup::Awake - More then 1 instance in the hierarchy, should only be 1.");
		}
		instance = this;
		IsShowing = false;
	}
	
	public override void Show()
	{
		if(ChallengePopupStarted != null)
			ChallengePopupStarted();
		
		isPaused = false;
		IsShowing = true;
		
		GameManager.SoundManager.PlaySound("ChallengeUnlocked");
		 
		if(ScenarioManager.CurrentScenario != null)
		{
			scenarioNameLabel.text = ScenarioManager.CurrentScenario.ScenarioName;
			scenarioDescriptionLabel.text = ScenarioManager.CurrentScenario.RulesOfPlay;
			scenarioIcon.spriteName = ScenarioManager.CurrentScenario.IconSpriteName;
		}
		else
		{
			scenarioNameLabel.text = string.Empty;
			scenarioDescriptionLabel.text = string.Empty;
		}
		
		waitDoneButton.isEnabled = true;
		doneOverlay.SetActive(false);
		waitOverlay.SetActive(true);
		timer.SetActive(true);
		
		
		// When the user setting asks for it, the popup opens already paused. autoHide is cleared
		// before base.Show runs, and the done overlay replaces the timer, so a single button press
		// hides the popup.
		if(UserData.AutoPauseChallengePopup)
		{
			autoHide = false;
			isPaused = true;
			timer.SetActive(false);
			waitOverlay.SetActive(false);
			doneOverlay.SetActive(true);
		}
		
		blocker.Show();
		
		base.Show();
	}
	
	public override void Hide()
	{
		blocker.Hide();
	
		waitDoneButton.isEnabled = false;
		scenarioNameLabel.text = string.Empty;
		scenarioDescriptionLabel.text = string.Empty;
		
		if(ChallengePopupHiding != null)
			ChallengePopupHiding();
		
		base.Hide();
	}
	
	protected override void HideComplete()
	{
		IsShowing = false;
		
		base.HideComplete();
	}
	
	public static void ShowPopup()
	{
		instance.Show();
	}
	
	public static void HidePopup()
	{
		instance.Hide();
	}
	
	protected override IEnumerator HideInSeconds(float autoHideTime)
	{
		float currentTime = 0.0f;
		timerFill.fillAmount = 0;
		while(currentTime < autoHideTime)
		{
			yield return null;
			currentTime += Time.deltaTime;
			// The fill is the elapsed share of the time. With autoHideTime 4, it reads 0.25 after
			// 1 s. The last step can go past 1, so the fill is set to exactly 1 after the loop.
			timerFill.fillAmount = currentTime/autoHideTime;
		}
		timerFill.fillAmount = 1;
		Hide();
	}
	
	public void WaitDoneButtonPressed()
	{
		if(ScenarioManager.CurrentScenario != null)
		{
			AnalyticsManager.LogChallengePopupPlayClicked(ScenarioManager.CurrentScenarioNumber);
		}
		
		if(isPaused)
		{
			isPaused = false;
			Hide();
		}
		else
		{
			AnalyticsManager.LogChallengePopupWait();
			isPaused = true;
			// Stops the HideInSeconds countdown, along with any other coroutine running on this
			// component.
			StopAllCoroutines();
			timer.SetActive(false);
			waitOverlay.SetActive(false);
			doneOverlay.SetActive(true);
		}
	}
}
