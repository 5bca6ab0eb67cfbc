/*
 * Fires a high-intensity pow and a particle explosion at a card's world position, then stays as a
 * major effect for half a second before reporting Done.
 */
using UnityEngine;

using static Utility;

public class ScoreGoldVFX : VFXManager.VFX
{
	private const float TOTAL_TIME = 0.5f;

	private float time = 0;
	private Card card;

	public ScoreGoldVFX( Card _card )
	{
		card = _card;
		IsMajor = true;
	}

	protected override void Start()
	{
		time = 0;

		vfxManager.AddEffect( new PowVFX( card.WorldPosition, CardClearIntensityTypes.High, false ) );

		vfxManager.AddEffect( new GenericParticleExplosionVFX( GenericParticleExplosionVFX.Names.Dueces, card.WorldPosition ) );
	} // end Start

	protected override VFXManager.VFX.Results Update( float deltaTime )
	{
		// time is reset in Start, so a reused instance waits the full 0.5 seconds again.
		time += deltaTime;
		if ( time >= TOTAL_TIME )
		{
			return VFXManager.VFX.Results.Done;
		} // end if
		return VFXManager.VFX.Results.Continue;
	} // end Update

	protected override void End()
	{
	} // end End

} // end class ScoreGoldVFX
