/*
 * Binds the sound and music sliders to the stored volumes and toggles sharing, saving user data
 * when the screen closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsScreen : GameScreen
{
	public UISlider sfxSlider;
	public UISlider MusicSlider;
	public UISprite ShareOverlay;
	
	private bool SharingStatus;

	protected override void OnEnableScreen()
	{
		// Handlers are added on each enable and removed on disable, so they don't pile up across
		// visits.
		EventDelegate.Add(sfxSlider.onChange, OnSFXSliderChange);
		EventDelegate.Add(MusicSlider.onChange, OnMusicSliderChange);
		
		sfxSlider.value = UserData.SoundCueVolume;
		MusicSlider.value = UserData.MusicVolume;
		SharingStatus = AnalyticsManager.IsSharingActive();
		ShareOverlay.enabled = SharingStatus;
	}
	
	protected override void OnDisableScreen()
	{
		EventDelegate.Remove(sfxSlider.onChange, OnSFXSliderChange);
		EventDelegate.Remove(MusicSlider.onChange, OnMusicSliderChange);
		
		UserData.SaveUserData(true);
	}
	
	void OnSFXSliderChange()
	{
		// UIProgressBar.current is the slider raising the change.
		UserData.SoundCueVolume = UIProgressBar.current.value;
	}
	
	void OnMusicSliderChange()
	{
		UserData.MusicVolume = UIProgressBar.current.value;
	}

    public void ShareButtonClicked()
    {
		// Flips the local flag, then pushes it to analytics and the overlay.
		SharingStatus = !SharingStatus;
		AnalyticsManager.ActivateSharing(SharingStatus);
        ShareOverlay.enabled = SharingStatus;
    }
}
