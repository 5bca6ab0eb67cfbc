/*
 * Obstacle card that is flagged unmovable, unclearable and static on placement. Activation never
 * clears it; it only wiggles and raises the static BrickPickupTriggered event.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BrickCard : Card
{
	public static event Action BrickPickupTriggered;

	public BrickCard(CardManager manager) : base(46, manager)
	{
		Type = CardType.SpecialCard;
	}

	protected override void HandleInit()
	{
		cardSprite.spriteName = "Brick";
		// This makes sure the aspect ratio of this single cell being displayed matches the art.
		cardSprite.MakePixelPerfect();

		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;

		UnityObject.name = "BrickCard";

		TemporaryMultiplier = 1;
	}

	public override string DisplayText { get { return "BrickCard"; } }

	protected override void PlacedOnBoard()
	{
		AddFlag(CardFlags.Unmovable);
		AddFlag(CardFlags.Unclearable);
		AddFlag(CardFlags.Static);
	}

	protected override void RemovedFromBoard()
	{
	}

	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		// Gated on the wiggle not already playing, so repeated activations during one wiggle raise
		// the event only once.
		if (!isActivationSuspended && !WiggleComponent.enabled)
		{
			PlayWiggleAnimation();
			if (BrickPickupTriggered != null)
				BrickPickupTriggered();
		}
	}
}
