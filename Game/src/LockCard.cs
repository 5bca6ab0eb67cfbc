/*
 * Special card that shows a lock symbol toward each orthogonal neighbor that is an ordinary card
 * while it sits face up on the board. Placement subscribes it to CardManager.BoardUpdated. That
 * handler adds the card to Manager.ActiveLockCards and refreshes the symbols, or clears them when
 * the card is face down or off the board. The four symbol objects are made once in the constructor
 * and only shown or hidden afterwards. Activation plays the chain clear animation and stops
 * listening for board updates.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LockCard : Card
{
	private const float Distance = 114;

	private SpecialCardConnectorsVFX connectVFX;
	private GameObject[] lockSymbols;
	/// <summary>
	/// Index i in this array, lockSymbols and adjacentCards refers to the same direction: negative
	/// x, positive x, positive y, negative y, matching the symbol offsets set in the constructor.
	/// </summary>
	private Vector2[] adjacentPositions = { -Vector2.right, Vector2.right, Vector2.up, -Vector2.up };
	private Card[] adjacentCards = new Card[4];
	private bool isActive;

	private bool hasBeenActivated;

	public LockCard(CardManager manager) : base(43, manager)
	{
		Type = CardType.SpecialCard;

		connectVFX = new SpecialCardConnectorsVFX(this);

		GameObject lockSymbolPrefab = ReferenceManager.Prefab.LockSymbol;
		lockSymbols = new GameObject[4];
		lockSymbols[0] = CreateLockSymbol(lockSymbolPrefab, -Distance, 0);
		lockSymbols[1] = CreateLockSymbol(lockSymbolPrefab, Distance, 0);
		lockSymbols[2] = CreateLockSymbol(lockSymbolPrefab, 0, Distance);
		lockSymbols[3] = CreateLockSymbol(lockSymbolPrefab, 0, -Distance);
	}

	public override string DisplayText { get { return "LockCard"; } }

	protected override void HandleInit()
	{
		cardSprite.spriteName = "Card_Special_Lock";

		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		
		UnityObject.name = "LockCard";
		
		TemporaryMultiplier = 1;
	}

	protected override void PlacedOnBoard()
	{
		this.hasBeenActivated = false;
		CardManager.BoardUpdated += BoardUpdatedHandler;
		GameManager.VFXManager.AddEffect(connectVFX);
	}
	
	protected override void RemovedFromBoard()
	{
		CardManager.BoardUpdated -= BoardUpdatedHandler;
		GameManager.VFXManager.EndVFX(connectVFX);
		ClearLocks();
	}

	protected override void TurnedFaceDown()
	{
		ClearLocks();
		connectVFX.TurnAllOff();
		isActive = false;
	}

	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		if (!isActivationSuspended && !hasBeenActivated)
		{
			hasBeenActivated = true;
			
			SpecialCardTriggered();

			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Chains);
			GameManager.SoundManager.PlaySound("Lock");
			// Later board updates no longer reset the locks for this card.
			CardManager.BoardUpdated -= BoardUpdatedHandler;
		}
	}

	private GameObject CreateLockSymbol(GameObject prefab, float dx, float dy)
	{
		var obj = NGUITools.AddChild(UnityObject, prefab);
		obj.transform.localPosition = new Vector3(dx, dy, 0);
		obj.SetActive(false);

		return obj;
	}

	private void SetLocks()
	{
		Manager.ActiveLockCards.Add(this);
		UpdateLocks();
	}

	private void ClearLocks()
	{
		for (int i = 0; i < lockSymbols.Length; ++i)
		{
			lockSymbols[i].SetActive(false);
			if (adjacentCards[i] != null)
			{
				adjacentCards[i] = null;
			}
		}

		// Reached on removal and when turned face down, so the card also leaves the manager's
		// active lock list.
		Manager.ActiveLockCards.Remove(this);
	}

	private void UpdateLocks()
	{
		for (int i = 0; i < adjacentPositions.Length; ++i)
		{
			Card card;

			if (Board.IsCardAtPosition(Position + adjacentPositions[i]))
			{
				card = Board.BoardEntities[Position + adjacentPositions[i]];

				// Powerup and special neighbors stay unlocked, and an empty or off-board neighbor
				// leaves that slot null.
				if (card.Type == CardType.PowerupCard || card.Type == CardType.SpecialCard)
				{
					card = null;
				}
			}
			else
			{
				card = null;
			}

			lockSymbols[i].SetActive(card != null);
			adjacentCards[i] = card;
		}
	}

	#region Event Handlers

	public void BoardUpdatedHandler()
	{
		if (FaceDown || !Board.IsPositionOnBoard(Position.x, Position.y))
		{
			if (isActive)
			{
				ClearLocks();
			}
		}
		else
		{
			if (isActive)
			{
				UpdateLocks();
			}
			else if (FaceDown)
			{
				ClearLocks();
			}
			else
			{
				SetLocks();	
			}
		}
	}

	#endregion
}
