/*
 * Plays a pooled explosion at a position, scaled by card-clear intensity, and can also play a
 * clear sound chosen from the current consecutive-clear count. LoadContentStatic builds the shared
 * pool, and it must run before any Start. Each instance borrows an object in Start, reports Done
 * when its particles stop, and returns the object in End.
 */
using System;
using UnityEngine;
using static Utility;

public class PowVFX : VFXManager.VFX
{
	public enum Intensity
	{
		VeryLow,
		Low,
		High,
		VeryHigh
	};
	
	private static GameObjectPool objPool;
	private GameObject gameObject;
	private ParticleSystem particles;
	private Vector3 location;
	private CardClearIntensityTypes intensity;
	private bool playSfx;

	public PowVFX(Vector3 loc, CardClearIntensityTypes clearIntensity, bool _playSfx)
	{
		location = loc;
		intensity = clearIntensity;
		playSfx = _playSfx;
	}


	private Vector3 GetScale()
	{
		Vector3 scale = Vector3.one;

		switch (intensity)
		{
			case CardClearIntensityTypes.Low:
				scale *= 0.75f;
				break;
			case CardClearIntensityTypes.Medium:
				scale *= 1.0f;
				break;
			case CardClearIntensityTypes.High:
				scale *= 1.5f;
				break;
			case CardClearIntensityTypes.VeryHigh:
                scale *= 2.0f;
				break;
			default:
				Debug.LogError("PowFX::GetScale - Unhandled intensity type.");
				break;
		}

		// The depth scale stays 1 at every intensity, so High gives (1.5, 1.5, 1).
		scale.z = 1.0f;

		return scale;
	}


	#region VFX

	protected override void Start()
	{
		gameObject = objPool.GetFree();
		location.z = gameObject.transform.position.z;
		gameObject.transform.position = location;

		gameObject.transform.localScale = GetScale();

		particles = gameObject.GetComponentInChildren<ParticleSystem>();
		particles.Play();

		if (playSfx)
		{
			string sound = "CardClear";
			// The sound index is one less than ConsecutiveClears.
			int cardsCleared = GameManager.MultiplierManager.ConsecutiveClears - 1;
			float pitch = 1.0f;
			// An index of 1 or less plays 01, 2 to 9 plays 02 to 09, and 10 or more plays 10.
			if (cardsCleared <= 1)
			{
				sound += "01";
			}
			else if (cardsCleared >= 10)
			{
				// Pitch rises with the index up to 20, so 10 gives 1.5, 15 gives 1.75, and 20 or
				// more gives 2.
				sound += "10";

				// Pitch adjustment for 10+ clears
				pitch = Mathf.Lerp(1.0f, 2.0f, Mathf.Clamp01(cardsCleared / 20.0f));
			}
			else
			{
				sound += "0" + cardsCleared;
			}

			GameManager.SoundManager.PlaySound(sound, pitch);	
		}
	}


	protected override Results Update(float deltaTime)
	{
		return particles.isPlaying ? Results.Continue : Results.Done;
	}


	protected override void End()
	{
		particles.Stop();
		particles = null;
		objPool.Recycle(ref gameObject);
	}

	#endregion


	#region Static

	public static void LoadContentStatic()
	{
		if (objPool == null)
		{
			GameObject prefab = ReferenceManager.Prefab.Explode05;
			// The pool holds five objects under the major-effects panel, and the null check keeps
			// a second load from replacing it.
			objPool = new GameObjectPool(prefab, 5, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject);
		}
	}

	public static void UnloadContentStatic()
	{
		if (objPool != null)
		{
			objPool.ReleaseAll();
			objPool = null;
		}
	}

	#endregion
}
