/*
 * Game-end powerup that tells the gameplay screen it was activated, plays its sound and effect,
 * and, when the effect's spark callback fires, raises the static ApplyingBonusMultiplier event for
 * listeners to apply the bonus. isDone is reset in OnStart and set by that callback, and End is
 * called only after the callback has run and both this effect and any clear effect are finished.
 */
using System;
using UnityEngine;

public class CardgasmExtender : Powerup
{
	private CardgasmExtenderVFX vfx;
	private bool isDone;

	public static event Action ApplyingBonusMultiplier;

	public CardgasmExtender() : base(PowerupType.CardgasmExtender)
	{
		Title = Localization.Get("281");
		Description = Localization.Get("282");
		LongDescription = Localization.Get("381");
		Cost = 500;
		SpriteName = "Powerup_" + GetType();
		MaxNumInInventory = 1;
		UnlockLevel = 18;
		CardValue = 52;

		useType = UseType.GameEnd;
		ParticleType = GenericParticleExplosionVFX.Names.Thunder;
		UsesMajorVFX = true;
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
		isDone = false;
		ScreenManager.GameplayScreen.CardgasmExtenderActivated();
		GameManager.SoundManager.PlaySound("FinalDrawExtender", 1.0f);
		vfx.ShouldPlay = true;
	}

	protected override VFXState OnUpdate(float deltaTime)
	{
		bool result = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

		// The returned state can be Complete while End is still withheld because the spark
		// callback has not run yet.
		if (isDone && !result)
		{
			End();
		}

		return (result ? VFXState.Active : VFXState.Complete);
	}

	protected override void OnLoadContent()
	{
		// The effect invokes this callback at its spark moment, which is what lets OnUpdate end
		// the powerup.
		vfx = new CardgasmExtenderVFX(MultiplierMeterSparkCallback);
		vfx.LoadContent();
		vfx.ShouldPlay = false;
	}

	protected override void OnUnloadContent()
	{
		vfx.UnloadContent();
		vfx = null;
	}

	private void MultiplierMeterSparkCallback()
	{
		if (ApplyingBonusMultiplier != null)
		{
			ApplyingBonusMultiplier();
		}

		isDone = true;
	}
}
