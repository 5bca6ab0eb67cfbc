/// <summary>
/// Manually activated powerup whose bolt VFX flies from its board card. When the bolt strikes, the
/// multiplier gains 2 and is paused for the freeze time. OnQueue sets the bolt's start point and
/// queues only the bolt, and readiness follows the bolt's place in the queue. The full VFX is added
/// in OnStart, and OnUpdate ends the powerup once the bolt is done and no base clear or title
/// effect remains queued or active.
/// </summary>
public class PowerMeterFreeze : Powerup
{
    //---------------------------------
    // Constants
    //---------------------------------
    public const int MultiplierBonus = 2;
    private const float MultiplierFreezeTime = 20f;
    //---------------------------------
    // Members
    //---------------------------------
    private PowerMeterFreezeVFX vfx;
    //---------------------------------
    // Constructors
    //---------------------------------

    public PowerMeterFreeze() : base(PowerupType.PowerMeterFreeze)
    {
        Title = Localization.Get("269");
        // Both constants are formatted into the localized texts, so changing them keeps both
        // descriptions in step.
        Description = string.Format(Localization.Get("270"), MultiplierBonus, MultiplierFreezeTime);
        LongDescription = string.Format(Localization.Get("387"), MultiplierBonus, MultiplierFreezeTime);
        Cost = 450;
        SpriteName = "Powerup_PowerMeterFreeze";
        MaxNumInInventory = 1;
        UnlockLevel = 12;
        CardValue = 57;
        useType = UseType.Manual;
        ParticleType = GenericParticleExplosionVFX.Names.Ice;
        UsesMajorVFX = true;
        PowRank = Rank.Low;
    }

    //---------------------------------
    // Inherited Methods
    //---------------------------------

    protected override void OnQueue()
    {
        // OnBoardCard must already be attached, since its world position is read here.
        vfx.SetStartLocation(OnBoardCard.WorldPosition);
        vfx.QueueBolt();
    }

    public override bool IsVFXReady()
    {
        return vfx.IsBoltNextInQueue;
    }
    
    protected override void OnStart()
    {
        GameManager.VFXManager.AddEffect(vfx);
    }

    protected override VFXState OnUpdate(float deltaTime)
    {
        // Tracks bolt completion rather than the queued-or-active state the other powerups use.
        bool someIsPlaying = !vfx.IsBoltDone || IsClearEffectQueuedOrActive;

        if (!someIsPlaying)
        {
            End();
        }

        return someIsPlaying ? VFXState.Playing : VFXState.Complete;
    }

    protected override void OnLoadContent()
    {
        // The same constants drive both the VFX and BoltStrikeCB, so what is shown matches what is
        // applied.
        vfx = new PowerMeterFreezeVFX(MultiplierFreezeTime, MultiplierBonus, BoltStrikeCB);
        vfx.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }

    //---------------------------------
    // Events
    //---------------------------------

    private void BoltStrikeCB()
    {
        GameManager.MultiplierManager.AddMultiplier(MultiplierBonus, true);
        GameManager.MultiplierManager.Pause(MultiplierFreezeTime);
    }
}
