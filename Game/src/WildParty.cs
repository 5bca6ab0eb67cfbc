/*
 * A game-start powerup whose jester VFX is built on load with ShouldPlay false, added to the VFX
 * queue in OnQueue, and released to play when the manager starts it. It ends once the first jester
 * is neither queued nor active and no clear effect is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class WildParty : Powerup
{
    public const int NUM_WILDS = 3;

    /// <summary>
    /// Filled by OnLoadContent; the code that indexes jesters[0] needs content loaded first.
    /// </summary>
    private List<JesterVFX> jesters = new List<JesterVFX>();

    public WildParty()
        : base( PowerupType.WildParty )
    {
        Title = Localization.Get("257");
        Description = string.Format(Localization.Get("258"), NUM_WILDS);
        LongDescription = string.Format(Localization.Get("393"), NUM_WILDS);
        Cost = 200;
        SpriteName = "Powerup_WildParty";
        MaxNumInInventory = 1;
        UnlockLevel = 8;
        CardValue = 62;
        useType = Powerup.UseType.GameStart;
        ParticleType = GenericParticleExplosionVFX.Names.Dueces;
        UsesMajorVFX = true;
        PowRank = Rank.Low;
    }

    protected override void OnQueue()
    {
        for ( int i = 0; i < jesters.Count; ++i )
        {
            GameManager.VFXManager.AddEffect( jesters[ i ] );
        }
    }

    //VFX must queue and not play so that hot hand ends after it's effect plays
    public override bool IsVFXReady()
    {
        // Only the first jester is checked; the manager waits until it reaches the front of the
        // VFX queue.
        return jesters[ 0 ].IsNextInQueue;
    }

    protected override void OnStart()
    {
        GameManager.SoundManager.PlaySound( "WildParty", 1f );
        foreach ( JesterVFX jester in jesters )
        {
            jester.ShouldPlay = true;
        }
    }

    protected override VFXState OnUpdate( float deltaTime )
    {
        bool queued = jesters[ 0 ].IsQueuedOrActive || IsClearEffectQueuedOrActive;

        if ( !queued )
        {
            End();
        }

        // Complete is returned on the frame End is called, which hands the powerup to the
        // manager's active list.
        return queued ? VFXState.Queueing : VFXState.Complete;
    }

    protected override void OnLoadContent()
    {
        const int NUM_JESTERS = 1;

        for ( int i = 0; i < NUM_JESTERS; ++i )
        {
            // Each jester is placed at a fixed position 300 units below the origin on y.
            JesterVFX jester = new JesterVFX( new Vector3( 0, -300f, 0 ) );
            jester.LoadContent();
            jester.ShouldPlay = false;
            jesters.Add( jester );
        }
    }

    protected override void OnUnloadContent()
    {
        foreach ( JesterVFX jester in jesters )
        {
            jester.UnloadContent();
        }

        // Cleared so a later load starts from an empty list instead of appending to it.
        jesters.Clear();
    }
}
