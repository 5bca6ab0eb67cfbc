/*
 * Fires five key particle bursts one after another at fixed positions around the centre. It
 * finishes only once none of the bursts is still queued or active. The bursts are built once in
 * the constructor and handed to the VFX manager one at a time by StartExplosion.
 */
using UnityEngine;

public class KeyBoostVFX : VFXManager.VFX
{
	private const int NUM_EXPLOSIONS = 5;
	private const float EXPLOSION_DELAY = 0.25f;

	private GenericParticleExplosionVFX[] particleExplosions;
	private int explosionNumber;

	#region VFX

	public KeyBoostVFX()
	{
		IsMajor = true;

		// The four corners, offset by 0.3, come first and the centre fires last.
		Vector3[] loc = new Vector3[NUM_EXPLOSIONS]
		{
			new Vector3(-0.3f, 0.3f, 0.0f),
			new Vector3(0.3f, 0.3f, 0.0f),
			new Vector3(-0.3f, -0.3f, 0.0f),
			new Vector3(0.3f, -0.3f, 0.0f),
			new Vector3(0.0f, 0.0f, 0.0f),
		};
		particleExplosions = new GenericParticleExplosionVFX[NUM_EXPLOSIONS];
		for (int i = 0; i < particleExplosions.Length; i++)
		{
			particleExplosions[i] = new GenericParticleExplosionVFX(GenericParticleExplosionVFX.Names.Keys, loc[i]);
		}
	}


	private void StartExplosion()
	{
		if (explosionNumber >= 0 && explosionNumber < particleExplosions.Length)
		{
			vfxManager.AddEffect(particleExplosions[explosionNumber]);
			++explosionNumber;
		}
	}

	protected override void Start()
	{
		explosionNumber = 0;
		StartExplosion();
	}

	protected override Results Update(float deltaTime)
	{
		if (explosionNumber < particleExplosions.Length)
		{
			// The first burst fires in Start at 0 s. After that, burst n starts once totalTime
			// reaches (n + 1) * 0.25, so the rest start at 0.5, 0.75, 1.0 and 1.25 s, at most one
			// per frame.
			if (totalTime >= (explosionNumber + 1) * EXPLOSION_DELAY)
			{
				StartExplosion();
			}
			return Results.Continue;
		}
		else
		{
			for (int i = 0; i < particleExplosions.Length; ++i)
			{
				if (particleExplosions[i].IsQueuedOrActive)
				{
					return Results.Continue;
				}
			}
			return Results.Done;
		}
	}

	protected override void End()
	{
		// Nothing to clean up.
	}

	public override void LoadContent()
	{
		// Nothing to load.
	}

	public override void UnloadContent()
	{
		// Nothing to unload.
	}

	#endregion
}
