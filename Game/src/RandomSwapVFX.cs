using UnityEngine;

/// <summary>
/// Swaps two cards on the board and waits until neither is still swapping.
/// </summary>
public class RandomSwapVFX : VFXManager.VFX
{
	private Card[] cards;

	public RandomSwapVFX( Card card1, Card card2 )
	{
		cards = new Card[2] { card1, card2 };
		IsMajor = true;
	} // end constructor

	protected override void Start()
	{
		// 5f is passed as the swap's speed or time value to SwapEntities.
		board.SwapEntities( cards[0], cards[1], 5f );
	} // end Start

	protected override VFXManager.VFX.Results Update( float deltaTime )
	{
		for ( int i = 0; i < cards.Length; i++ )
		{
			if ( cards[i].IsSwapping )
			{
				return VFXManager.VFX.Results.Continue;
			} // end if
		} // end for

		return VFXManager.VFX.Results.Done;
	} // end Update

	protected override void End()
	{

	} // end End
} // end class RandomSwapVFX
