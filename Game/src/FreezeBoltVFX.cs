/*
 * Flies one reusable bolt from a start point to a target point with a position tween and spins it
 * every frame. On arrival it spawns an ice particle burst at the target and calls the optional hit
 * callback. LoadContent must run before Start, because Start uses the bolt, its TweenPosition and
 * the transform set there. The tween's finish event sets isDone, and End only hides the bolt so it
 * can be reused.
 */
using System;
using UnityEngine;

public class FreezeBoltVFX : VFXManager.VFX
{
	public Vector3 startLocation;
	public Vector3 targetLocation;

	public Vector3 StartLocation { get { return startLocation; } }
	public Vector3 TargetLocation { get { return targetLocation; } }
	public System.Action OnHitTargetCB { get; set; }

	private GameObject bolt;
	private TweenPosition tweenPos;
	private Transform transform;
	private bool isDone;
	private float rotationRate = 270.0f;


	public FreezeBoltVFX(Vector3 startLocation = new Vector3(), Vector3 targetLocation = new Vector3(), Action onHitTargetCB = null, bool asMajor = false)
	{
		this.startLocation = startLocation;
		this.targetLocation = targetLocation;
		this.OnHitTargetCB = onHitTargetCB;
		this.IsMajor = asMajor;
	}
	

	protected override void Start()
	{
		isDone = false;

		// The bolt keeps its own depth, and both endpoints are put on that z so the flight stays
		// in one plane.
		startLocation.z = bolt.transform.position.z;
		targetLocation.z = StartLocation.z;

		bolt.transform.position = StartLocation;

		tweenPos.from = bolt.transform.localPosition;
		// The tween moves localPosition, so the world target is converted into the panel's local
		// space first.
		tweenPos.to = majorEffectPanel.cachedTransform.InverseTransformPoint(TargetLocation);
		bolt.SetActive(true);

		// With oneShot the handler is removed after it fires, so replaying the effect does not
		// stack callbacks.
		EventDelegate.Add(tweenPos.onFinished, TargetReached, oneShot: true);
		tweenPos.Play(forward: true);
	}

	protected override Results Update(float deltaTime)
	{
		// The bolt spins at rotationRate degrees per second around the view axis, for example 270
		// * 0.016 ≈ 4.3 degrees in a 16 ms frame.
		transform.Rotate(rotationRate * deltaTime * Vector3.forward);
		return isDone ? Results.Done : Results.Continue;
	}

	protected override void End()
	{
		bolt.SetActive(false);
	}

	public override void LoadContent()
	{
		bolt = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, ReferenceManager.Prefab.FreezeBolt);
		bolt.SetActive(false);

		tweenPos = bolt.GetComponent<TweenPosition>();
		transform = bolt.transform;
	}

	public override void UnloadContent()
	{
		UnityEngine.Object.Destroy(bolt);
		bolt = null;
		tweenPos = null;
		transform = null;

		OnHitTargetCB = null;
	}

	public void SetStartLocation(Vector3 startLocation)
	{
		this.startLocation = startLocation;
	}

	public void SetTargetLocation(Vector3 targetLocation)
	{
		this.targetLocation = targetLocation;
	}
	
	private void TargetReached()
	{
		isDone = true;

		// The ice burst is queued as a separate effect, so it keeps playing after this one is
		// Done.
		vfxManager.AddEffect(new GenericParticleExplosionVFX(GenericParticleExplosionVFX.Names.Ice, TargetLocation));

		if (OnHitTargetCB != null)
		{
			OnHitTargetCB();
		}
	}
}
