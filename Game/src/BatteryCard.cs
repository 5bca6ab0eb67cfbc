/*
 * Special card that, when a match activates it, shows a flyout with the multiplier change and
 * starts a bolt strike effect. 0.15 seconds into that effect, BoltStrikeHit adds the multiplier
 * and plays an electricity effect at the multiplier meter. Activate saves the match tier in
 * matchTier so that later callback can use it. Both effects are created in LoadContentPrivate, so
 * content must be loaded before the card is activated.
 */
using System.Collections.Generic;
using UnityEngine;

public class BatteryCard : Card
{
	/// <summary>
	/// Created once in the constructor and handed to the bolt strike on each activation.
	/// </summary>
	private VFXManager.VFX.VFXEventHandlerType hitCB;
	
	private BoltStrikeVFX        boltStrike;
	private ElectricityVFX       electricity;
	
	/// <summary>
	/// Written by Activate and read later by BoltStrikeHit, so the amount applied matches the
	/// flyout text.
	/// </summary>
	private float matchTier;
	
	private bool hasBeenActivated;	
	
	public BatteryCard(CardManager manager)
		: base(40, manager)
	{
		Type = CardType.SpecialCard;
		hitCB = BoltStrikeHit;
	}
	
	protected override void HandleInit()
	{
		cardSprite.spriteName = "BatteryCard0000";
		// This makes sure the aspect ratio of this single cell being displayed matches the art.
		cardSprite.MakePixelPerfect();
		
		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		
		UnityObject.name = "BatteryCard";
		
		TemporaryMultiplier = 1;
		
		boltAnimator.Play();
		
		CreateMatchConnectors();
	}
	
	public override string DisplayText { get { return "BatteryCard"; } }
	
	protected override void PlacedOnBoard()
	{
		// Each new placement on the board allows one new activation.
		hasBeenActivated = false;
	}
	
	protected override void LoadContentPrivate()
	{
		boltStrike = new BoltStrikeVFX(this);
		boltStrike.LoadContent();
		
		electricity = new ElectricityVFX();
		electricity.LoadContent();
	}
	
	protected override void RemovedFromBoard()
	{
		DeactivateMatchConnectors();
	}
	
	protected override void TurnedFaceDown()
	{
		DeactivateMatchConnectors();
	}
	
	protected override void UnloadContentPrivate()
	{
		boltStrike.UnloadContent();
		electricity.UnloadContent();
	}
	
	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		if (!isActivationSuspended && !hasBeenActivated)
		{
			hasBeenActivated = true;
			
			SpecialCardTriggered();
			
			matchTier = match.SpecialCardTier;
			GameObject majorEffectsPanel = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
			GameObject flyout = NGUITools.AddChild(majorEffectsPanel, ReferenceManager.Prefab.BatteryCard_Flyout);
			flyout.transform.position = WorldPosition;
			var position = flyout.transform.localPosition;
			position.y += 50;
			position.z  = -1;
			flyout.transform.localPosition = position;
			
			FlyoutLabel label = flyout.GetComponent<FlyoutLabel>();
			// Tier 4 gives RoundToInt(2) + 1 = 3, shown as "+3x". With NegativeBattery set, the
			// label reads "-3x".
			if (!ScenarioManager.GameplaySettings.Cards.NegativeBattery)
			{
				label.Activate("+"+ (Mathf.RoundToInt(matchTier * 0.5f) + 1) + "x", 200);
			}
			else
			{
				label.Activate("-"+ (Mathf.RoundToInt(matchTier * 0.5f) + 1) + "x", 200);
			}
			
			boltStrike.RegisterTokenAtTime(0.15f, hitCB);
			
			GameManager.VFXManager.AddEffect(boltStrike);
			
			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Thunder);
		}
	}
	
	private void BoltStrikeHit(VFXManager.VFX effect)
	{
		int moveInc = Mathf.RoundToInt(matchTier * 0.5f) + 1;
		// Uses the same formula as the flyout. NegativeBattery makes the amount negative, so tier
		// 4 subtracts 3.
		GameManager.MultiplierManager.AddMultiplier(ScenarioManager.GameplaySettings.Cards.NegativeBattery ? moveInc * -1 : moveInc, true);
		electricity.SetPosition(UIManager.MultiplierMeterLocation);
		GameManager.VFXManager.AddEffect(electricity);
	}
}
