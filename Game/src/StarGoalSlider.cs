/*
 * Fills a slider with progress toward the star goals, updated on each score-change event. This
 * happens only when the current scenario's first challenge has at least three score goals;
 * otherwise the root is hidden. The slider starts at zero on each enable.
 */
using UnityEngine;

public class StarGoalSlider : MonoBehaviour
{
	public UISlider slider;

	public GameObject root;

	private void OnEnable()
	{
		if (ScenarioManager.CurrentScenario != null && ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > 0 && ScenarioManager.activeChallenges[0].scoreGoals != null && ScenarioManager.activeChallenges[0].scoreGoals.Length >= 3)
		{
			GameManager.GameScoreUpdated += OnScoreUpdated;
			root.SetActive(true);
		}
		else
		{
			root.SetActive(false);
		}
		slider.value = 0f;
	}

	private void OnDisable()
	{
		// An active root stands for the subscription made in OnEnable, so unsubscribing happens
		// only in that case.
		if (root != null && root.activeSelf)
		{
			root.SetActive(false);
			GameManager.GameScoreUpdated -= OnScoreUpdated;
		}
	}

	private void OnScoreUpdated()
	{
		slider.value = ScenarioManager.ComputeScoreGoalPercentage(GameManager.GameScore);
	}
}
