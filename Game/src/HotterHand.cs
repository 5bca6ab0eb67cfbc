/// <summary>
/// Game-start powerup whose VFX is added to the VFX manager when queued and added again when
/// started, while the gameplay screen's hot-hand display is switched into its hotter mode with a
/// sound. The VFX's intro-complete handler is passed to that display as a callback. OnUpdate ends
/// the powerup once neither this VFX nor the base title or clear effect is queued or active.
/// </summary>
public class HotterHand : Powerup
{
    //---------------------------------
    // Constants
    //---------------------------------
    public const int MULTIPLIER_BONUS = 5;
    //---------------------------------
    // Members
    //---------------------------------
    private HotterHandVFX vfx;
 
    //---------------------------------
    // Constructors
    //---------------------------------

    public HotterHand() : base(PowerupType.HotterHand)
    {
        Title = Localization.Get("273");
        Description = Localization.Get("274");
        LongDescription = Localization.Get("385");
        Cost = 500;
        SpriteName = "Powerup_" + this.GetType();
        MaxNumInInventory = 1;
        UnlockLevel = 11;
        CardValue = 64;
        useType = UseType.GameStart;
        UsesMajorVFX = true;
        PowRank = Rank.High;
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
        // Content loading leaves ShouldPlay false so the VFX queued in OnQueue is held back; this
        // releases it after the base Start has queued the title popup.
        vfx.ShouldPlay = true;

        // The intro VFX is managed manually to handle the shifting of the SC meter
        GameManager.VFXManager.AddEffect(vfx);
        GameManager.SoundManager.PlaySound("HotterHand", 1.0f);

        // Gives the hot-hand display the VFX's own handler, so the display can report when its
        // intro has finished.
        ScreenManager.GameplayScreen.HotHand.EnableHotterHand(vfx.OnHotterHandIntroComplete);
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
        vfx = new HotterHandVFX();
        vfx.LoadContent();
        // Starts held back; only OnStart sets this to true.
        vfx.ShouldPlay = false;
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }
}
