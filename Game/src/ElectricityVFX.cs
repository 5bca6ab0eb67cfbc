using UnityEngine;

/// <summary>
/// This is a major VFX that shows when electric bomb card is removed from the board
/// consisting of a electric animation.
/// </summary>
public class ElectricityVFX : VFXManager.VFX
{
	private GameObject gameObject;
	private SpriteAnimation animator;

	public void SetPosition( Vector3 position )
	{
		// Requires LoadContent first; the world position is converted to the effects panel's local
		// space and z flattened to the UI plane.
		position = gameObject.transform.parent.InverseTransformPoint( position );
		position.z = 0.0f;
		gameObject.transform.localPosition = position;
	}

	protected override void Start()
	{
		gameObject.SetActive( true );
		animator = gameObject.GetComponentInChildren<SpriteAnimation>();
		animator.Play( 1.0f );
	}

	protected override Results Update( float deltaTime )
	{
		return animator.IsPlaying ? Results.Continue : Results.Done;
	}

	protected override void End()
	{
		gameObject.SetActive( false );
		animator = null;
		// Position is reset so a new effect that skips SetPosition starts at the panel origin.
		gameObject.transform.localPosition = Vector3.zero;
	}

	public override void LoadContent()
	{
		var child = ReferenceManager.Prefab.Electricity;
		gameObject = NGUITools.AddChild( ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, child );
		gameObject.SetActive( false );
	}

	public override void UnloadContent()
	{
		Object.Destroy( gameObject );
		gameObject = null;
	}
}
