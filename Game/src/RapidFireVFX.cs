/*
 * Stays running as a major effect until OnRapidFireIntroComplete is called from outside. Start
 * clears the flag, so each run waits for a fresh call.
 */
using UnityEngine;
using static Utility;

class RapidFireVFX : VFXManager.VFX
{
	private bool isHotHandIntroComplete;

	public RapidFireVFX()
	{
		IsMajor = true;
	} // end constructor

	protected override void Start()
	{
		isHotHandIntroComplete = false;
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		return isHotHandIntroComplete ? VFXManager.VFX.Results.Done : VFXManager.VFX.Results.Continue;
	}

	protected override void End()
	{
	} // end End

	public void OnRapidFireIntroComplete()
	{
		isHotHandIntroComplete = true;
	} // end OnRapidFireIntroComplete
} // end class RapidFireVFX
