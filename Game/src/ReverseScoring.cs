/*
 * A manual powerup that, for TIME seconds of gameplay or final-draw time, sets IsActive and
 * rewards back-to-back clears. It subscribes to the card manager's swap and clear events in
 * OnStart and unsubscribes in OnEnd, refreshing match outlines at both points. Each clear that
 * follows another without a swap in between adds BONUS times the number of earlier consecutive
 * clears.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReverseScoring : Powerup
{
    public const float TIME = 10f;
    public const int BONUS = 1000; //bonus for clearing two matches in a row with this powerup

    private ReverseScoringVFX vfx;

    private float timeActive;
    /// <summary>
    /// Counts clears since the last swap; it is reset on start, on end and by every swap.
    /// </summary>
    private int consecutiveClears;

    public static bool IsActive = false;

    public ReverseScoring()
        : base( PowerupType.ReverseScoring )
    {
        Title = Localization.Get("263");
        Description = string.Format(Localization.Get("264"), TIME);
        LongDescription = string.Format(Localization.Get("390"), TIME);
        Cost = 500;
        SpriteName = "Powerup_ReverseScoring";
        MaxNumInInventory = 1;
        UnlockLevel = 26;
        CardValue = 59;
        useType = Powerup.UseType.Manual;
        ParticleType = GenericParticleExplosionVFX.Names.Thunder;
        PowRank = Rank.High;
    }

    protected override void OnStart()
    {
        IsActive = true;
        timeActive = 0f;
        consecutiveClears = 0;
        GameManager.CardManager.UpdateMatchOutlines( false );
        GameManager.CardManager.CardsHaveBeenSwapped += CardsHaveBeenSwapped;
        GameManager.CardManager.CardsHaveBeenCleared += CardsHaveBeenCleared;

        GameManager.VFXManager.AddEffect( vfx );
        GameManager.SoundManager.PlaySound( "ReverseScoring", 1f );
    }

    void CardsHaveBeenSwapped( Card prevCard, Card newCard )
    {
        consecutiveClears = 0;
    }

    void CardsHaveBeenCleared( List<Card> cards, IEnumerable<MatchBase> matches )
    {
        // Trace: the first clear gives no bonus and sets the count to 1, the second adds 1000, and
        // the third adds 2000; a swap in between starts over at zero.
        if ( consecutiveClears > 0 )
        {
            int bonus = BONUS * consecutiveClears;
            GameManager.GameScore += bonus;
            GameManager.SoundManager.PlaySound( "WildPartyExplode", 1f );
            GameManager.VFXManager.AddEffect( new BonusPopupTextVFX( Vector3.zero, bonus, true ) );
        }

        ++consecutiveClears;
    }

    protected override VFXState OnUpdate( float deltaTime )
    {
        if ( GameplayScreen.IsInGamePlayState || GameplayScreen.IsInFinalDrawState )
        {
            timeActive += deltaTime;
        }
        if ( timeActive >= TIME )
        {
            // End waits until no clear effect is queued or active, and the event handlers stay
            // subscribed until then.
            if ( !IsClearEffectQueuedOrActive )
                End();
        }

        return base.OnUpdate( deltaTime );
    }

    protected override void OnEnd()
    {
        IsActive = false;
        consecutiveClears = 0;
        // Without the unsubscribe the handlers would keep firing after the effect ends, and the
        // next start would subscribe them a second time.
        GameManager.CardManager.CardsHaveBeenSwapped -= CardsHaveBeenSwapped;
        GameManager.CardManager.CardsHaveBeenCleared -= CardsHaveBeenCleared;
        GameManager.CardManager.UpdateMatchOutlines( false );
    }

    protected override void OnLoadContent()
    {
        vfx = new ReverseScoringVFX();
        vfx.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }
}
