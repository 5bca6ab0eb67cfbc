/*
 * Shows one star goal of the first active challenge: the score from scoreGoals[index], next to a
 * star that turns on when the game score reaches it and off again if the score drops below.
 * trackScore flips each time the star changes, so the star is redrawn only when the score crosses
 * the goal and not every frame. OnDisable hides every part and stops tracking.
 */
using UnityEngine;

public class StarGoalReminder : MonoBehaviour
{
	public UISprite starOn;

	public UISprite starOff;

	public UILabel score;

	public int index;

	public bool gameplayEnabled = true;

	private bool trackScore;

	private int scoreGoal;

	private bool goalActive;

	private void ToggleStar(bool isOn)
	{
		starOn.enabled = isOn;
		if (starOff != null)
		{
			starOff.enabled = !isOn;
		}
	}

	private void OnEnable()
	{
		// If there is no challenge, or it has no goal at this index, the star and the score label
		// are hidden and nothing is tracked.
		if (ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > 0 && ScenarioManager.activeChallenges[0].scoreGoals != null && ScenarioManager.activeChallenges[0].scoreGoals.Length > index)
		{
			scoreGoal = ScenarioManager.activeChallenges[0].scoreGoals[index];
			ToggleStar(false);
			if (score != null)
			{
				score.enabled = true;
				score.text = scoreGoal.ToString("N0");
			}
			// With gameplayEnabled off, the goal is shown but never tracked, so the star stays
			// off.
			trackScore = gameplayEnabled;
			goalActive = gameplayEnabled;
		}
		else
		{
			starOn.enabled = false;
			if (starOff != null)
			{
				starOff.enabled = false;
			}
			if (score != null)
			{
				score.enabled = false;
			}
			trackScore = false;
			goalActive = false;
		}
	}

	private void OnDisable()
	{
		starOn.enabled = false;
		if (starOff != null)
		{
			starOff.enabled = false;
		}
		if (score != null)
		{
			score.enabled = false;
		}
		trackScore = false;
	}

	private void Update()
	{
		if (!goalActive)
		{
			return;
		}
		if (trackScore && GameManager.GameScore >= scoreGoal)
		{
			ToggleStar(true);
			trackScore = false;
		}
		else if (!trackScore && GameManager.GameScore < scoreGoal)
		{
			ToggleStar(false);
			trackScore = true;
		}
	}
}
