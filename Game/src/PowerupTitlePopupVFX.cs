/*
 * Drives the shared title popup for one powerup type as a visual effect, bracketed by
 * MajorVisualEffectBegin in Start and MajorVisualEffectEnd in End. Center and end notifications
 * from the popup are forwarded to the optional callbacks, and the end notification marks the
 * effect done.
 */
using UnityEngine;

public class PowerupTitlePopupVFX : VFXManager.VFX
{
	private PowerupType powerupType;

	private System.Action onEnd;
	private System.Action onCenter;
	private bool isDone = false;

	public PowerupTitlePopupVFX( PowerupType powerupType, bool asMajor = false, System.Action onCenter = null, System.Action onEnd = null )
	{
		this.powerupType = powerupType;
		IsMajor = asMajor;

		this.onCenter = onCenter;
		this.onEnd = onEnd;
	} // end constructor

	protected override void Start()
	{
		// A false result from Activate marks the effect done at once, so the first Update reports
		// Done.
		isDone = !PowerupTitlePopup.Activate( powerupType, OnCenter, OnAnimEnd );

		GameplayScreen.MajorVisualEffectBegin();
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		return isDone ? VFXManager.VFX.Results.Done : VFXManager.VFX.Results.Continue;
	} // end Update

	protected override void End()
	{
		if ( !isDone )
		{
			PowerupTitlePopup.EndPremature();
		} // end if

		GameplayScreen.MajorVisualEffectEnd();
	} // end End

	private void OnAnimEnd()
	{
		isDone = true;
		if ( onEnd != null )
		{
			onEnd();
		} // end if
	} // end OnAnimEnd

	private void OnCenter()
	{
		if ( onCenter != null )
		{
			onCenter();
		} // end if
	} // end OnCenter
} // end class PowerupTitlePopupVFX
