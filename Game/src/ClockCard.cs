/*
 * Special card that, once per placement, plays the clock clear animation and sound when activated.
 * While gameplay is running it also grants a reward scaled by the match's special-card tier: extra
 * moves in move mode, otherwise bonus time, which NegativeClock turns into a penalty. A flyout
 * label above the card shows the amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClockCard : Card
{
	private bool  hasBeenActivated;
	
	public ClockCard(CardManager manager) : base(41, manager)
	{
		Type = CardType.SpecialCard;	
	}
	
	protected override void HandleInit()
	{
		cardSprite.spriteName = "ClockCard0000";
		// This makes sure the aspect ratio of this single cell being displayed matches the art.
		cardSprite.MakePixelPerfect();
		
		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		
		UnityObject.name = "ClockCard";
		
		TemporaryMultiplier = 1;
		
		clockAnimator.Play();
		
		CreateMatchConnectors();
	}
	
	public override string DisplayText { get { return "ClockCard"; } }
	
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
			hasBeenActivated = true;
			
			SpecialCardTriggered();
			
			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Clocks);

			GameManager.SoundManager.PlaySound("Clock");
			
			// Outside the gameplay state the animation and sound still play, but nothing is
			// awarded.
			if (!GameplayScreen.IsInGamePlayState)
			{
				return;
			}

			GameObject majorEffectsPanel = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
			GameObject flyout = NGUITools.AddChild(majorEffectsPanel, ReferenceManager.Prefab.ClockCard_Flyout);
			flyout.transform.position = WorldPosition;
			var position = flyout.transform.localPosition;
			position.y += 50;
			position.z  = -1;
			flyout.transform.localPosition = position;

			FlyoutLabel label = flyout.GetComponent<FlyoutLabel>();

			if (ScenarioManager.GameplaySettings.MoveMode.enabled)
			{
				// The cast truncates, so tier 2.9 gives 2 moves.
				int moves = (int)match.SpecialCardTier;
				label.Activate("+" + moves + " Moves", 200);
				GameManager.MovesRemaining += moves;
			}
			else
			{
				// Never less than one second. Tier 2.6 shows "+3 Sec" after rounding but awards
				// 2.6 seconds.
				float time = Mathf.Max(match.SpecialCardTier, 1);
				if (ScenarioManager.GameplaySettings.Cards.NegativeClock)
				{
					label.Activate("-" + Mathf.RoundToInt(time) + " Sec", 200);
				}else{
					label.Activate("+" + Mathf.RoundToInt(time) + " Sec", 200);
				}
				GameManager.TimeManager.AwardBonusTime(ScenarioManager.GameplaySettings.Cards.NegativeClock ? time *-1 : time);
			}
		}
	}
}
