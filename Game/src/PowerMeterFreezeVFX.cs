using UnityEngine;


/// <summary>
/// Effect that launches a freeze bolt at the multiplier meter, freezes the meter on impact, then
/// bursts ice once freezeTime of gameplay time has passed.
/// </summary>
public class PowerMeterFreezeVFX : VFXManager.VFX
{
	private FreezeBoltVFX boltVFX;
	private GameObject meterIceExplosionObject;
	private ParticleSystem meterIceExplosion;
	private Vector3 startLocation;
	private float freezeTime;
	private float timeActive = 0;
	private int bonusAmount;
	private System.Action boltStrikeCB;

	public bool IsBoltNextInQueue
	{
		get { return boltVFX != null ? boltVFX.IsNextInQueue : false; }
	}

	public bool IsBoltDone
	{
		get; private set;
	} // end IsBoltDone

	public PowerMeterFreezeVFX( float freezeTime, int bonusAmount, System.Action boltStrikeCB = null )
	{
		this.freezeTime = freezeTime;
		this.bonusAmount = bonusAmount;
		this.boltStrikeCB = boltStrikeCB;
	} // end constructor

	protected override void Start()
	{
		timeActive = 0f;
		IsBoltDone = false;

		// The bolt was built in LoadContent with ShouldPlay false; it only plays from here on, so
		// a bolt queued before this effect starts is held back.
		boltVFX.ShouldPlay = true;
		GameManager.SoundManager.PlaySound( "PowerMeterFreeze", 1f );
	} // end Start

	protected override VFXManager.VFX.Results Update( float deltaTime )
	{
		// Time only counts once the bolt has landed and while gameplay or the final draw is running,
		// so pauses and other states stretch the freeze in real time.
		if ( IsBoltDone && ( GameplayScreen.IsInGamePlayState || GameplayScreen.IsInFinalDrawState ) )
		{
			timeActive += deltaTime;
		} // end if
		if ( timeActive >= freezeTime )
		{
			// First pass past freezeTime shows the ice burst and returns; later passes wait for
			// its particles to stop.
			if ( meterIceExplosionObject.activeSelf == false )
			{
				// The meter location is a world point; converting it into the effects panel's local
				// space and zeroing z keeps it on the UI plane.
				Vector3 localIceLocation = meterIceExplosionObject.transform.parent.InverseTransformPoint( UIManager.MultiplierMeterLocation );
				localIceLocation.z = 0f;
				meterIceExplosionObject.transform.localPosition = localIceLocation;

				meterIceExplosionObject.SetActive( true );
				return VFXManager.VFX.Results.Continue;
			} // end if

			return meterIceExplosion.isPlaying ? VFXManager.VFX.Results.Continue : VFXManager.VFX.Results.Done;
		} // end if

		return VFXManager.VFX.Results.Continue;
	} // end Update

	protected override void End()
	{
		// Unfreeze runs even if the effect was cut short before the bolt hit.
		MultiplierManager.Unfreeze();

		meterIceExplosionObject.SetActive( false );
	} // end End

	public override void LoadContent()
	{
		GameObject parentObject = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject prefab = ReferenceManager.Prefab.PowerMeterFreeze_Explode;

		meterIceExplosionObject = NGUITools.AddChild( parentObject, prefab );
		meterIceExplosion = meterIceExplosionObject.GetComponentInChildren<ParticleSystem>();

		meterIceExplosionObject.SetActive( false );

		// startLocation is still default here; SetStartLocation must be called before the bolt is
		// queued.
		boltVFX = new FreezeBoltVFX( startLocation, Vector3.zero, FreezeBoltHitTargetCB, true );
		boltVFX.LoadContent();
		boltVFX.ShouldPlay = false;
	} // end LoadContent

	public override void UnloadContent()
	{
		Object.Destroy( meterIceExplosionObject );
		meterIceExplosionObject = null;
		meterIceExplosion = null;

		boltVFX.UnloadContent();
		boltVFX = null;
		boltStrikeCB = null;
	} // end UnloadContent

	public void SetStartLocation( Vector3 startLocation )
	{
		this.startLocation = startLocation;
		boltVFX.SetStartLocation( startLocation );
	} // end SetStartLocation

	/// <summary>
	/// Target is read at queue time so the bolt aims at where the meter is now.
	/// </summary>
	public void QueueBolt()
	{
		boltVFX.SetTargetLocation( UIManager.MultiplierMeterLocation );
		vfxManager.AddEffect( boltVFX );
	} // end QueueBolt

	/// <summary>
	/// Runs when the bolt lands: the freeze, the bonus pop-up and the caller's callback all start
	/// at impact, not at Start.
	/// </summary>
	private void FreezeBoltHitTargetCB()
	{
		IsBoltDone = true;
		MultiplierManager.Freeze( freezeTime );

		GameManager.VFXManager.AddEffect( new BonusPopupTextVFX( bonusAmount ) );
		if ( boltStrikeCB != null )
		{
			boltStrikeCB();
		} // end if
	} // end FreezeBoltHitTargetCB
} // end class PowerMeterFreezeVFX
