using UnityEngine;

/// <summary>
/// Holds the queue for roughly maxTime seconds.
/// </summary>
public class WaitSomeTimeVFX : VFXManager.VFX
{
	private float maxTime;
	private float currentTime;

	public WaitSomeTimeVFX( float time )
	{
		maxTime = time;
	} // end constructor

	protected override void Start()
	{
		currentTime = 0f;
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		// Checked before adding, so it lasts at least one more frame after the time is reached;
		// zero still takes one Continue.
		if ( currentTime >= maxTime )
		{
			return Results.Done;
		} // end if
		// Uses Time.deltaTime rather than the deltaTime argument, so any time scaling passed in is
		// ignored.
		currentTime += Time.deltaTime;
		return Results.Continue;
	} // end Update

	protected override void End()
	{
	} // end End
} // end class WaitSomeTimeVFX
