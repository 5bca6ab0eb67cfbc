/*
 * Flips a group of cards face down or face up and finishes once none of them is still animating
 * its flip.
 */
using UnityEngine;

public class CardFlipVFX : VFXManager.VFX
{
	private Card[] cards;
	private bool flipFacedown;

	public CardFlipVFX( Card[] cards, bool flipFacedown )
	{
		this.cards = cards;
		this.flipFacedown = flipFacedown;
		IsMajor = true;
	}

	protected override void Start()
	{
		for ( int i = 0; i < cards.Length; ++i )
		{
			// If a card being flipped is the selected one, the current touch selection is
			// cancelled before its flip starts.
			if ( GameManager.TouchManager.IsCardSelected( cards[ i ] ) )
			{
				GameManager.TouchManager.CancelSelection();
			}

			if ( flipFacedown )
			{
				cards[ i ].TurnCardFaceDown( true );
			}
			else
			{
				cards[ i ].TurnCardFaceUp( true );
			}
		}
	}

	protected override Results Update( float deltaTime )
	{
		for ( int i = 0; i < cards.Length; ++i )
		{
			// Look for any cards currently animating and don't return Done until none are left
			if ( cards[ i ].IsFlipAnimating == true )
			{
				return Results.Continue;
			}
		}

		return Results.Done;
	}

	protected override void End()
	{
	}
}
