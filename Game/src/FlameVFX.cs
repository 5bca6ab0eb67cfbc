using UnityEngine;
using static Utility;

/// <summary>
/// Attaches a pooled flame to a card until the manager ends it; Update never reports Done by
/// itself.
/// </summary>
public class FlameVFX : VFXManager.VFX
{
	private static GameObjectPool objPool;
	private const float zOffset = -0.5f;

	private Card card;
	private GameObject gameObject;


	public FlameVFX(Card theCard)
	{
		card = theCard;
	}


	#region Overrides

	protected override void Start()
	{
		// A second Start before End is only logged and does not take another pooled object.
		if (gameObject == null && card != null)
		{
			gameObject = objPool.GetFree();
			
			// Parent it to the card so any movements keep it in place.
			gameObject.transform.parent = card.UnityObject.transform;
			// The negative z places the flame in front of the card face.
			gameObject.transform.localPosition = zOffset * Vector3.forward;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			
			ParticleSystem particle;
			particle = gameObject.GetComponentInChildren<ParticleSystem>();
			// Clear drops particles left over from the object's previous use in the pool.
			particle.Clear();
			particle.Play();

			GameManager.SoundManager.PlaySound("CardIgnition");
            GameManager.SoundManager.PlaySound("CardOnFire");
		}
		else
		{
			Debug.LogError("FlameVFX::Start - Start called twice before end called.");
		}
	}

	protected override Results Update(float deltaTime)
	{
		return Results.Continue;
	}

	protected override void End()
	{
		if (gameObject != null)
		{
			// The card being parent to this VFX will destroy it when cleaned up. We don't want that so we need to un-parent it first.
			gameObject.transform.parent = null;
			objPool.Recycle(ref gameObject);
		}
		else
		{
			Debug.LogWarning("FlameVFX::Start - End called before start.");
		}
	}

	public override void LoadContent()
	{
		// The pool is static, so only the first instance to load creates it; one unload releases
		// it for every instance.
		if (objPool == null)
		{
			GameObject prefab = ReferenceManager.Prefab.OnFire;
			objPool = new GameObjectPool(prefab, 10);
		}
	}

	public override void UnloadContent()
	{
		if (objPool != null)
		{
			objPool.ReleaseAll();
			objPool = null;
		}
	}

	#endregion
}
