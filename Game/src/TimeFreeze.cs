/*
 * A manual powerup whose bolt VFX, starting from the board card, is queued in OnQueue; when the
 * bolt strikes, BoltStrikeCB pauses the game timer, and OnEnd resumes it. The freeze lasts
 * TimeFreezeTime seconds counted only in the gameplay state, and the VFX receives the same
 * duration when it is built.
 */
using UnityEngine;

public class TimeFreeze : Powerup
{
    public const float TimeFreezeTime = 30;
    float timeActive;

    private TimeFreezeVFX vfx;

    public TimeFreeze()
        : base( PowerupType.TimeFreeze )
    {
        Title = Localization.Get("259");
        Description = string.Format(Localization.Get("260"), TimeFreezeTime);
        LongDescription = string.Format(Localization.Get("392"), TimeFreezeTime);
        Cost = 400;
        SpriteName = "Powerup_TimeFreeze";
        MaxNumInInventory = 1;
        UnlockLevel = 10; 
        CardValue = 61;
        useType = Powerup.UseType.Manual;
        ParticleType = GenericParticleExplosionVFX.Names.Ice;
        UsesMajorVFX = true;
        PowRank = Rank.Medium;
    }

    protected override void OnQueue()
    {
        vfx.SetStartLocation( OnBoardCard.WorldPosition );
        vfx.QueueBolt();
    }

    public override bool IsVFXReady()
    {
        // The manager starts this powerup only once the bolt is next in the VFX queue.
        return vfx.IsBoltNextInQueue;
    }

    protected override void OnStart()
    {
        timeActive = 0f;
        GameManager.VFXManager.AddEffect( vfx );
        GameManager.SoundManager.PlaySound( "TimeFreeze", 1f );
    }

    protected override VFXState OnUpdate( float deltaTime )
    {
        // Unlike the other timed powerups here, time in the final-draw state does not count.
        if ( GameplayScreen.IsInGamePlayState )
        {
            timeActive += deltaTime;
        }
        if ( timeActive >= TimeFreezeTime )
        {
            if ( !IsClearEffectQueuedOrActive )
                End();
        }

        // Queueing holds the powerup in the manager's VFX slot until the bolt is done and no clear
        // effect is pending; Complete moves it to the active list, where the timer keeps running.
        bool queued = !vfx.IsBoltDone || IsClearEffectQueuedOrActive;
        return queued ? VFXState.Queueing : VFXState.Complete;
    }

    protected override void OnEnd()
    {
        // The timer is resumed on every end, including an end before the bolt struck.
        GameManager.TimeManager.PauseTimer( false );
    }

    protected override void OnLoadContent()
    {
        vfx = new TimeFreezeVFX( TimeFreezeTime, BoltStrikeCB );
        vfx.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }

    void BoltStrikeCB()
    {
        GameManager.TimeManager.PauseTimer( true );
    }
}
