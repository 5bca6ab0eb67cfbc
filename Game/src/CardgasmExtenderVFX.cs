using UnityEngine;

/// <summary>
/// This is a major VFX shown when a player is close to completing a cardgasm. Will
/// fire particles at the score board to indicate that they are close.
/// </summary>
public class CardgasmExtenderVFX : VFXManager.VFX
{
	private GameObject extender;
	private GameObject intake;
	private GameObject expel;

	private CardgasmExtenderScript extenderScript;
	private ParticleSystem intakeParticles;
	private ParticleSystem expelParticles;

	private System.Action animationCallback;

	public CardgasmExtenderVFX( System.Action animCB = null )
	{
		animationCallback = animCB;
		IsMajor = true;
	}

	protected override void Start()
	{
		// Converts the meter's world position into the effects panel's local space; z is zeroed to stay
		// on the UI plane.
		var position = extender.transform.parent.InverseTransformPoint( UIManager.MultiplierMeterLocation );
		position.z = 0;

		extender.transform.localPosition = position;
		intake.transform.localPosition = position;
		expel.transform.localPosition = position;

		extender.SetActive( true );
		// The expel burst is tied to the animation token, so it starts partway through the
		// animation rather than at Start.
		extenderScript.Initialize( AnimationTokenCallback );
		extenderScript.animator.Play( 1f );

		intake.SetActive( true );
		intakeParticles.Play();
	}

	private void AnimationTokenCallback()
	{
		expel.SetActive( true ); 
		expelParticles.Play();

		// Make another callback to notify if we should dispense the swap drop token.
		if ( animationCallback != null )
		{
			// The caller's callback runs only when one was supplied.
			animationCallback();
		}
	}

	protected override Results Update( float deltaTime )
	{
		// Runs until the animation and both particle systems have stopped, so the trailing
		// particles are not cut off.
		bool active = extenderScript.animator.IsPlaying || intakeParticles.isPlaying || expelParticles.isPlaying;
		return active ? Results.Continue : Results.Done;
	}

	protected override void End()
	{
		extenderScript.animator.Stop();
		extender.SetActive( false );
		intakeParticles.Stop();
		intake.SetActive( false );
		expelParticles.Stop();
		expel.SetActive( false );
	}

	public override void LoadContent()
	{
		var parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;

		var child = ReferenceManager.Prefab.FinalDrawExtender_Extender;
		// The intake and expel prefabs come from fields on the extender script, so the extender
		// must be created first.
		extender = NGUITools.AddChild( parent, child );
		extenderScript = extender.GetComponentInChildren<CardgasmExtenderScript>();
		extender.SetActive( false );

		child = extenderScript.intake;
		intake = NGUITools.AddChild( parent, child );
		intakeParticles = intake.GetComponentInChildren<ParticleSystem>();
		intake.SetActive( false );

		child = extenderScript.expel;
		expel = NGUITools.AddChild( parent, child );
		expelParticles = expel.GetComponentInChildren<ParticleSystem>();
		expel.SetActive( false );
	}

	public override void UnloadContent()
	{
		Object.Destroy( extender );
		extender = null;
		extenderScript = null;

		Object.Destroy( intake );
		intake = null;
		intakeParticles = null;

		Object.Destroy( expel );
		expel = null;
		expelParticles = null;

		animationCallback = null;
	}
}
