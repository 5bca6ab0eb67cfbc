/*
 * Shows a single hammer sprite animation at a set position and finishes when the animation stops.
 * LoadContent creates the object under the major-effects panel and hides it. SetLocation should be
 * called before each Start, and End stops and hides the object for reuse.
 */
using System;
using UnityEngine;
using static Utility;

public class HammerVFX : VFXManager.VFX
{
	private GameObject gameObject;
	private SpriteAnimation animator;

	private Vector3 location;

	public void SetLocation(Vector3 loc)
	{
		location = loc;
	}


	#region VFX

	protected override void Start()
	{
		gameObject.SetActive(true);
		// Only x and y come from the location, and the object keeps its own z.
		gameObject.transform.position = new Vector3(location.x, location.y, gameObject.transform.position.z);
		animator.Play(1.0f);
	}

	protected override Results Update(float deltaTime)
	{
		return animator.IsPlaying ? Results.Continue : Results.Done;
	}

	protected override void End()
	{
		animator.Stop();
		gameObject.SetActive(false);
	}

	public override void LoadContent()
	{
		GameObject go = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject prefab = ReferenceManager.Prefab.SuitDestroyer_Hammer;
		gameObject = NGUITools.AddChild(go, prefab);

		animator = gameObject.GetComponentInChildren<SpriteAnimation>();
		gameObject.SetActive(false);
	}

	public override void UnloadContent()
	{
		UnityEngine.Object.Destroy(gameObject);
		gameObject = null;
		animator = null;
	}

	#endregion
}
