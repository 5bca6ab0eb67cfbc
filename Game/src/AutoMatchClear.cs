/*
 * Powerup that, when used manually, plays its visual effect and, at the effect's explosion moment,
 * clears all current matches with a temporarily raised score multiplier. The base class drives the
 * calls: OnLoadContent builds the effect held back, OnQueue hands it to the VFX manager, OnStart
 * releases it, and OnUpdate reports Active until this effect and any clear effect have finished,
 * then ends the powerup.
 */
using UnityEngine;

public class AutoMatchClear : Powerup
{
	private AutoMatchClearVFX vfx;
	private int numHandsCleared;

	public AutoMatchClear() : base(PowerupType.AutoMatchClear)
	{
		Title = Localization.Get("285");
		Description = Localization.Get("286");
		LongDescription = Localization.Get("379");
		Cost = 750;
        SpriteName = "Powerup_AutoMatchClear";
		MaxNumInInventory = 1;
		UnlockLevel = 28;
		CardValue = 50;

		useType = UseType.Manual;
		UsesMajorVFX = true;

        PowRank = Rank.Low;
	}

	protected override void OnQueue()
	{
		GameManager.VFXManager.AddEffect(vfx);
	}

	public override bool IsVFXReady()
	{
		return vfx.IsNextInQueue;
	}

	protected override void OnStart()
	{
		vfx.ShouldPlay = true;
	}

	protected override VFXState OnUpdate(float deltaTime)
	{
		// Stays Active while either effect is pending, so End runs on the first update after both
		// are done.
		bool result = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

		if (!result)
		{
			End();
		}

		return (result ? VFXState.Active : VFXState.Complete);
	}

	protected override void OnLoadContent()
	{
		// The effect calls ExplodeCallback itself, so the clearing is timed by the animation
		// rather than by OnStart.
		vfx = new AutoMatchClearVFX(ExplodeCallback);
		vfx.LoadContent();
		vfx.ShouldPlay = false;
	}

	protected override void OnUnloadContent()
	{
		vfx.UnloadContent();
		vfx = null;
	}

	private void ExplodeCallback()
	{
		// The flag is on only while ClearAllMatches runs, and the hand counter starts at zero for
		// it.
		StatManager.AutoMatchClearActive = true;
		StatManager.NumOfHandsClearedDuringAutoMatchClear = 0;

        numHandsCleared = GameManager.CardManager.Matches.Count;
        // Each match adds one to the multiplier during the clear; e.g. 3 matches on a multiplier
        // of 2 clear at 5, and the subtraction restores 2 afterwards.
        GameManager.ScoreMultiplier += numHandsCleared;
		GameManager.CardManager.ClearAllMatches(false);
        GameManager.ScoreMultiplier -= numHandsCleared;

		StatManager.AutoMatchClearActive = false;
		GameManager.SoundManager.PlaySound("AutoMatchClear", 1.0f);
	}
}
