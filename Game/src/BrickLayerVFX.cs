using System.Linq;

/// <summary>
/// This is a major VFX that handles the hammer and the individual pieces of the brick being made.
/// </summary>
public class BrickLayerVFX : VFXManager.VFX
{
	// -- Types
	private enum Stages
	{
		Hammer,
		Explosion,
		Done
	}

	// -- Fields
	private HammerVFX hammerVFX;
	private GenericParticleExplosionVFX explodeVFX;

	private Card targetCard;

	private Stages stage;

	public BrickLayerVFX()
	{
		// Major effects are flagged so the manager can treat them differently from minor ones; the
		// flag is fixed at construction.
		IsMajor = true;
	}

	// Takes the target card that will be changed
	public void SetCard( Card card )
	{
		targetCard = card;
		// Requires LoadContent to have run first, since hammerVFX is only created there.
		hammerVFX.SetLocation( card.WorldPosition );
	}

	protected override void Start()
	{
		ShouldPlay = true;
		stage = Stages.Hammer;
		vfxManager.AddEffect( hammerVFX );
		// The explosion is built here rather than in SetCard, so SetCard must be called before
		// Start or targetCard is null.
		explodeVFX = new GenericParticleExplosionVFX( GenericParticleExplosionVFX.Names.Suits, targetCard.WorldPosition );
	}

	private void CreateBrick()
	{
		// Takes the first special card whose value is 46; if the special deck holds none, the
		// target card is left unchanged.
		var brickCard = cardManager.SpecialDeck.FirstOrDefault( c => ( c.Type == CardType.SpecialCard && c.CardValue == 46 ) );

		if ( brickCard != null )
		{
			// Selection is cancelled first so the touch manager never keeps a reference to a card
			// that is about to be replaced.
			if ( GameManager.TouchManager.IsCardSelected( targetCard ) )
			{
				GameManager.TouchManager.CancelSelection();
			}

			// Remove the brick card from the deck and replace the active target card with it.
			cardManager.SpecialDeck.Remove( brickCard );
			cardManager.ReplaceActiveCard( targetCard, brickCard, false );
			// Matches are recomputed because the brick changes what the board can clear.
			cardManager.UpdateMatches( true );

			brickCard.WiggleComponent.Activate();
		}
	}

	protected override Results Update( float deltaTime )
	{
		switch ( stage )
		{
			case Stages.Hammer:
			{
				if ( !hammerVFX.IsQueuedOrActive )
				{
					stage = Stages.Explosion;
					// The brick swap happens only after the hammer finishes, so the card changes
					// under the explosion rather than before the hammer lands.
					CreateBrick();
					vfxManager.AddEffect( explodeVFX );
				}
				break;
			}

			case Stages.Explosion:
			{
				if ( !explodeVFX.IsQueuedOrActive )
				{
					stage = Stages.Done;
				}
				break;
			}

			case Stages.Done:
			{
				return Results.Done;
			}
		}

		return Results.Continue;
	}

	protected override void End()
	{
		explodeVFX = null;
	}

	public override void LoadContent()
	{
		hammerVFX = new HammerVFX();
		( hammerVFX as VFXManager.IVFXResource ).LoadContent();
	}

	public override void UnloadContent()
	{
		if ( hammerVFX != null )
		{
			(hammerVFX as VFXManager.IVFXResource).UnloadContent();
			hammerVFX = null;
		}
	}
}
