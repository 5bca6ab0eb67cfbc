/*
 * A game-start powerup whose VFX enters the VFX queue in OnQueue but is held with ShouldPlay false
 * until the manager starts it. Starting lets the VFX play and enables rapid fire on the hot hand,
 * with the VFX's intro-complete callback. It ends once neither its VFX nor a clear effect is
 * queued or active.
 */
using UnityEngine;

public class RapidFire : Powerup
{
    private RapidFireVFX vfx;

    public RapidFire()
        : base( PowerupType.RapidFire )
    {
        Title = Localization.Get("265");
        Description = Localization.Get("266");
        LongDescription = Localization.Get("389");
        Cost = 500;
        SpriteName = "Powerup_" + GetType();
        MaxNumInInventory = 1;
        UnlockLevel = 13;
        CardValue = 63;
        useType = Powerup.UseType.GameStart;
        UsesMajorVFX = true;
        PowRank = Rank.High;
    }

    protected override void OnQueue()
    {
        GameManager.VFXManager.AddEffect( vfx );
    }

    //VFX must queue and not play so that hot hand ends after it's effect plays
    public override bool IsVFXReady()
    {
        // The manager waits to start this powerup until its VFX reaches the front of the VFX
        // queue.
        return vfx.IsNextInQueue;
    }

    protected override void OnStart()
    {
        vfx.ShouldPlay = true;
        ScreenManager.GameplayScreen.HotHand.EnableRapidFire( vfx.OnRapidFireIntroComplete );
    }

    protected override VFXState OnUpdate( float deltaTime )
    {
        bool queued = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

        if ( !queued )
        {
            End();
        }

        // Complete is returned on the frame End is called, which moves the powerup into the
        // manager's active list.
        return queued ? VFXState.Queueing : VFXState.Complete;
    }

    protected override void OnLoadContent()
    {
        vfx = new RapidFireVFX();
        vfx.LoadContent();
        // Set false so the VFX added in OnQueue waits in the queue instead of playing.
        vfx.ShouldPlay = false;
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }
}
