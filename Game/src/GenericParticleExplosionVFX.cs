/*
 * Plays one shared particle-explosion prefab at a position, swapping the renderer's material to
 * give each value of Names its own look. LoadContentStatic builds the name-to-material map and the
 * pool, and it must run before any Start. UnloadContentStatic clears both. Each instance borrows a
 * pooled object in Start, reports Done once its particles stop, and recycles the object in End.
 */
using System.Collections.Generic;
using UnityEngine;
using static Utility;

public class GenericParticleExplosionVFX : VFXManager.VFX
{
	public enum Names
	{
		Stars,
		Coins,
		Clocks,
		Suits,
		Dueces,
		Ice,
		Thunder,
		Chains,
		Keys
	};

	private static GameObjectPool objectPool;
	private static Dictionary<Names, Material> nameMaterialMap;

	private Names name;
	private Vector3 location;
	private GameObject gameObject;
	private ParticleSystem particleSystem;


	public GenericParticleExplosionVFX(Names nm, Vector3 loc)
	{
		this.name = nm;
		this.location = loc;
	}


	#region VFX

	protected override void Start()
	{
		gameObject = objectPool.GetFree();
		gameObject.transform.position = location;

		particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
		// Setting the material on every start is what lets one pooled prefab serve every name, and
		// every Names value has an entry in the map.
		particleSystem.renderer.material = nameMaterialMap[name];
		particleSystem.Play();
	}

	protected override Results Update(float deltaTime)
	{
		return particleSystem.isPlaying ? Results.Continue : Results.Done;
	}

	protected override void End()
	{
		particleSystem.Stop();
		particleSystem = null;
		objectPool.Recycle(ref gameObject);
	}

	#endregion


	#region Static

	public static void LoadContentStatic()
	{
		nameMaterialMap = new Dictionary<Names, Material>
		{
			{ Names.Stars,   ReferenceManager.Material.StarColors },
			{ Names.Coins,   ReferenceManager.Material.Particles_GoldChip },
			{ Names.Clocks,  ReferenceManager.Material.Particles_ClockParts },
			{ Names.Suits,	 ReferenceManager.Material.SuitDestroyer },
			{ Names.Dueces,	 ReferenceManager.Material.Particles_DeucesWild },
			{ Names.Ice,	 ReferenceManager.Material.IceCrystals },
			{ Names.Chains,  ReferenceManager.Material.BrokenChains },
			{ Names.Thunder, ReferenceManager.Material.Particles_LightningBoltSymbol },
			{ Names.Keys,	 ReferenceManager.Material.KeyParticles },
		};

		// This check only logs missing materials, and the map keeps the null entry that Start
		// would then assign.
		foreach(Names n in nameMaterialMap.Keys)
		{
			if(nameMaterialMap[n] == null)
			{
				Debug.LogError("GenericParticleExplosionVFX::LoadContentStatic - Material error: " + n);
			}
		}

		GameObject particleExplosion = ReferenceManager.Prefab.StarExplosion_Medium; 
		// The pool is created with a count of two, under the major-effects panel.
		objectPool = new GameObjectPool(particleExplosion, 2, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject);
	}

	public static void UnloadContentStatic()
	{
		nameMaterialMap = null;
		objectPool.ReleaseAll();
		objectPool = null;
	}

	#endregion
}
