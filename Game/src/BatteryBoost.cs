/*
 * Game-start powerup that plays its sound and releases its visual effect when started. The base
 * class calls OnLoadContent to build the effect held back, OnQueue to add it to the VFX manager,
 * IsVFXReady to wait for its turn, and OnUpdate until both it and any clear effect finish, when
 * End is called.
 */
using UnityEngine;

public class BatteryBoost : Powerup
{
	public const int CARD_COUNT_MULTIPLIER = 2;

	private BatteryBoostVFX vfx;

	public BatteryBoost() : base(PowerupType.BatteryBoost)
	{		
		Title = Localization.Get("283");
		Description = Localization.Get("284");
		LongDescription = Localization.Get("380");
		Cost = 450;
		SpriteName = "Powerup_" + GetType();
		MaxNumInInventory = 1;
		UnlockLevel = 16;
		CardValue = 51;

		useType = UseType.GameStart;
		ParticleType = GenericParticleExplosionVFX.Names.Thunder;

		UsesMajorVFX = true;

        PowRank = Rank.Medium;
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
		GameManager.SoundManager.PlaySound("BatteryBoost", 1.0f);
		vfx.ShouldPlay = true;
	}

	protected override VFXState OnUpdate(float deltaTime)
	{
		bool result = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

		if (!result)
		{
			End();
		}

		// Complete is returned on the same update that End is called.
		return (result ? VFXState.Active : VFXState.Complete);
	}

	protected override void OnLoadContent()
	{
		vfx = new BatteryBoostVFX();
		vfx.LoadContent();
		vfx.ShouldPlay = false;
	}

	protected override void OnUnloadContent()
	{
		vfx.UnloadContent();
		vfx = null;
	}
}
