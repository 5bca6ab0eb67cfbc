/*
 * Countdown card that explodes if it is not matched in time. Placing it starts a move countdown
 * fed by GameManager.MovesDecremented in move mode, or a TimeManager timer otherwise. When the
 * count reaches zero while hasBeenActivated is false, BlowUp clears the card with the bomb effect,
 * and BombCardDetonated is raised once that effect finishes. Matching the card first sets
 * hasBeenActivated, so a later countdown end does nothing. RemovedFromBoard drops both the
 * subscription and the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BombCard : Card
{
	/// <summary>
	/// Static, so one subscriber hears about every bomb card. It is raised only from the effect's
	/// finish callback, never from Activate.
	/// </summary>
	public static event Action BombCardDetonated;

	private bool  hasBeenActivated;
	private float time;
	private int moves;
	private TimeManager.GameTimerData timer;
	private BombVFX bombVfx;

	public BombCard(CardManager manager) : base(44, manager)
	{
		Type = CardType.SpecialCard;
		bombVfx = new BombVFX(OnVFXFinished);
	}

	#region Event handlers

	private void SetTimeLabel()
	{
		// The cast truncates, so 4.7 seconds shows as "4s".
		multiplierLabel.text = String.Format("{0}s", ((int)time).ToString());
	}

	private void TimerTick( float timeLeft )
	{
		time = Mathf.Max(timeLeft, 0);
		SetTimeLabel();
	}
	
	private void TimerDone()
	{
		time = 0;
		// Nulled so RemovedFromBoard does not try to remove a timer that has already run out.
		timer = null;
		SetTimeLabel();
		if (!hasBeenActivated)
		{
			BlowUp();
		}
	}

	private void MovesDecremented()
	{
		// Clamped at zero: 1 becomes 0 and triggers BlowUp, while 0 stays 0.
		moves = moves >= 1 ? moves-1 : 0;
		multiplierLabel.text = moves.ToString();

		if (moves <= 0 && !hasBeenActivated)
		{
			BlowUp();
		}
	}

	private void BlowUp()
	{
		PlayWiggleAnimation();
		// Set before clearing, so Activate and the countdown handlers ignore this card from here
		// on.
		hasBeenActivated = true;

		bombVfx.location = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject.transform.InverseTransformPoint(WorldPosition);
		GameManager.CardManager.ClearWithVFX(this, bombVfx);
	}

	private void OnVFXFinished()
	{
		if (BombCardDetonated != null)
			BombCardDetonated();
	}

	#endregion

	protected override void HandleInit()
	{
		cardSprite.spriteName = "Bomb";
		// This makes sure the aspect ratio of this single cell being displayed matches the art.
		cardSprite.MakePixelPerfect();
		
		cardFont.spriteName = "Card_09";
		cardFont.enabled    = false;
		multiplierLabel.enabled = true;
		multiplierLabel.text = "0.0";

		UnityObject.name = "BombCard";
	}

	public override string DisplayText { get { return "BombCard"; } }

	protected override void PlacedOnBoard()
	{
		this.hasBeenActivated = false;
		if (ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			moves = ScenarioManager.GameplaySettings.Cards.BombPickupMoves;
			multiplierLabel.text = moves.ToString();
			GameManager.MovesDecremented += MovesDecremented;
		}
		else
		{
			time = ScenarioManager.GameplaySettings.Cards.BombPickupTimeInSec;
			SetTimeLabel();
			timer = GameManager.TimeManager.AddTimer(time, TimerTick, TimerDone);
		}
	}
	
	protected override void RemovedFromBoard()
	{
		// Removing a handler that was never added, as happens in timer mode, has no effect.
		GameManager.MovesDecremented -= MovesDecremented;
		
		if (timer != null)
		{
			GameManager.TimeManager.RemoveTimer(timer);
			timer = null;
		}
	}
	
	protected override void LoadContentPrivate()
	{
		bombVfx.LoadContent();
	}
	
	protected override void UnloadContentPrivate()
	{
		bombVfx.UnloadContent();
	}
	
	
	public override void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
	{
		if (!isActivationSuspended && !hasBeenActivated)
		{
			hasBeenActivated = true;
			
			SpecialCardTriggered();

			PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names.Stars);
		}
	}
}
