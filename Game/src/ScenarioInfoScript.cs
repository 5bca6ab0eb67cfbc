/*
 * Fills a scenario info panel each time it is enabled: title, name, rules text, icon, score goal
 * labels, star sprites and a score slider. When useActiveScore is set, the star count and score
 * come from the live game. Otherwise they come from saved progress, with the score taken as the
 * goal of the highest star earned. Depending on countScoreGoalOverTime, the slider and stars are
 * set at once or animated by a coroutine, which OnDisable stops.
 */
using UnityEngine;
using System.Collections;

public class ScenarioInfoScript : MonoBehaviour {
	
	#region Public Properties
	public enum TitleType {
		None,
		LevelOnly,
		LevelAnPassFail
	}
	/// <summary>
	/// None leaves titleLabel's text untouched unless no scenario is current.
	/// </summary>
	public TitleType titleType = TitleType.None;
	public UILabel titleLabel;
	public UILabel scenarioNameLabel;
	public UILabel descriptionLabel;
	public UISprite iconSprite;
	public UISprite[] starOnSprites;
	public UISprite[] starOffSprites;
	public UILabel[] scoreGoalLabels;
	public UISlider scoreGoalSlider;
	public bool countScoreGoalOverTime = false;
	public bool useActiveScore = false;
	#endregion	
	
	private int starCount = 0;
	private int score = 0;
	
	/// <summary>
	/// Approximate duration of the count-up. The fill rate is scaled so reaching the final
	/// percentage takes about this long, whatever the score.
	/// </summary>
	public float countTimeInSec = 2.0f;
	
	#region Start/Stop
	void OnEnable() {
		starCount = 0;
		score = 0;
		if (useActiveScore) {
			starCount = ScenarioManager.ComputeStarsIgnoreChallenge();
			score = GameManager.GameScore;
		}
		else {
			starCount = UserData.ScenarioProgress(ScenarioManager.CurrentScenarioNumber);
			// Only the first active challenge supplies score goals. Example: with 2 stars saved,
			// the score becomes scoreGoals[1], so the slider stops at the second goal; with 0
			// stars it stays 0.
			if (ScenarioManager.activeChallenges != null &&
				ScenarioManager.activeChallenges.Count > 0 &&
				ScenarioManager.activeChallenges[0].scoreGoals != null &&
				ScenarioManager.activeChallenges[0].scoreGoals.Length >=starCount) {
				score = starCount > 0 ? ScenarioManager.activeChallenges[0].scoreGoals[starCount - 1] : 0;
			}
		}
		
		FillTitle();
		FillStarGoals();
	}

	void OnDisable() {
		StopAllCoroutines();
	}
	#endregion
	
	#region Helpers
	private void FillTitle() {
		if (titleLabel != null) {
			if (ScenarioManager.CurrentScenario == null) {
				titleLabel.text = Localization.Get("764");
			}
			else if (titleType == TitleType.LevelOnly) {
				titleLabel.text = string.Format(Localization.Get("745"),
				                                ScenarioManager.CurrentScenarioNumber + 1);
			}
			else if (titleType == TitleType.LevelAnPassFail) {
				// The key depends on whether any star was earned, and the number shown is
				// CurrentScenarioNumber plus one.
				titleLabel.text = string.Format(Localization.Get(starCount > 0 ? "747": "746"),
				                                ScenarioManager.CurrentScenarioNumber + 1);
			}
		}
		if (ScenarioManager.CurrentScenario != null) {	
			if (scenarioNameLabel != null) {
				scenarioNameLabel.text = ScenarioManager.CurrentScenario.ScenarioName;
			}
			if (descriptionLabel != null) {
				descriptionLabel.text = ScenarioManager.CurrentScenario.RulesOfPlay;
			}
			if (iconSprite != null) {
				iconSprite.spriteName = ScenarioManager.CurrentScenario.IconSpriteName;
			}
		}
	}
	
	private void FillStarGoals() {
		if (scoreGoalLabels != null &&
			ScenarioManager.activeChallenges != null &&
			ScenarioManager.activeChallenges.Count > 0 &&
			ScenarioManager.activeChallenges[0].scoreGoals != null) {
			int min = Mathf.Min(ScenarioManager.activeChallenges[0].scoreGoals.Length, scoreGoalLabels.Length);
            for (int i = 0; i < min; i++) {
				// Only as many labels as both arrays allow are filled. N0 prints each goal with
				// group separators and no decimals.
				scoreGoalLabels[i].text = ScenarioManager.activeChallenges[0].scoreGoals[i].ToString("N0");
			}
		}
		
		if (countScoreGoalOverTime) {
			StartCoroutine(CountUpdateCoroutine());
		}
		else {
			FinalizeScoreGoals();
		}
	}
	/// <summary>
	/// The off sprite is optional, and it always shows the opposite of the on sprite.
	/// </summary>
	private void SetStarSprite(UISprite onSprite, UISprite offSprite, bool show) {
		onSprite.enabled = show;
		if (offSprite != null) {
			offSprite.enabled = !show;
		}
	}
	
	private void FinalizeScoreGoals() {
		if (starOnSprites != null) {
			for (int i = 0; i < starOnSprites.Length; i++) {
				// Stars below starCount are lit, so with 2 of 3 the first two show as on.
				SetStarSprite(starOnSprites[i], starOffSprites[i], i < starCount);
			}
		}
		if (scoreGoalSlider != null) {
			scoreGoalSlider.value = ScenarioManager.ComputeScoreGoalPercentage(score);
		}
	}
	#endregion
		
	private IEnumerator CountUpdateCoroutine() {
		if (scoreGoalSlider == null || starOnSprites == null) {
			FinalizeScoreGoals();
			yield break;
		}
		
		for (int i = 0; i < starOnSprites.Length; i++) {
			SetStarSprite(starOnSprites[i], starOffSprites[i], false);
		}
		scoreGoalSlider.value = 0;
		
		float finalPercent = ScenarioManager.ComputeScoreGoalPercentage(score);
		// Three goal percentages are read, one per star, from the first active challenge.
		float[] scoreGoalsPercent = new float[3];
		for (int i = 0; i < scoreGoalsPercent.Length; i++) {
			scoreGoalsPercent[i] = ScenarioManager.ComputeScoreGoalPercentage(ScenarioManager.activeChallenges[0].scoreGoals[i]);
		}
		
		float animPercent = 0;
		// Example: finalPercent 0.8 with countTimeInSec 2 gives 0.4 per second, about 120 frames
		// at 60 fps. With finalPercent 0, the loop never runs.
		float rate = finalPercent / countTimeInSec;
		// Counts the stars lit during the animation, separately from the field starCount. At most
		// one star lights per frame, each with the completion sound.
		int starCount = 0;
		while(animPercent < finalPercent) {
			animPercent += rate * Time.deltaTime;
			// The slider is capped at 1 even if the last step overshoots.
			scoreGoalSlider.value = Mathf.Min(animPercent, 1.0f);
			
			if ((starCount == 0 && animPercent >= scoreGoalsPercent[0]) ||
				(starCount == 1 && animPercent >= scoreGoalsPercent[1]) ||
				(starCount == 2 && animPercent >= scoreGoalsPercent[2])) {
				SetStarSprite(starOnSprites[starCount], starOffSprites[starCount], true);
				GameManager.SoundManager.PlaySound("ChallengeCompleted", 1f);
				++starCount;
			}
			
			yield return null;
		}
		
		// Finalizing afterward makes the stars match the stored starCount, whatever the animation
		// lit.
		FinalizeScoreGoals();
	}
}
