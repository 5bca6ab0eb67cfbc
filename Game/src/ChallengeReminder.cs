/*
 * Shows the progress of one active challenge during gameplay, picked by the serialized index, and
 * stays subscribed to the gameplay start and end events for the object's lifetime. It slides in
 * when gameplay starts and rewrites its label every frame while active. When gameplay ends it
 * slides out and deactivates its root once the reverse tween finishes.
 */
using UnityEngine;
 
public class ChallengeReminder : MonoBehaviour 
{
	[SerializeField]
	private int index;
	[SerializeField]
	private UILabel percent;
	[SerializeField]
	private TweenPosition tween;
	[SerializeField]
	private GameObject root;
	
	private bool isActive;
	private Challenge challenge;
	
	private void Awake()
	{
		GameplayScreen.GameplayStarted += GameplayStarted;
		GameplayScreen.GameplayEnded += GameplayEnded;
	}
	
	private void OnDestroy()
	{
		GameplayScreen.GameplayStarted -= GameplayStarted;
		GameplayScreen.GameplayEnded -= GameplayEnded;
	}
	
	private void GameplayStarted()
	{
		if(index < ScenarioManager.activeChallenges.Count &&
			ScenarioManager.CurrentScenario != null)
		{
			root.SetActive(true);
			tween.PlayForward();
			isActive = true;
			
			challenge = ScenarioManager.activeChallenges[index];
			
			// Fills the label at once, so it is not blank until the next frame.
			Update();
		}
		else
		{
			if(root.activeSelf)
			{
				root.SetActive(false);
			}
		}
	}
	
	private void Update()
	{
		if(isActive)
		{
			percent.text = string.Format(Localization.Get("754"), challenge.Text,
				challenge.GetProgress(), challenge.GetGoalAmount());
		}
	}
 
	private void GameplayEnded()
	{
		if(isActive)
		{
			EventDelegate.Add(tween.onFinished, TweenOutDone, true);
			tween.PlayReverse();
			challenge = null;
			isActive = false;
		}
	}
	
	private void TweenOutDone()
	{
		root.SetActive(false);
	}
}
