/// <summary>
/// Manually activated powerup that doubles the current multiplier. Its VFX is bound to the board
/// card in OnAttachCard, queued in OnQueue and released in OnStart. When the VFX calls HitCallback,
/// the multiplier gains an amount equal to itself, and both a spark at the multiplier meter and a
/// popup showing the bonus are queued. Because it is a manual powerup, the base Start also clears
/// the board card with its clear VFX and spends one move.
/// </summary>
public class MultiplierDoubler : Powerup
{
    //---------------------------------
    // Constants
    //---------------------------------

    public const int MULTIPLIER = 2;

    //---------------------------------
    // Members
    //---------------------------------

    private MultiplierDoublerVFX vfx;
    private SparkVFX spark;

    //---------------------------------
    // Constructors
    //---------------------------------

    public MultiplierDoubler() : base(PowerupType.MultiplierDoubler)
    {
        Title = Localization.Get("271");
        Description =  Localization.Get("272");
        LongDescription = Localization.Get("386");
        Cost = 200;
        SpriteName = "Powerup_MultiplierDoubler";
        MaxNumInInventory = 1;
        UnlockLevel = 6;
        CardValue = 56;
        useType = UseType.Manual;
        UsesMajorVFX = true;
        PowRank = Rank.High;
    }

    //---------------------------------
    // Inherited Methods
    //---------------------------------

    protected override void OnAttachCard()
    {
        // Relies on OnLoadContent having already created vfx; the base AttachCard sets OnBoardCard
        // before calling this.
        vfx.Initialize(OnBoardCard);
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
        GameManager.SoundManager.PlaySound("MultiplierDoubler", 1.0f);
        // Re-applied on each start, so the spark uses the meter location as it is at activation
        // rather than only at load time.
        spark.SetPosition(UIManager.MultiplierMeterLocation);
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

    //---------------------------------
    // Functions
    //---------------------------------

    private void HitCallback()
    {
        // With MULTIPLIER at 2 the bonus equals the current multiplier: 7 * (2 - 1) = 7, which
        // lifts 7 to 14.
        int bonusAmount = GameManager.MultiplierManager.Multiplier * (MULTIPLIER - 1);
        GameManager.MultiplierManager.AddMultiplier(bonusAmount, true);
        GameManager.VFXManager.AddEffect(spark);
        GameManager.VFXManager.AddEffect(new BonusPopupTextVFX(bonusAmount));
    }

    protected override void OnLoadContent()
    {
        vfx = new MultiplierDoublerVFX(HitCallback);
        vfx.LoadContent();
        vfx.ShouldPlay = false;
        // The spark is loaded once here but only added to the VFX queue on each hit.
        spark = new SparkVFX(UIManager.MultiplierMeterLocation);
        spark.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
        spark.UnloadContent();
        spark = null;
    }
}
