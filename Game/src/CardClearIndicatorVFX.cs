/*
 * Wraps a pooled CardClearIndicator as a VFX: Start takes a free pooled object, matches the stored
 * location's z to it and activates the indicator, Update finishes once the indicator reports
 * IsDone, and End returns the object to the pool.
 */
using UnityEngine;

public class CardClearIndicatorVFX : VFXManager.VFX
{
	// -- Fields
	private static Utility.GameObjectPool objPool; // for the card clear indicator gameObject

	private GameObject gameObject;
	private CardClearIndicator clearIndicator;

	private MatchBase match;
	private Vector3 location;

	public CardClearIndicatorVFX( MatchBase clearedMatch, Vector3 location )
	{
		match = clearedMatch;
		this.location = location;
	}

	protected override void Start()
	{
		gameObject = objPool.GetFree();
		clearIndicator = gameObject.GetComponentInChildren<CardClearIndicator>();
		location.z = gameObject.transform.position.z;
		clearIndicator.Activate( match, location );
	}

	protected override Results Update( float deltaTime )
	{
		return clearIndicator.IsDone ? Results.Done : Results.Continue;
	}

	protected override void End()
	{
		objPool.Recycle( ref gameObject );
		clearIndicator = null;
	}

	// -- Static functions 

	public static void LoadContentStatic()
	{
		// The pool is static and shared by every instance, so LoadContentStatic must run before
		// any of these effects starts.
		var obj = ReferenceManager.Prefab.CardClearIndicator;

		objPool = new Utility.GameObjectPool( obj, 4, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject );
	}

	public static void UnloadContentStatic()
	{
		if ( objPool != null )
		{
			objPool.ReleaseAll();
			objPool = null;
		}
	}
}
