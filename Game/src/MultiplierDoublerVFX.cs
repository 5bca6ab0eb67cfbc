/*
 * Pops the given card with a wiggle plus pow and thunder bursts, then flies a firework projectile
 * from the card to the multiplier meter with a position tween. When the tween finishes, the hit
 * callback runs and Update can report Done. LoadContent must create the projectile before Start.
 * Initialize supplies the card, and without one the projectile starts from where it already is.
 */
using System;
using UnityEngine;
using static Utility;

public class MultiplierDoublerVFX : VFXManager.VFX
{
	private GameObject projectileObject;
	private ParticleSystem projectileParticleSystem;
	private TweenPosition tweener;
	private System.Action hitCallback;
	private Card card;

	private bool isProjectileDone;

    public MultiplierDoublerVFX(Action hitCB)
	{
		IsMajor = true;
		hitCallback = hitCB;
	}

	public void Initialize(Card card)
	{
		this.card = card;
	}

	protected override void Start()
	{
		// Explode card
		if (card != null)
		{
			card.PlayWiggleAnimation();
			vfxManager.AddEffect(new PowVFX(card.WorldPosition, CardClearIntensityTypes.High, _playSfx: false));
			vfxManager.AddEffect(new GenericParticleExplosionVFX(GenericParticleExplosionVFX.Names.Thunder, card.WorldPosition));
		}

		isProjectileDone = false;
		projectileObject.SetActive(true);

		// Move to the meter
		Vector3 startPosition = card != null ? card.WorldPosition : projectileObject.transform.position;
		// The projectile takes the card's position but keeps its own depth.
		startPosition.z = projectileObject.transform.position.z;
		projectileObject.transform.position = startPosition;
		projectileParticleSystem.Play();

		Transform projectileTransform = projectileObject.transform;
		
		tweener.from = projectileTransform.localPosition;
		// The meter's world location is converted into the parent's local space because the tween
		// moves localPosition. The next line then matches its z to the projectile's so the flight
		// stays in one plane.
		tweener.to = projectileTransform.parent.InverseTransformPoint(UIManager.MultiplierMeterLocation);
        tweener.to.z = projectileTransform.localPosition.z;

		// With oneShot the handler is dropped after it fires, so each Start adds exactly one.
		EventDelegate.Add(tweener.onFinished, ProjectileHitCallback, oneShot: true);
		tweener.Play(forward: true);
	}


	protected override Results Update(float deltaTime)
	{
		return isProjectileDone ? Results.Done : Results.Continue;
	}

	protected override void End()
	{
		projectileObject.SetActive(false);
	}

	public override void LoadContent()
	{
		projectileObject = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, ReferenceManager.Prefab.MultiplierDoubler_FireworkProjectile);
		projectileParticleSystem = projectileObject.GetComponentInChildren<ParticleSystem>();
		tweener = projectileObject.GetComponentInChildren<TweenPosition>();
		projectileObject.SetActive(false);
	}

	public override void UnloadContent()
	{
		UnityEngine.Object.Destroy(projectileObject);
		projectileParticleSystem = null;
		tweener = null;
		hitCallback = null;
		card = null;
	}

	private void ProjectileHitCallback()
	{
		// The callback runs before isProjectileDone is set, so the effect is still active while
		// the callback runs.
		hitCallback();
		isProjectileDone = true;
	}
}
