using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

/// <summary>
/// Managers scenarios, includes passing in the scenario number,
/// getting references to challenge objects and keeping track of whether or not
/// the user has completed the scenario.
/// </summary>
public class ScenarioManager : MonoBehaviour
{
	#region publically set in inspector
	public ScenarioSettings defaultSettings;
	public int liveCostInCoins = 100;
	#endregion
	
	private static ScenarioManager instance;
	
	/// <summary>
	/// Gets the count of all scenarios in the pertinent scenario list.
	/// </summary>
	public static int ScenarioCount
	{
		get { return scenarioList.Length; }
	}
	
	/// <summary>
	/// Reference to the listing of all scenarios.
	/// </summary>
	private static Scenario[] scenarioList;
	
	/// <summary>
	/// The currently active scenario.
	/// </summary>
	private static Scenario scenario = null;
	public static Scenario CurrentScenario
	{
		get{ return scenario; }
	}
	
	/// <summary>
	/// The current scenario number.
	/// </summary>
	/// <value>
	/// The index of the scenario, 0 being the first.
	/// </value>
	public static int CurrentScenarioNumber
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The list of currently active challenges.
	/// </summary>
	public static List<Challenge> activeChallenges = new List<Challenge>();

	/// <summary>
	/// Gets the name of the score indicator that the scenario at index.
	/// </summary>
	/// <returns>
	/// The scenario's score indicator's name.
	/// </returns>
	/// <param name='index'>
	/// The scenario that is wanted.
	/// </param>
	public static string GetScenarioIconSpriteName(int index)
	{
		if (index >= 0 && index < scenarioList.Length)
		{
			return scenarioList[index].IconSpriteName;
		}
		else
		{
			Debug.LogError("ScenarioManager::GetScenarioIconSpriteName - Invalid index: " + index);
			return "icon_level_timebased";
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether the scenario of the specified index is a boss.
	/// </summary>
	/// <param name='index'>
	/// The scenario that is queried.
	/// </param>
	/// <returns>
	/// <c>true</c> if the scenario at the specified index is a boss; otherwise, <c>false</c>.
	/// </returns>
	public static bool GetIsScenarioABoss(int index)
	{
		if (index >= 0 && index < scenarioList.Length)
		{
			return scenarioList[index].IsBoss;
		}
		else
		{
			Debug.LogError("ScenarioManager::GetIsScenarioABoss - Invalid index: " + index);
			return false;
		}
	}
	
	/// <summary>
	/// If a scenario is currently active, it's GameplaySettings are returned.
	/// Otherwise, the default settings are used.
	/// </summary>
	public static ScenarioSettings GameplaySettings
	{
		get
		{
			if (scenario != null)
			{
				return scenario.Settings;
			}
			else
			{
				return instance.defaultSettings;
			}
		}
	}
	
	#region MonoBehaviour
	/// <summary>
	/// Pulls in refs for scenarios and initializes all of them.
	/// </summary>
	private void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("ScenarioManager::Awake - There are 2 instances of this object in the hierarchy, should only be 1.");
		}
		instance = this;
		
		// Scenarios are the child components in hierarchy order, so a scenario's index is its
		// position among the children.
		scenarioList = GetComponentsInChildren<Scenario>();
		for (int i = 0; i < scenarioList.Length; ++i)
		{
			// Attempt counters start at zero each session; they are not loaded from saved data.
			scenarioList[i].Attempts = 0;
			scenarioList[i].AttemptsBeforePass = 0;
		}
	}
	#endregion
	
	/// <summary>
	/// Loads the current scenario the scenario based off the current CurrentScenarioNumber.
	/// </summary>
	private static void LoadScenario()
	{
		// Tears down the old scenario first so its powerups and challenges are released before the
		// new ones load.
		QuitCurrentScenario();
		
		if (CurrentScenarioNumber < 0 || CurrentScenarioNumber >= scenarioList.Length || scenarioList[CurrentScenarioNumber] == null)
		{
			Debug.LogError("ScenarioManager::PlayScenario - Unable to find scenario prefab with index: " + CurrentScenarioNumber);
			// -1 marks that nothing is loaded; PlayScenario then loads again on the next call
			// because CurrentScenario is null.
			CurrentScenarioNumber = -1;
			return;
		}
		
		scenario = scenarioList[CurrentScenarioNumber];
		
		if (scenario == null)
		{
			Debug.LogError("ScenarioManager::PlayScenario - Object doesn't have scenario component.");
			return;
		}
		
		// A scenario's challenges are components on the same GameObject; only the first one drives
		// stars.
		Challenge[] challenges = scenario.GetComponents<Challenge>();
		activeChallenges.Clear();
		if (challenges != null && challenges.Length > 0)
		{
			activeChallenges.AddRange(challenges);
		}
		
		scenario.Initialize();
	}
	
	/// <summary>
	/// Plays the scenario with the specified index.
	/// </summary>
	/// <param name='scenarioNumber'>
	/// The index of the scenario to play.
	/// </param>
	public static void PlayScenario(int scenarioNumber, bool straightToGameplay = false)
	{
		// The user needs lives to play.
		if (UserData.Lives <= 0)
		{
			// Checked before any loading, so with no lives the current scenario stays untouched.
			OutOfLivesPopup.Show(null);
			return;
		}
		
		// Replaying the same scenario resets it in place instead of reloading it.
		if (CurrentScenario == null || CurrentScenarioNumber != scenarioNumber)
		{
			CurrentScenarioNumber = scenarioNumber;
			LoadScenario();
		}
		else
		{
			ResetChallenges();
			scenario.Deinitialize();
			scenario.Initialize();
		}
		
		// Run after loading, so GameplaySettings returns the new scenario's settings rather than
		// the defaults.
		GameplaySettings.EnforcePowerupSettings();
		
		GameScreenType goToScreen = straightToGameplay ? GameScreenType.Gameplay : GameScreenType.PowerupSelection;
		ScreenManager.GoToScreen(goToScreen, true);
	}

	/// <summary>
	/// Replays the current scenario if there is one.
	/// </summary>
	public static void PlayAgain()
	{
		if (CurrentScenario != null)
		{
			PlayScenario(CurrentScenarioNumber, false);
		}
		else
		{
			Debug.LogWarning("ScenarioManager::PlayAgain - Couldn't replay scenario, a scenario wasn't started.");
		}
	}
	
	/// <summary>
	/// Quits the current scenario if there is one running.
	/// </summary>
	public static void QuitCurrentScenario()
	{
		if (scenario != null)
		{
			// Called while scenario is still set, so the powerups are released from this
			// scenario's settings and not from the defaults.
			GameplaySettings.UnforcePowerups();
			
			DeinitializeChallenges();
			activeChallenges.Clear();
			
			scenario.Deinitialize();
			scenario = null;
		}
	}

	/// <summary>
	/// Initializes the the challenges.
	/// </summary>
	public static void InitializeChallenges()
	{
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			activeChallenges[i].Initialize();
		}
	}

	/// <summary>
	/// Deinitializes the the challenges.
	/// </summary>
	public static void DeinitializeChallenges()
	{
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			activeChallenges[i].Deinitialize();
		}
	}

	/// <summary>
	/// Resets the the challenges.
	/// </summary>
	public static void ResetChallenges()
	{
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			activeChallenges[i].Reinitialize();
		}
	}
	
	/// <summary>
	/// Stores the user's progress at the current scenario and challeneg.
	/// </summary>
	/// <param name='score'>
	/// The user's final score for the scenario.
	/// </param>
	/// <param name='powerupsUsed'>
	/// A formatted listing of powerups used by the user for this scenario.
	/// </param>
	public static void SaveChallengeProgress(int score, string powerupsUsed)
	{
		if (CurrentScenario != null)
		{
			// Read before CompletedCurrentScenario records this pass, so the analytics call can
			// flag a first pass.
			bool hasPassedBefore = UserData.HasUserPassedCurrentLevel();
			int stars = ComputeStars();
			if (stars > 0)
			{
				// Rewarded only for three stars that beat the saved result, so replaying an
				// already three-starred level gives nothing.
				if (stars >= 3 && stars > UserData.ScenarioProgress(CurrentScenarioNumber))
				{
					KiipAdManager.GiveAward(CurrentScenario.ScenarioName);
				}
				UserData.CompletedCurrentScenario(stars, score, powerupsUsed);
				UserData.SaveUserData(false);
			}
			
			// Send analytics event.
			AnalyticsManager.LogScenarioComplete(CurrentScenarioNumber + 1, CurrentScenario.Attempts, CurrentScenario.AttemptsBeforePass, (activeChallenges.Count > 0 ? activeChallenges[0].GetPercentageComplete() : 0), (activeChallenges.Count > 0 ? activeChallenges[0].GetStarsNoCompletion(score) : 0), powerupsUsed, stars > 0 && !hasPassedBefore);
		}
	}

	#region Challenges
	/// <summary>
	/// Computes the stars the user earned on the current scenario.
	/// </summary>
	/// <returns>
	/// The number of stars (0-3).
	/// </returns> 
	public static int ComputeStars()
	{
		if(activeChallenges == null || activeChallenges.Count <= 0)
			return 0;
		
		return activeChallenges[0].GetStars(GameManager.GameScore);
	}
	
	/// <summary>
	/// Computes the stars ingnoring win condition.
	/// </summary>
	/// <returns>
	/// The stars idnoring challenge.
	/// </returns>
	public static int ComputeStarsIgnoreChallenge()
	{
		if(activeChallenges == null || activeChallenges.Count <= 0)
			return 0;
		
		return activeChallenges[0].GetStarsNoCompletion(GameManager.GameScore);
	}

	/// <summary>
	/// Calculate how close the player is to the next star as a percentage 
	/// based off the player's current score.
	/// </summary>
	public static float ComputeScoreGoalPercentage(float score)
	{
		float percentageToNextStar = 0.0f;
		
		// Needs at least three goals: the thresholds for one, two and three stars, in ascending
		// order.
		if(activeChallenges != null && activeChallenges.Count > 0 && activeChallenges[0].scoreGoals != null && activeChallenges[0].scoreGoals.Length >= 3)
		{
			int[] actualGoals = activeChallenges[0].scoreGoals.ToArray();
		
			// Check if the player has earned 3 stars
			if(score >= actualGoals[2])
			{
				percentageToNextStar = 1;
			}
			else if(score >= actualGoals[1]) // Check if player is between 2 and 3 stars
			{
				// Each star band covers a third of the bar. Example: goals 100, 200, 400 with
				// score 300 give 0.6667 + 0.3333 * 100 / 200 = 0.8333.
				percentageToNextStar = .6666667f + .33333334f * (score - actualGoals[1]) / (actualGoals[2] - actualGoals[1]);
			}
			else if(score >= actualGoals[0])// Check if player is between 1 and 2 stars
			{
				percentageToNextStar = .33333334f + .33333334f * (score - actualGoals[0]) / (actualGoals[1] - actualGoals[0]);
			}
			else // Player is less than 1 star
			{
				// Equal goals in a band, or a zero first goal, divide by zero; the clamp below
				// turns the result back into a value from 0 to 1.
				percentageToNextStar = .33333334f * score / actualGoals[0];
			}
		}
			
		return Mathf.Clamp(percentageToNextStar, 0, 1);
	}
	#endregion
}
