/// <summary>
/// Single-player, game-start powerup that only drives its own VFX. The VFX is loaded with
/// ShouldPlay false, queued in OnQueue, and released in OnStart together with a sound. IsVFXReady
/// reports ready when that VFX is next in the VFX queue, and OnUpdate ends the powerup once neither
/// it nor the base title or clear effect is queued or active.
/// </summary>
public class KeyBoost : Powerup
{
    //---------------------------------
    // Members
    //---------------------------------

    private KeyBoostVFX vfx;

    //---------------------------------
    // Constructors
    //---------------------------------

    public KeyBoost() : base(PowerupType.KeyBoost)
    {
        Title = Localization.Get("759");
        Description = Localization.Get("760");
        LongDescription = Localization.Get("761");
        Cost = 100;
        SpriteName = "Powerup_Key";
        MaxNumInInventory = 1;
        UnlockLevel = 16;
        CardValue = 61;
        useType = UseType.GameStart;
        ParticleType = GenericParticleExplosionVFX.Names.Chains;
        UsesMajorVFX = true;
        PowRank = Rank.High;
		SingleplayerOnly = true;
    }

    //---------------------------------
    // Inherited Methods
    //---------------------------------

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

        // Set only after the base Start has queued the title popup; until then the VFX queued in
        // OnQueue stays held back.
        vfx.ShouldPlay = true;
    }

    protected override VFXState OnUpdate(float deltaTime)
    {
        bool someIsPlaying = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

        if (!someIsPlaying)
        {
            End();
        }

        return someIsPlaying ? VFXState.Playing : VFXState.Complete;
    }

    protected override void OnLoadContent()
    {
        vfx = new KeyBoostVFX();
        vfx.LoadContent();
        // Cleared at load so queueing alone does not start the effect.
        vfx.ShouldPlay = false;
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }
}
