/*
 * Special card that, once per placement, awards chips equal to the match's special-card tier when
 * activated. It shows a flyout above the card, adds the chips to the chip manager and the in-game
 * stat, and plays the coin clear animation and chip sound. Match connectors are created on init
 * and turned off when the card leaves the board or turns face down.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldCard : Card
{
	
	private bool hasBeenActivated;
	
	public GoldCard( CardManager manager )
		: base(42, manager)
	{
		Type = CardType.SpecialCard;	
	}
	
	protected override void HandleInit()
	{
		cardSprite.spriteName = "AnimatedCoin0000";
		// This makes sure the aspect ratio of this single cell being displayed matches the art.
		cardSprite.MakePixelPerfect();
		
		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		
		UnityObject.name = "GoldCard";
		
		TemporaryMultiplier = 1;
		
		coinAnimator.Play();		

		CreateMatchConnectors();
	}
	
	public override string DisplayText { get { return "GoldCard"; } }
	
	protected override void PlacedOnBoard()
	{
		hasBeenActivated = false;
	}
	
	protected override void RemovedFromBoard()
	{
		DeactivateMatchConnectors();
	}
	
	protected override void TurnedFaceDown()
	{
		DeactivateMatchConnectors();
	}
	
	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		if (!isActivationSuspended && !hasBeenActivated)
		{
			// Set first, so a second activation before the card leaves the board awards nothing.
			hasBeenActivated = true;
			SpecialCardTriggered();
			
			// Truncated, so tier 3.7 awards 3 chips.
			int chipAward = (int)match.SpecialCardTier;
			
			GameObject majorEffectsPanel = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
			GameObject flyout = NGUITools.AddChild(majorEffectsPanel, ReferenceManager.Prefab.ClockCard_Flyout);
			flyout.transform.position = WorldPosition;
			var position = flyout.transform.localPosition; 
			position.y += 50;
			position.z  = -1;
			flyout.transform.localPosition = position;
			
			FlyoutLabel label = flyout.GetComponent<FlyoutLabel>();
			label.Activate("+" + chipAward + " Chips", 200);
			
			GameManager.ChipManager.Score(this, chipAward);
			StatManager.ChipsEarnedInGame += chipAward;
			
			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Coins);

			GameManager.SoundManager.PlaySound("ChipExplosion", 1f);
		}
	}
}
