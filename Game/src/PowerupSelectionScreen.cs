/*
 * The single-player powerup selection screen. Each time it is enabled, it shows as many tiles as
 * the scenario allows, up to the number of tile slots, and hides the rest, hiding the header too
 * when no powerups are allowed. After the first completed screen change, it queues a first-time
 * popup for each shown powerup the user has not seen yet. A click on an inventory slot refunds
 * that powerup, going back quits the scenario and opens the map, and starting the game fades the
 * music first.
 */
using System;
using System.Linq;
using UnityEngine;

public sealed class PowerupSelectionScreen : GameScreen
{
	public NavButtonSettings PrevScreenNavButton
	{
		get { return navButtonDict[prevScreenNavButtonKey]; }
	}

	public NavButtonSettings NextScreenNavButton
	{
		get { return navButtonDict[nextScreenNavButtonKey]; }
	}

	public int NumAvailablePowerups { get; private set; }


	[SerializeField] private PowerupSelectionItemSingleplayer[] rankPowerups;
	[SerializeField] private string prevScreenNavButtonKey;
	[SerializeField] private string nextScreenNavButtonKey;
	[SerializeField] private FirstTimePowerupPopup firstTimePopup;
	[SerializeField] private GameObject powerupHeaderObj;

	/// <summary>
	/// The index points into the whole tile array, which includes tiles hidden because they are
	/// beyond NumAvailablePowerups.
	/// </summary>
	public GameObject GetPowerupObject(int index)
	{
		return rankPowerups[index].gameObject;
	}

	protected override void OnEnableScreen()
	{
		PowerupSelectionInventoryPowerup.PowerupClicked += PowerupClickedHandler;
		ScreenManager.ScreenChangeComplete += OnScreenTransitionComplete;

		PowerupType[] powerups = ScenarioManager.GameplaySettings.Powerups.Allowed;
		// The count is capped by both sources. For example, 5 allowed powerups with 3 tiles shows
		// 3, and a null allowed list shows none.
		NumAvailablePowerups = Mathf.Min(rankPowerups.Length, (powerups == null) ? 0 : powerups.Length);
		for (int i = 0; i < rankPowerups.Length; i++) {
			if (i < NumAvailablePowerups) {
				rankPowerups[i].Setup(powerups[i]);
				rankPowerups[i].gameObject.SetActive(true);
			}
			else {
				rankPowerups[i].gameObject.SetActive(false);
			}
		}

		powerupHeaderObj.SetActive((NumAvailablePowerups > 0));
	}
	
	protected override void OnDisableScreen()
	{
		PowerupSelectionInventoryPowerup.PowerupClicked -= PowerupClickedHandler;
		ScreenManager.ScreenChangeComplete -= OnScreenTransitionComplete;
	}

	public override void CreateSpaceForBannerAds()
	{
		ShrinkScrollingListsForBannerAds();
	}

	public override void RemoveSpaceForBannerAds()
	{
		RestoreScrollingListsFromBannerAds();
	}

	public override void GoBack() 
	{
		AnalyticsManager.LogPowerupScreenBackClicked(ScenarioManager.CurrentScenarioNumber);
		ScenarioManager.QuitCurrentScenario();
		ScreenManager.GoToScreen(GameScreenType.Map);
	}
	
	public void StartGame()
	{
		AnalyticsManager.LogPowerupScreenPlayClicked(ScenarioManager.CurrentScenarioNumber);
		GameManager.SoundManager.FadeMusicOut(0.25f, 0);
		ScreenManager.GoToScreen(GameScreenType.Gameplay);
	}

	private void OnScreenTransitionComplete()
	{
		// The handler removes itself, so queueing happens once per enable. Only the first
		// NumAvailablePowerups tiles were set up for the current scenario.
		ScreenManager.ScreenChangeComplete -= OnScreenTransitionComplete;
		for(int i=0; i<NumAvailablePowerups; i++) {
			if (UserData.IsFirstTimeSeeingPowerup(rankPowerups[i].powerupType)) {
				firstTimePopup.AddToQueue(rankPowerups[i].powerupType);
			}
		}
	}
	
	private void PowerupClickedHandler(PowerupSelectionInventoryPowerup powerup)
	{
		// Refunds without condition, unlike the multiplayer screen, which checks the inventory
		// count and removes the powerup by its slot position.
		PowerupManager.RefundPowerup(powerup.Type);
	}
}
