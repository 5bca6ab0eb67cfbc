/*
 * A manual powerup that sets the static IsActive flag for EffectTime seconds of gameplay or
 * final-draw time. Loading builds a card VFX and a spark at the multiplier meter. The card VFX
 * calls SeekerHit, which plays the spark, and starting resets the timer and plays the card VFX and
 * sound.
 */
using UnityEngine;

public class PureMultiplier : Powerup
{
    public const float EffectTime = 10f;
    public const int MultiplierGainFactor = 4;

    private PureMultiplierVFX vfx;
    private SparkVFX spark;
    private float timeActive;

    public static bool IsActive = false;

    public PureMultiplier()
        : base( PowerupType.PureMultiplier )
    {
        Title = Localization.Get("267");
        Description = string.Format(Localization.Get("268"), EffectTime);
        LongDescription = string.Format(Localization.Get("388"), EffectTime);
        Cost = 300;
        SpriteName = "Powerup_PureMultiplier";
        MaxNumInInventory = 1;
        UnlockLevel = 22;
        CardValue = 58;
        useType = Powerup.UseType.Manual;
        ParticleType = GenericParticleExplosionVFX.Names.Thunder;
        PowRank = Rank.Medium;
    }

    protected override void OnAttachCard()
    {
        vfx.SetUp( OnBoardCard );
    }

    protected override void OnStart()
    {
        // Reset on each start because the same instance is reused from the manager's dictionary.
        timeActive = 0f;

        IsActive = true;
        GameManager.VFXManager.AddEffect( vfx );
        GameManager.SoundManager.PlaySound( "PureMultiplier", 1f );
		spark.SetPosition(UIManager.MultiplierMeterLocation);
    }

    protected override VFXState OnUpdate( float deltaTime )
    {
        if ( GameplayScreen.IsInGamePlayState || GameplayScreen.IsInFinalDrawState )
        {
            // Only gameplay and final-draw time counts, so time spent in other states does not use
            // up the 10 seconds.
            timeActive += deltaTime;
        }
        if ( timeActive >= EffectTime )
        {
            // The flag drops at 10 seconds even when End is held back by a pending clear effect;
            // OnEnd clears it again.
            IsActive = false;
            
            // Don't end it until the match is done happening
            if ( !IsClearEffectQueuedOrActive )
                End();
        }

        return base.OnUpdate( deltaTime );
    }

    protected override void OnEnd()
    {
        IsActive = false;
    }

    protected override void OnLoadContent()
    {
        // SeekerHit is passed as a callback, so the spark is added only when the card VFX reports
        // its hit.
        vfx = new PureMultiplierVFX(SeekerHit);
        vfx.LoadContent();

		spark = new SparkVFX(UIManager.MultiplierMeterLocation);
		spark.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }
	
	/// <summary>
	/// Adds the same spark instance each time, positioned at the meter in OnStart.
	/// </summary>
	void SeekerHit()
	{
		GameManager.VFXManager.AddEffect(spark);
	}
}
