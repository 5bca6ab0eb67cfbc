/*
 * Plays a sparkle explosion prefab at a given world position. LoadContent creates, places and
 * hides it; Start shows it and plays each particle system found under it; End stops them and hides
 * it again.
 */
using UnityEngine;

public class SparkVFX : VFXManager.VFX
{
	private GameObject gameObject;
	private ParticleSystem[] particleSystems;
	private Vector3 location;

	public SparkVFX( Vector3 location )
	{
		this.location = location;
	} // end constructor

	protected override void Start()
	{
		gameObject.SetActive( true );

		for ( int i = 0; i < particleSystems.Length; ++i )
		{
			particleSystems[i].Play();
		} // end for
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		// Only the first particle system is checked, so the effect ends when that one stops, even
		// if others are still playing.
		return particleSystems[ 0 ].isPlaying ? VFXManager.VFX.Results.Continue : VFXManager.VFX.Results.Done;
	}

	protected override void End()
	{
		for ( int i = 0; i < particleSystems.Length; ++i )
		{
			particleSystems[ i ].Stop();
		} // end for

		gameObject.SetActive( false );
	} // end End

	public override void LoadContent()
	{
		GameObject parentObject = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject prefab = ReferenceManager.Prefab.MultiplierDoubler_SparkleExplosion;

		gameObject = NGUITools.AddChild( parentObject, prefab );
		SetPosition( location );

		particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		gameObject.SetActive( false );
	} // end LoadContent

	public override void UnloadContent()
	{
		Object.Destroy( gameObject );
		gameObject = null;
		particleSystems = null;
	} // end UnloadContent

	public void SetPosition( Vector3 newPosition )
	{
		Vector3 position = newPosition;
		// The prefab's own z is kept, so only x and y come from the given position. SetPosition
		// needs gameObject, so it works only after LoadContent.
		position.z = gameObject.transform.position.z;
		gameObject.transform.position = position;
	} // end SetPosition
} // end class SparkVFX
