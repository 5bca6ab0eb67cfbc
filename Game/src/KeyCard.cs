/*
 * Special card that, once per placement, raises the static KeyPickupTriggered event and plays the
 * star clear animation when activated. It creates no match connectors and loads no content of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class KeyCard : Card
{
	public static event Action KeyPickupTriggered;

	private bool hasBeenActivated;
	
	public KeyCard(CardManager manager)
		: base(45, manager)
	{
		Type = CardType.SpecialCard;
	}


	protected override void HandleInit()
	{
		cardSprite.spriteName = "Key";
		cardSprite.MakePixelPerfect();

		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		
		UnityObject.name = "KeyCard";
		
		TemporaryMultiplier = 1;
	}
	
	public override string DisplayText { get { return "KeyCard"; } }
	
	protected override void PlacedOnBoard()
	{
		hasBeenActivated = false;
	}

	protected override void RemovedFromBoard()
	{
	}

	protected override void LoadContentPrivate()
	{
	}
	
	
	protected override void UnloadContentPrivate()
	{
	}
	
	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		if (!isActivationSuspended && !hasBeenActivated)
		{
			hasBeenActivated = true;
			
			SpecialCardTriggered();
			// Static and argument-free, so subscribers hear about every key card without learning
			// which one fired.
			if (KeyPickupTriggered != null)
				KeyPickupTriggered();

			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Stars);
		}
	}
}
