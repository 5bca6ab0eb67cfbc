/*
 * Forwards two button actions to UserData, resetting or completing scenario progress.
 */
using UnityEngine;

public class ScenarioProgressButton : MonoBehaviour {
	public void ResetScenarioProgress() {
        UserData.ResetScenarioProgress();
	}

	public void CompleteScenarioProgress() {
        UserData.CompleteScenarioProgress();
    }
}
