/*
 * Single scene popup announcing a newly unlocked challenge. Callers use the static
 * RegisterChallengeFromCharacter, which starts a coroutine on the one instance that checks every
 * frame until game data has arrived and no blocked input, other popup, tutorial or unsuitable
 * screen is in the way, then shows it with or without the Later button. Static flags track queued
 * and showing, and either button clears the showing flag, raises PopupViewed and hides the popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class SingleplayerPopup : ScalingPopup
{
	public static bool IsSingleplayerPopupActive()
	{
		return isActive;
	}

	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel characterName;
	[SerializeField]
	private UILabel rules;
	[SerializeField]
	private UITexture portrait;
    [SerializeField]
    private GameObject laterButton;

	/// <summary>
	/// Set by the latest Awake; the static methods act through it, so an instance must exist before
	/// a challenge is registered.
	/// </summary>
	private static SingleplayerPopup instance;
	
	private static bool isActive;
	private static bool isQueued;
	/// <summary>
	/// False until the first GameDataReceived event after Awake; until then the popup never shows.
	/// </summary>
	private static bool isGameInitialized;

    public static event Action PopupViewed;

    private void Activate(bool useLaterButton)
    {
        if (useLaterButton)
        {
            laterButton.SetActive(true);
        }
        else
        {
            laterButton.SetActive(false);
        }

        GameManager.SoundManager.PlaySound("ChallengeUnlocked", 1.0f);
        isActive = true;
        Show();
    }

    /// <summary>
    /// Checks run in order and the first failing one wins; on the Rank screen the rank screen alone
    /// decides, and any other screen is allowed except the five listed.
    /// </summary>
    private static bool IsAppropriateTimeForPopup()
    {
        if (isGameInitialized == false)
        {
            return false;
        }

        if (UIManager.IsInputBlocked)
        {
            return false;
        }

		if(TableStatusPopup.IsPopupActiveOrQueued())
		{
			return false;
		}

		if (TutorialPopup.IsAnInstanceActive)
		{
			return false;
		}

        if (ScreenManager.CurrentScreen == GameScreenType.Home)
        {
            if (TeachTables.isActive)
            {
                return false;
            }
        }

		if (ScreenManager.CurrentScreen == GameScreenType.Rank)
        {
            return ScreenManager.RankScreen.IsSafeToTransition();
        }

        return ScreenManager.CurrentScreen != GameScreenType.Gameplay &&
		       ScreenManager.CurrentScreen != GameScreenType.MainMenu &&
               ScreenManager.CurrentScreen != GameScreenType.Results &&
               ScreenManager.CurrentScreen != GameScreenType.Changing &&
               ScreenManager.CurrentScreen != GameScreenType.Welcome;
    }
	
    private static IEnumerator QueuePopup(bool useLaterButton)
    {
        isQueued = true;
        while (IsAppropriateTimeForPopup() == false)
        {
            // Waits one frame between checks, so the popup appears on the first frame the check
            // passes.
            yield return null;
        }
        // Cleared before Activate, so a new registration can queue again once this popup is shown.
        isQueued = false;
        instance.Activate(useLaterButton);
    }

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("SingleplayerPopup::Awake - Too many instances, should only be 1 in the hierarchy.");
        }

        instance = this;
        
        // Static flags are reset here because statics keep their values from any earlier instance.
        isActive = false;
		isQueued = false;
        isGameInitialized = false;
    }

	protected override void Start()
    {
        UserData.GameDataReceived += GameDataReceived;
		base.Start();
	}

	private void ButtonPressedUtility()
	{
		isActive = false;

        if (PopupViewed != null)
        {
            PopupViewed();
        }

		Hide();
	}

	public void GoButtonPressed()
	{
		ButtonPressedUtility();

		// Skips navigation if a screen change is already under way.
		if (ScreenManager.CurrentScreen != GameScreenType.Changing)
		{
			ScreenManager.GoToScreen(GameScreenType.TableDetails);
		}
	}

	public void LaterButtonPressed()
	{
		ButtonPressedUtility();
	}

    public static void RegisterChallengeFromCharacter(bool useLaterButton)
    {
        // Only one popup can wait at a time; registrations made while one is queued are dropped,
        // including their Later button choice.
        if (isQueued == false)
        {
            instance.StartCoroutine(QueuePopup(useLaterButton));
        }
    }

    private static void GameDataReceived()
    {
        // The handler removes itself, so only the first data arrival matters.
        UserData.GameDataReceived -= GameDataReceived;
        isGameInitialized = true;
    }
}
