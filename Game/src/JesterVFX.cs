/*
 * Drops a jester object from above a target point and lets a gravity helper bounce it to rest. It
 * then waits half a second, spawns a deuces particle burst where the jester stopped, and hides it.
 * LoadContent creates the single object that every Start reuses.
 */
using System;
using UnityEngine;
using static Utility;

public class JesterVFX : VFXManager.VFX
{
	private GameObject gameObject;
	private GravityHelper gravityHelper;
	private float timer;
	private Vector3 location;

	public JesterVFX(Vector3 location)
	{
		this.location = location;

		gravityHelper = new GravityHelper();
		gravityHelper.gravity = -2000;
		gravityHelper.maxSpeed = 600000;
		gravityHelper.restitution = 0.3f;
		gravityHelper.variance = 0.1f;
		gravityHelper.minBounces = 3;
		gravityHelper.maxBounces = 6;
        IsMajor = true;
	}

	protected override void Start()
	{
		gameObject.SetActive(true);
        // The jester starts at local y 600 above the target x, and Activate is given location.y +
        // 25 as its target height.
        gameObject.transform.localPosition = new Vector3(location.x, 600f, 0);
		gravityHelper.Activate(location.y + 25.0f);
		timer = 0.5f;
	}

	protected override Results Update(float deltaTime)
	{
		if (gravityHelper.IsActive)
		{
			Vector3 position = gameObject.transform.localPosition;
			float newY = gravityHelper.Update(position.y);
			gameObject.transform.localPosition =  new Vector3(position.x, newY, position.z);
		}
		else
		{
			// After the bounces end, timer counts the 0.5 s pause using Time.deltaTime, not the
			// deltaTime argument.
			timer -= Time.deltaTime;
		}


		// The effect is Done only when bouncing has stopped and the pause has run out.
		return !gravityHelper.IsActive && (timer <= 0) ? Results.Done : Results.Continue;
	}

	protected override void End()
	{
		// The burst uses the world position where the jester came to rest.
		vfxManager.AddEffect(new GenericParticleExplosionVFX(GenericParticleExplosionVFX.Names.Dueces, gameObject.transform.position));
		gameObject.SetActive(false);
	}

	public override void LoadContent()
	{
		GameObject prefab = ReferenceManager.Prefab.Jester;
		gameObject = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, prefab);
		gameObject.SetActive(false);
	}

	public override void UnloadContent()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
}
