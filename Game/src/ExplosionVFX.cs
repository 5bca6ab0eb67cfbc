/*
 * Plays a pooled particle burst at a given position, using a prefab picked by card-clear intensity
 * or, for a hot-hand match, a separate hot-hand prefab. The static pools are built once by
 * LoadContentStatic and must exist before any instance's Start runs, and UnloadContentStatic
 * releases them. Each instance takes a free object in Start, reports Done once its particle system
 * stops playing, and recycles the object in End. isHotHand picks the pool in both Start and End,
 * so the object goes back to the pool it came from.
 */
using UnityEngine;
using static Utility;

public class ExplosionVFX : VFXManager.VFX
{
	/// <summary>
	/// Each pool sits at the integer value of its intensity, and the hot-hand pool sits at
	/// HOTHAND's value.
	/// </summary>
	private static GameObjectPool[] objPool;
	private GameObject gameObject;
	private ParticleSystem particleSystem;
	private Vector3 location;
	private CardClearIntensityTypes intensity;
	private bool isHotHand;

	public ExplosionVFX(Vector3 loc, CardClearIntensityTypes clearIntensity, bool HotHandMatch = false)
	{
		this.location = loc;
		this.intensity = clearIntensity;
		this.isHotHand = HotHandMatch;
	}


	protected override void Start()
	{
        if (!this.isHotHand)
        {
            this.gameObject = objPool[(int)this.intensity].GetFree();
        }
        else
        {
            this.gameObject = objPool[(int)CardClearIntensityTypes.HOTHAND].GetFree();
        }
		// Only x and y are moved and the pooled object keeps its own depth, so loc (3, 4, 0) on an
		// object at z -5 ends at (3, 4, -5).
		this.location.z = this.gameObject.transform.position.z;
		this.gameObject.transform.position = this.location;
		
		particleSystem = this.gameObject.GetComponentInChildren<ParticleSystem>();
		particleSystem.Play();
	}


	protected override Results Update(float deltaTime)
	{
		// The effect lasts exactly as long as the particle system plays, and End runs after that.
		return this.particleSystem.isPlaying ? Results.Continue : Results.Done;
	}


	protected override void End()
	{
		particleSystem.Stop();
        if (!this.isHotHand)
        {
            objPool[(int)this.intensity].Recycle(ref this.gameObject);
        }
        else
        {
            objPool[(int)CardClearIntensityTypes.HOTHAND].Recycle(ref this.gameObject);
        }
		particleSystem = null;
	}


	public static void LoadContentStatic()
	{
		// The array is sized HOTHAND + 1, so HOTHAND's integer value is the last valid index.
		objPool = new GameObjectPool[(int)CardClearIntensityTypes.HOTHAND + 1];

        for (CardClearIntensityTypes i = CardClearIntensityTypes.Low; i <= CardClearIntensityTypes.VeryHigh; i++)
		{
			GameObject prefab = null;
			switch (i)
			{
				case CardClearIntensityTypes.Low:
					prefab = ReferenceManager.Prefab.StarExplosion_Light;
					break;
				case CardClearIntensityTypes.Medium:
					prefab = ReferenceManager.Prefab.StarExplosion_LightMedium;
					break;
				case CardClearIntensityTypes.High:
					prefab = ReferenceManager.Prefab.StarExplosion_Medium;
					break;
				case CardClearIntensityTypes.VeryHigh:
					prefab = ReferenceManager.Prefab.StarExplosion_Large;
					break;
				default:
					Debug.LogError("ExplosionVFX::LoadContentStatic - Unhandled intensity type.");
					break;
			}
			// Each intensity pool is created with two objects, parented under the major-effects
			// panel.
			objPool[(int)i] = new GameObjectPool(prefab, 2, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject);
		}

        objPool[(int)CardClearIntensityTypes.HOTHAND] = new GameObjectPool(ReferenceManager.Prefab.Hothand_Clear_Particles, 1, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject);
		// A slot that is still null here was never filled, and it is logged by its enum name.
		for (int j = 0; j < objPool.Length; j++)
		{
			if (objPool[j] == null)
			{
                Debug.LogWarning("ExplosionVFX::LoadContentStatic - Wasn't able to load all resources: " + (CardClearIntensityTypes)j);
			}
		}
	}

	public static void UnloadContentStatic()
	{
		if (objPool != null)
		{
			for (int i = 0; i < objPool.Length; i++)
			{
				// Each pool releases its objects before its reference is dropped, so a later
				// LoadContentStatic starts from new pools.
				objPool[i].ReleaseAll();
				objPool[i] = null;
			}
			objPool = null;
		}
	}
}
