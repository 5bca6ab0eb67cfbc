/*
 * Runs the deuces wild spinner: LoadContent instantiates it hidden and collects its card scripts,
 * Start shows it and starts each card's coroutine with the shared timings plus a sound coroutine,
 * and Update finishes once every card reports IsDone. End sets EarlyEscape on each card so its
 * loops stop, then hides the spinner.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Non-Major VFX that shows the 4 suits that can be transformed.
/// </summary>
public class DeucesWildVFX : VFXManager.VFX
{
	#region Constants
	private const float DELAY_TIME = 2.0f;
	/// <summary>
	/// With these values each card shows a new face every 1.5 / 15 = 0.1 seconds and blinks every
	/// 1.0 / 6, about 0.17 seconds.
	/// </summary>
	private const float TOTAL_SPIN_TIME = 1.5f;
	private const float END_TIME = 1.0f;
	private const int NUM_CARDS_TO_CYCLE = 15;
	private const int NUM_BLINKS = 6;
	#endregion

	#region Fields
	private GameObject gameObject;
	private DeucesWildCardScript[] cardScripts;
	#endregion

	#region Constructor
	public DeucesWildVFX()
	{
		IsMajor = true;
	}
	#endregion

	#region BaseVFX overrides
	protected override void Start()
	{
		gameObject.SetActive( true );
		for ( var i = 0; i < cardScripts.Length; i++ )
		{
			cardScripts[ i ].Activate( DELAY_TIME, TOTAL_SPIN_TIME, END_TIME, NUM_CARDS_TO_CYCLE, NUM_BLINKS );
		}
		CoroutineRunner.RunCoroutine( SoundEffectCoroutine() );
	}

	protected override Results Update( float deltaTime )
	{
		if ( !gameObject.activeSelf ) return Results.Continue;

		for ( var i = 0; i < cardScripts.Length; ++i )
		{
			if ( !cardScripts[ i ].IsDone )
			{
				return Results.Continue;
			}
		}

		return Results.Done;
	}

	protected override void End()
	{
		for ( var i = 0; i < cardScripts.Length; i++ )
		{
			cardScripts[ i ].EarlyEscape = true;
		}
		gameObject.SetActive( false );
	}
	#endregion

	#region VFX IVFXResource
	public override void LoadContent()
	{
		var parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;

		var child = ReferenceManager.Prefab.DeucesWild_Spinner;
		gameObject = NGUITools.AddChild( parent, child );
		cardScripts = gameObject.GetComponentsInChildren<DeucesWildCardScript>();
		gameObject.SetActive( false );
	}

	public override void UnloadContent()
	{
		Object.Destroy( gameObject );
		gameObject = null;
		cardScripts = null;
	}
	#endregion

	#region Coroutine
	private IEnumerator SoundEffectCoroutine()
	{
		// Waits the same DELAY_TIME the cards wait, so the sound plays as they appear, and skips
		// it if the effect is no longer active by then.
		yield return new WaitForSeconds( DELAY_TIME );

		if ( IsActive )
		{
			GameManager.SoundManager.PlaySound( "DeucesWild", 1.0f );
		}
	}
	#endregion
}
