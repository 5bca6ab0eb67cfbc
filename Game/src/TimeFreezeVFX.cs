/*
 * Freezes the digital clock with a bolt and then shatters it with ice. LoadContent builds a hidden
 * ice explosion at the clock and a freeze bolt aimed there, held back from playing; Start enables
 * the bolt, and QueueBolt adds it to the effect manager. When the bolt hits, the clock freezes for
 * freezeTime and the optional callback runs. Once that much gameplay time has passed, the ice
 * explosion shows with a sound, and the effect finishes when its particles stop. End unfreezes the
 * clock.
 */
using UnityEngine;

class TimeFreezeVFX : VFXManager.VFX
{
	private FreezeBoltVFX boltVFX;
	private GameObject clockIceExplosionObject;
	private ParticleSystem clockIceExplosion;
	private Vector3 startLocation;
	private Vector3 targetLocation;

	private float freezeTime;
	private float timeActive = 0;
	private System.Action boltStrikeCB;

	public bool IsBoltNextInQueue
	{
		get { return boltVFX != null ? boltVFX.IsNextInQueue : false; }
	}

	public bool IsBoltDone
	{
		get; private set;
	} // end IsBoltDone

	public TimeFreezeVFX( float freezeTime, System.Action boltStrikeCB = null )
	{
		this.freezeTime = freezeTime;
		this.boltStrikeCB = boltStrikeCB;

		// The clock's world position is read once here. LoadContent later reuses it, with z
		// replaced by the explosion prefab's z.
		targetLocation = ScreenManager.GameplayScreen.digitalClockObject.transform.position;
	} // end constructor

	protected override void Start()
	{
		timeActive = 0f;
		IsBoltDone = false;

		boltVFX.ShouldPlay = true;
	} // end Start

	protected override VFXManager.VFX.Results Update( float deltaTime )
	{
		// Gameplay-state time counts from Start, not from the bolt hit, so time spent before the
		// hit is included in freezeTime.
		if ( GameplayScreen.IsInGamePlayState )
		{
			timeActive += deltaTime;
		} // end if
		if ( timeActive >= freezeTime )
		{
			// On the first frame past freezeTime, the explosion is activated and the break sound
			// plays. Later frames wait on the particles.
			if ( clockIceExplosionObject.activeSelf == false )
			{
				clockIceExplosionObject.SetActive( true );
				GameManager.SoundManager.PlaySound( "PowerMeterFreezeIceBreak", 1f );
				return VFXManager.VFX.Results.Continue;
			} // end if

			return clockIceExplosion.isPlaying ? VFXManager.VFX.Results.Continue : VFXManager.VFX.Results.Done;
		} // end if

		return VFXManager.VFX.Results.Continue;
	} // end Update

	protected override void End()
	{
		DigitalClock.Unfreeze();

		clockIceExplosionObject.SetActive( false );
	} // end End

	public override void LoadContent()
	{
		GameObject parentObject = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject prefab = ReferenceManager.Prefab.Explosion_Ice;

		clockIceExplosionObject = NGUITools.AddChild( parentObject, prefab );
		clockIceExplosion = clockIceExplosionObject.GetComponentInChildren<ParticleSystem>();

		clockIceExplosionObject.SetActive( false );

		targetLocation.z = clockIceExplosionObject.transform.position.z;
		clockIceExplosionObject.transform.position = targetLocation;

		boltVFX = new FreezeBoltVFX( Vector3.zero, targetLocation, FreezeBoltHitTargetCB, true );
		boltVFX.LoadContent();
		boltVFX.ShouldPlay = false;
	} // end LoadContent

	public override void UnloadContent()
	{
		Object.Destroy( clockIceExplosionObject );
		clockIceExplosionObject = null;
		clockIceExplosion = null;

		boltVFX.UnloadContent();
		boltVFX = null;
		boltStrikeCB = null;
	} // end UnloadContent

	public void SetStartLocation( Vector3 startLocation )
	{
		this.startLocation = startLocation;
		boltVFX.SetStartLocation( this.startLocation );
	} // end SetStartLocation

	public void QueueBolt()
	{
		vfxManager.AddEffect( boltVFX );
	} // end QueueBolt

	private void FreezeBoltHitTargetCB()
	{
		IsBoltDone = true;
		DigitalClock.Freeze( freezeTime );
		if ( boltStrikeCB != null )
		{
			boltStrikeCB();
		} // end if
	} // end FreezeBoltHitTargetCB
} // end class TimeFreezeVFX
