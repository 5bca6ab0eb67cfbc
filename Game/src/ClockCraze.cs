/*
 * Game-start powerup using clock particles that plays its sound and effect on start. OnLoadContent
 * creates the effect held back, OnQueue adds it to the VFX manager, IsVFXReady reports when it is
 * next in the queue, and OnUpdate keeps it Active until the effect and any clear effect are done,
 * then calls End.
 */
using UnityEngine;

public class ClockCraze : Powerup
{
	public const int CARD_COUNT_MULTIPLIER = 2;

	private ClockCrazeVFX vfx;

	public ClockCraze() : base(PowerupType.ClockCraze)
	{
		Title = Localization.Get("279");
		Description = Localization.Get("280");
		LongDescription = Localization.Get("382");
		Cost = 450;
		SpriteName = "Powerup_" + GetType();
		MaxNumInInventory = 1;
		UnlockLevel = 14;
		CardValue = 53;

		useType = UseType.GameStart;
		ParticleType = GenericParticleExplosionVFX.Names.Clocks;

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
		GameManager.SoundManager.PlaySound("ClockCraze", 1.0f);
		vfx.ShouldPlay = true;
	}

	protected override VFXState OnUpdate(float deltaTime)
	{
		bool result = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

		if (!result)
		{
			End();
		}

		return (result ? VFXState.Active : VFXState.Complete);
	}

	protected override void OnLoadContent()
	{
		vfx = new ClockCrazeVFX();
		vfx.LoadContent();
		vfx.ShouldPlay = false;
	}

	protected override void OnUnloadContent()
	{
		vfx.UnloadContent();
		vfx = null;
	}
}
