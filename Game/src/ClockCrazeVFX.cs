/*
 * Plays a pair of animated effects, one on the left and one on the right. LoadContent instantiates
 * both prefabs hidden under the major effects panel and gathers every Animation in them; Start
 * shows both and plays each animation, Update keeps running until none is playing, and End stops
 * them and hides both objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a major VFX that shows when the clock craze power up is activated. Consists of a two
/// separate particle effects that move asymetrically
/// </summary>
public class ClockCrazeVFX : VFXManager.VFX
{
	private GameObject leftObject;
	private GameObject rightObject;
	/// <summary>
	/// Filled by LoadContent and emptied by UnloadContent; loading twice without unloading would
	/// add each animation twice.
	/// </summary>
	private List<Animation> animators = new List<Animation>();

	public ClockCrazeVFX()
	{
		IsMajor = true;
	}

	protected override void Start()
	{
		leftObject.SetActive( true );
		rightObject.SetActive( true );
		foreach ( var animation in animators )
		{
			animation.Play();
		}
	}

	protected override Results Update( float deltaTime )
	{
		// An empty list counts as done at once.
		bool done = true;
		for ( int i = 0; i < animators.Count; ++i )
		{
			if ( animators[ i ].isPlaying )
			{
				done = false;
				break;
			}
		}
		return done ? Results.Done : Results.Continue;
	}

	protected override void End()
	{
		foreach ( var animation in animators )
		{
			animation.Stop();
		}
		leftObject.SetActive( false );
		rightObject.SetActive( false );
	}

	public override void LoadContent()
	{
		var parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;

		var child = ReferenceManager.Prefab.ClockCraze_Left;
		leftObject = NGUITools.AddChild( parent, child );
		animators.AddRange( leftObject.GetComponentsInChildren<Animation>() );
		leftObject.SetActive( false );

		child = ReferenceManager.Prefab.ClockCraze_Right;
		rightObject = NGUITools.AddChild( parent, child );
		animators.AddRange( rightObject.GetComponentsInChildren<Animation>() );
		rightObject.SetActive( false );
	}

	public override void UnloadContent()
	{
		Object.Destroy( leftObject );
		leftObject = null;

		Object.Destroy( rightObject );
		rightObject = null;

		animators.Clear();
	}
}
