/*
 * Shows one scenario on the map: its 1-based number, icon, boss lock overlay, locked or
 * highlighted look, and the stars earned. MapScreen calls Initialize for every reuse of the button
 * and may later call Unlock and Highlight for the unlock effect. ButtonPressed starts the scenario
 * only when it is unlocked and not force-locked.
 */
using UnityEngine;

public class ScenarioItemButton : MonoBehaviour {
	/// <summary>
	/// This is the button's position within its map section. MapScreen adds it to the section
	/// offset.
	/// </summary>
	[SerializeField] int orderNumber;
	[SerializeField] UILabel numberLabel;
	[SerializeField] GameObject lockObj;
	[SerializeField] GameObject highlightObj;
	[SerializeField] GameObject[] stars;
	[SerializeField] UISprite icon;
	[SerializeField] UISprite normalBackground;
	[SerializeField] UISprite lockedBackground;
	[SerializeField] Color iconLockedColor;
	[SerializeField] Color iconBossLockedColor;
    public int OrderNumber {
        get {
            return orderNumber;
        }
    }
    public int ScenarioNumber { get; private set; }
    bool forcedLock;

    public void Initialize(int scenarioNumber, int progress, bool forceLock) {
        ScenarioNumber = scenarioNumber;

        // Scenario numbers are 0-based, so scenario 0 is labelled "1".
        numberLabel.text = (ScenarioNumber + 1).ToString();
        icon.spriteName = ScenarioManager.GetScenarioIconSpriteName(ScenarioNumber);

		// lockObj is shown only for bosses, and its active state later picks the boss locked
		// colour.
		lockObj.SetActive(ScenarioManager.GetIsScenarioABoss(ScenarioNumber));
        // Unlock resets the look for a reused button. forcedLock is set after it because Unlock
        // clears the flag.
        Unlock();
        forcedLock = forceLock;

		bool unlockFullProgression = CheatManager.UnlockFullProgression;
		// Locked if beyond progress without the cheat, or forced. The scenario equal to progress
		// is the current one and gets the highlight.
		if((ScenarioNumber > progress && !unlockFullProgression) || forceLock) {
			icon.color = (lockObj.activeSelf ? iconBossLockedColor : iconLockedColor);
            normalBackground.enabled = false;
            lockedBackground.enabled = true;
            highlightObj.SetActive(false);
		} else if(ScenarioNumber == progress && !unlockFullProgression) {
            highlightObj.SetActive(true);
		} else {
            highlightObj.SetActive(false);
		}

		SetStars();
	}

    public void Unlock() {
        forcedLock = false;
		icon.color = Color.white;
        normalBackground.enabled = true;
        lockedBackground.enabled = false;
    }

    public void Highlight() {
        highlightObj.SetActive(true);
    }

	public void SetStars() {
		// The stars shown equal the progress value: progress 2 with three stars shows the first
		// two.
		int progress = UserData.ScenarioProgress(ScenarioNumber);

		for(int i = 0; i < stars.Length; ++i) {
			if(progress > i) {
				stars[i].SetActive(true);
			} else {
				stars[i].SetActive(false);
			}
		}
	}

	public void ButtonPressed() {
		// A forced lock blocks play even with the cheat until Unlock runs, and presses count only
		// on the Map screen.
		if((ScenarioNumber <= UserData.OverallScenarioProgress || CheatManager.UnlockFullProgression) && !forcedLock) {
			if(ScreenManager.CurrentScreen == GameScreenType.Map) {
				AnalyticsManager.LogLevelClicked(ScenarioNumber);
				ScenarioManager.PlayScenario(ScenarioNumber);
			}
		}
	}
}
