/*
 * Plays the clear effect for a powerup card: a wiggle on the card, a pow burst and particle
 * explosion at its world position, and a title popup for the powerup's type. The title popup is
 * built in LoadContent, so LoadContent must run before Start queues it. The popup's
 * end-of-animation callback, OnAnimEnd, is what lets this effect report Done.
 */
using UnityEngine;

public class PowerupClearVFX : VFXManager.VFX
{
	private Card card;
	private Powerup powerup;
	private System.Action onTitleCenteredCB;
	private bool isDone = false;

	private GenericParticleExplosionVFX.Names explodeParticles;

	private PowerupTitlePopupVFX titleVFX;


	// Constructor.
	public PowerupClearVFX( Powerup powerup, Card card, GenericParticleExplosionVFX.Names particles, bool asMajor = false, System.Action onTitleCenteredCB = null  )
	{
		this.card = card;
		this.powerup = powerup;
		this.onTitleCenteredCB = onTitleCenteredCB;

		this.explodeParticles = particles;

		IsMajor = asMajor;
	} // end constructor

	protected override void Start()
	{
		card.PlayWiggleAnimation();

		vfxManager.AddEffect( new PowVFX( card.WorldPosition, CardClearIntensityTypes.High, false ) );
		vfxManager.AddEffect( new GenericParticleExplosionVFX( explodeParticles, card.WorldPosition ) );
		vfxManager.AddEffect( titleVFX );
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		return isDone ? VFXManager.VFX.Results.Done : VFXManager.VFX.Results.Continue;
	}

	protected override void End()
	{
		// This is reached only when this effect ends before the title's animation-end callback has
		// fired, and the title effect is then ended with it.
		if ( !isDone )
		{
			vfxManager.EndVFX( titleVFX );
		} // end if
	} // end End

	public override void LoadContent()
	{
		titleVFX = new PowerupTitlePopupVFX( powerup.Type, false, onTitleCenteredCB, OnAnimEnd );
		titleVFX.LoadContent();
	} // end LoadContent

	public override void UnloadContent()
	{
		titleVFX.UnloadContent();
		titleVFX = null;
	} // end UnloadContent

	private void OnAnimEnd()
	{
		isDone = true;
	} // end OnAnimEnd
} // end class PowerupClearVFX
