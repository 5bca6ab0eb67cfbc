/*
 * Shows the scenario map as an infinite scrolling list of sections, each holding
 * numScenarioButtonsPerMapSection buttons. On enable it quits the running scenario, fades, fills
 * the list and scrolls to the player's section. If progress has reached the static
 * firstLockedScenario since the last visit, it plays the unlock effect on that button and may
 * auto-start the next scenario. firstLockedScenario is static and so is shared across visits and
 * instances.
 */
using System.Collections;
using UnityEngine;

public class MapScreen : GameScreen {
    public InfiniteScrollingList infScrollingList;
    public ParticleSystem lockExplosion;
    public int numScenarioButtonsPerMapSection = 6;
    public float lockExplodeDelayTime = 1f;
    public DarkInputBlocker fader;

    /// <summary>
    /// -1 means no baseline is set yet. Otherwise it holds the scenario shown as newly unlocked on
    /// the next visit.
    /// </summary>
    private static int firstLockedScenario = -1;

    private static bool autoTransitionToNextLevel;
    public static bool AutoTransitionToNextLevel {
        get {
            return autoTransitionToNextLevel;
        }       
        set {
            autoTransitionToNextLevel = value;
            // Setting the flag records current progress, so the next ScreenTransitionComplete
            // check (progress >= firstLockedScenario) passes and UnlockLatest runs.
            if (autoTransitionToNextLevel)
                firstLockedScenario = UserData.OverallScenarioProgress;
        }
    }

    private int GetMapSectionCount() {
		
		int scenarioCount = ScenarioManager.ScenarioCount;
		// Ceiling division: 20 scenarios at 6 per section gives 3 remainder 2, which is 4
		// sections.
		int count = scenarioCount / numScenarioButtonsPerMapSection;
		
		if(scenarioCount % numScenarioButtonsPerMapSection > 0) {
			count++;
		}
		
		return count;
	}

    private void InitializeMapSection(GameObject obj, int index) {
        int overallProgress = UserData.OverallScenarioProgress;
        ScenarioItemButton[] items = obj.GetComponentsInChildren<ScenarioItemButton>(true);

        for (int i = 0; i < items.Length; i++) {
            // For example, section 2 and order 3 give scenario 15. Buttons beyond ScenarioCount
            // are hidden. The baseline scenario is force-locked so it stays locked until the
            // unlock effect plays.
            int scenario = index * numScenarioButtonsPerMapSection + items[i].OrderNumber;
            if (scenario < ScenarioManager.ScenarioCount) {
                items[i].gameObject.SetActive(true);
                items[i].Initialize(scenario, overallProgress, scenario == firstLockedScenario);
            }
            else
                items[i].gameObject.SetActive(false);
        }
    }

    private IEnumerator UnlockLatest() {
        // Only active buttons are searched, so the effect plays only if the target's section is
        // currently built. If it is not found, the animation is skipped.
        ScenarioItemButton[] items = GetComponentsInChildren<ScenarioItemButton>();
        ScenarioItemButton desiredButton = null;
        if (items != null) {
            for (int i = 0; i < items.Length; i++) {
                if (items[i].ScenarioNumber == firstLockedScenario) {
                    desiredButton = items[i];
                    break;
                }
            }
        }

        if (desiredButton != null) {
            // Input stays blocked from the delay until the highlight.
            UIManager.ToggleUIElement(UIElement.InputBlocker, true);

            yield return new WaitForSeconds(lockExplodeDelayTime);

            lockExplosion.transform.localPosition = transform.InverseTransformPoint(desiredButton.transform.position);
            lockExplosion.Play();
            GameManager.SoundManager.PlaySound("Lock");

            desiredButton.Unlock();
            while (lockExplosion.isPlaying) {
                yield return null;
            }

            desiredButton.Highlight();
            UIManager.ToggleUIElement(UIElement.InputBlocker, false);
        }

        // firstLockedScenario - 1 equals current progress, the newest unlocked scenario. With
        // progress 7 the baseline becomes 8, and scenario 7 is auto-played if it exists.
        firstLockedScenario = UserData.OverallScenarioProgress + 1;

        // Automatically transition if needed
        if (firstLockedScenario - 1 < ScenarioManager.ScenarioCount && AutoTransitionToNextLevel) {
            UIManager.ToggleUIElement(UIElement.InputBlocker, true);
            yield return new WaitForSeconds(0.5f);
            UIManager.ToggleUIElement(UIElement.InputBlocker, false);

            AnalyticsManager.LogLevelAutoSelected(firstLockedScenario - 1);

            ScenarioManager.PlayScenario(firstLockedScenario - 1, false);
        }
    }

    private void ScreenTransitionComplete() {
        infScrollingList.gameObject.SetActive(true);
        infScrollingList.PopulateList(InitializeMapSection, GetMapSectionCount);

        // The section that holds current progress, clamped to the last one: progress 13 at 6 per
        // section gives section 2.
        int mapSection = UserData.OverallScenarioProgress / numScenarioButtonsPerMapSection;
        if (mapSection >= GetMapSectionCount())
            mapSection = GetMapSectionCount() - 1;

        if (mapSection > 0) {
            if (!Application.isEditor || !CheatManager.DisableMapScreenAutoScroll) {
                infScrollingList.FastScroll(mapSection);
            }
        }

        if (firstLockedScenario >= 0 && UserData.OverallScenarioProgress >= firstLockedScenario) {
            StartCoroutine(UnlockLatest());
        } else {
            // Resetting the baseline lets a later visit detect newly reached progress.
            firstLockedScenario = UserData.OverallScenarioProgress + 1;
        }

        if (UserData.EnableInterstitialAds) {
            infScrollingList.SanityCheckItemPositions();
        }
    }

    private IEnumerator FadeInFadeOut() {
        fader.Show();
        // The list is rebuilt only once the fader fully covers the screen, so the rebuild is
        // hidden.
        while (!fader.IsActive) {
            yield return null;
        }

        ScreenTransitionComplete();

        fader.Hide();
    }

    private void OnProfileChanged() {
        AutoTransitionToNextLevel = false;
        // A new profile gets a fresh baseline so its progress does not trigger another profile's
        // unlock effect.
        firstLockedScenario = UserData.OverallScenarioProgress + 1;
    }

    protected override void Awake() {
        base.Awake();

        AutoTransitionToNextLevel = false;

        UserData.ProfileChanged += OnProfileChanged;

        // Kept hidden until ScreenTransitionComplete fills it.
        infScrollingList.gameObject.SetActive(false);
    }

    protected override void OnEnableScreen() {
        ScenarioManager.QuitCurrentScenario();

        StartCoroutine(FadeInFadeOut());
    }

    public override void TransitionOut(bool forward) {
        infScrollingList.enabled = false;
        infScrollingList.gameObject.SetActive(false);
        base.TransitionOut(forward);
    }


    protected override void OnDisableScreen() {
        infScrollingList.enabled = false;

        AutoTransitionToNextLevel = false;
    }

    public override void CreateSpaceForBannerAds() {
        ShrinkScrollingListsForBannerAds();
    }

    public override void RemoveSpaceForBannerAds() {
        RestoreScrollingListsFromBannerAds();
    }

    public override void GoBack() {
        ScreenManager.GoToScreen(GameScreenType.Home);
    }
}
