using UnityEngine;

using static Utility;

/// <summary>
/// Each frame updates a special card's connector arrows toward neighbouring cards; never finishes
/// on its own.
/// </summary>
public class SpecialCardConnectorsVFX : VFXManager.VFX {
	private Card card;
	private SpecialCardConnectorScript connector;

	public SpecialCardConnectorsVFX( Card _card )
	{
		card = _card;
		connector = card.UnityObject.GetComponent<SpecialCardConnectorScript>();
		if ( connector == null )
		{
			Debug.LogError( "SpecialCardConnectorsVFX::SpecialCardConnectorsVFX - No script attached to the card." );
		} // end if
	} // end constructor

	/// <summary>
	/// True only for an occupied position holding neither a powerup nor a special card.
	/// </summary>
	private bool CheckAdjacentPosition( Vector2 pos )
	{
		if ( GameManager.GameBoard.IsCardAtPosition( pos ) )
		{
			Card aCard = GameManager.GameBoard.BoardEntities[ pos ];
			if ( aCard.Type != CardType.PowerupCard && aCard.Type != CardType.SpecialCard )
			{
				return true;
			} // end if
		} // end if
		return false;
	} // end CheckAdjacentPosition

	private void CheckAdjacent()
	{
		// Cards face down, being dealt or falling show no arrows.
		if ( card.FaceDown || card.CheckFlag( CardFlags.BeingDealt ) || card.CheckFlag( CardFlags.FallingIntoPlace ) )
		{
			connector.Init();
			return;
		} // end if

		if ( CheckAdjacentPosition( card.Position - Vector2.right ) )
		{
			connector.Left = true;
		} // end if
		else
		{
			connector.Left = false;
		} // end else

		if ( CheckAdjacentPosition( card.Position + Vector2.right ) )
		{
			connector.Right = true;
		} // end if
		else
		{
			connector.Right = false;
		} // end else

		if ( CheckAdjacentPosition( card.Position + Vector2.up ) )
		{
			connector.Up = true;
		} // end if
		else
		{
			connector.Up = false;
		} // end else

		// Down is Position minus up, so board y grows upward.
		if ( CheckAdjacentPosition( card.Position - Vector2.up ) )
		{
			connector.Down = true;
		} // end if
		else
		{
			connector.Down = false;
		} // end else
	} // end CheckAdjacent

	public void TurnAllOff()
	{
		connector.Init();
	} // end TurnAllOff

	protected override void Start()
	{
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		CheckAdjacent();

		return VFXManager.VFX.Results.Continue;
	}

	protected override void End()
	{
		connector.Init();
	} // end End
} // end class SpecialCardConnectorsVFX
