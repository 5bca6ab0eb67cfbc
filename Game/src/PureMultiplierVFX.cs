/*
 * Shows the pure multiplier effect. A seeker projectile tweens from the attached card to the
 * multiplier meter; on arrival it fires the hit callback and swaps to a sparkle at the meter.
 * While running, the effect listens for cleared cards and sends a minor red bolt from each match
 * to the meter, spawning a pooled explosion 0.15 seconds into each bolt. Update recycles finished
 * explosions and reports Continue while PureMultiplier.IsActive. SetUp must supply the card, and
 * LoadContent must build the objects, before Start.
 */
using UnityEngine;
using System.Collections.Generic;

using static Utility;

class PureMultiplierVFX : VFXManager.VFX
{
	private GameObject flyoutObject;
	private GameObject seekerObject;
	private ParticleSystem seekerSystem;
	private TweenPosition seekerTween;
	private GameObject sparkleObject;
	private ParticleSystem sparkleSystem;

	/// <summary>
	/// Holds the explosions that are currently playing. Each is returned to explosionPool once it
	/// stops, either in Update or all together in End.
	/// </summary>
	private List<ParticleSystem> explosionParticleSystems = new List<ParticleSystem>();
	private GameObjectPool explosionPool;

	private Card attachedCard;
	System.Action seekerCallback;

	public PureMultiplierVFX( System.Action hitCB )
	{
		IsMajor = false;
		seekerCallback = hitCB;
	} // end constructor

	public void SetUp( Card card )
	{
		this.attachedCard = card;
	} // end SetUp

	protected override void Start()
	{
		// The handler is subscribed here and removed in End, so bolts are spawned only while the
		// effect is running.
		GameManager.CardManager.CardsHaveBeenCleared += CardsClearedHandler;

		seekerObject.SetActive( true );

		Vector3 pos = attachedCard.WorldPosition;
		pos.z = seekerObject.transform.position.z;
		seekerObject.transform.position = pos;
		seekerSystem.Play();

		Transform t = seekerObject.transform;
		Vector3 multiplierPos = UIManager.MultiplierMeterLocation;
		// The meter's world point is converted into the seeker's parent space because the tween
		// drives localPosition. The seeker's own z is kept so its depth does not change.
		Vector3 localPos = t.parent.InverseTransformPoint(multiplierPos);

		seekerTween.from = t.localPosition;
		localPos.z = t.localPosition.z;
		seekerTween.to = localPos;
		// The final true argument registers the handler as one-shot in NGUI's EventDelegate, so it
		// fires once and is then removed.
		EventDelegate.Add( seekerTween.onFinished, SeekerHitCallback, true );

		multiplierPos.z = sparkleObject.transform.position.z;
		sparkleObject.transform.position = multiplierPos;

		seekerTween.Play( true );
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		for ( int i = 0; i < explosionParticleSystems.Count; i++ )
		{
			if ( !explosionParticleSystems[i].isPlaying )
			{
				GameObject obj = explosionParticleSystems[i].gameObject;

				explosionPool.Recycle( ref obj );
				// Stepping i back means the element that slides into slot i after RemoveAt is
				// still checked on the next pass.
				explosionParticleSystems.RemoveAt( i--);
			} // end if
		} // end for

		return PureMultiplier.IsActive ? VFXManager.VFX.Results.Continue : VFXManager.VFX.Results.Done;
	}

	protected override void End()
	{
		flyoutObject.SetActive( false );
		seekerObject.SetActive( false );
		sparkleObject.SetActive( false );

		for ( int i = 0; i < explosionParticleSystems.Count; i++ )
		{
			GameObject obj = explosionParticleSystems[i].gameObject;
			explosionPool.Recycle( ref obj );
		} // end for
		explosionParticleSystems.Clear();

		GameManager.CardManager.CardsHaveBeenCleared -= CardsClearedHandler;
	} // end End

	public override void LoadContent()
	{
		GameObject parentObject = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;

		GameObject prefab = ReferenceManager.Prefab.Explosion_Sparkle_Powerup;
		explosionPool = new GameObjectPool( prefab, 2, parentObject );

		prefab = ReferenceManager.Prefab.PureMultiplier_FlyoutLabel;
		flyoutObject = NGUITools.AddChild( parentObject, prefab );

		prefab = ReferenceManager.Prefab.MultiplierDoubler_FireworkProjectile;
		seekerObject = NGUITools.AddChild( parentObject, prefab );
		seekerSystem = seekerObject.GetComponentInChildren<ParticleSystem>();
		seekerTween = seekerObject.GetComponentInChildren<TweenPosition>();

		prefab = ReferenceManager.Prefab.Projectile_Sparkle;
		sparkleObject = NGUITools.AddChild( parentObject, prefab );
		sparkleSystem = sparkleObject.GetComponentInChildren<ParticleSystem>();

		seekerObject.SetActive( false );
		flyoutObject.SetActive( false );
		sparkleObject.SetActive( false );
	} // end LoadContent

	public override void UnloadContent()
	{
		explosionPool.ReleaseAll();
		explosionPool = null;

		explosionParticleSystems.Clear();

		GameObject.Destroy( flyoutObject );
		GameObject.Destroy( seekerObject );
		GameObject.Destroy( sparkleObject );

		flyoutObject = null;
		seekerObject = null;
		sparkleObject = null;
	} // end UnloadContent

	private void CardsClearedHandler( List<Card> cards, IEnumerable<MatchBase> matches )
	{
		foreach ( MatchBase match in matches )
		{
			Vector3 matchPos = match.MatchedCards[0].WorldPosition;

			StartSpark( matchPos );
		} // end for
	} // end CardsClearedHandler

	private void StartSpark( Vector3 startingPosition )
	{
		Vector3 targetPosition = UIManager.MultiplierMeterLocation;
		// Both ends are given z = -1 so the bolt's start and target share one depth, whatever the
		// card's or meter's z.
		startingPosition.z = targetPosition.z = -1f;

		BoltStrikeMinorVFX bolt = new BoltStrikeMinorVFX( startingPosition, targetPosition, Color.red );
		// At 0.15 seconds into the bolt, a pooled explosion is placed at the meter, played, and
		// tracked in explosionParticleSystems so it can be recycled later.
		bolt.RegisterTokenAtTime( 0.15f, (VFXManager.VFX effect) => {
			GameObject obj = explosionPool.GetFree();
			obj.transform.position = targetPosition;
			ParticleSystem ps = obj.GetComponent<ParticleSystem>();

			ps.Play();
			explosionParticleSystems.Add( ps );
		});

		vfxManager.AddEffect( bolt );
	} // end StartSpark

	private void SeekerHitCallback()
	{
		// The hit callback runs first. The seeker is then hidden, and the sparkle plays at the
		// meter, where Start already placed it.
		seekerCallback();

		seekerObject.SetActive( false );
		sparkleObject.SetActive( true );
		sparkleSystem.Play();
	} // end SeekerHitCallback
} // end class PureMultiplierVFX
