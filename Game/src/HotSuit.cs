/*
 * Game-start powerup that takes the suit of the first poker card among the active cards and adds 2
 * to the permanent multiplier of every card of that suit. Its VFX is built with two callbacks:
 * ApplyHotSuitEffect handles a single card and MeteorComplete handles each finished meteor.
 * OnStart hands the VFX the matching active cards, one meteor each. When the meteor count reaches
 * zero, the matching inactive cards get the bonus directly, and OnUpdate ends the powerup once
 * isDone is set and neither this VFX nor the base title or clear effect is queued or active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class HotSuit : Powerup
{
    //---------------------------------
    // Members
    //---------------------------------
    private HotSuitVFX vfx;
    /// <summary>
    /// Counts down in MeteorComplete, starting from the number of matching active cards.
    /// </summary>
    private int numberOfMeteors;
    private CardType affectedSuit;
    private bool isDone;
 
    //---------------------------------
    // Constructors
    //---------------------------------

    public HotSuit() : base(PowerupType.HotSuit)
    {
        Title = Localization.Get("275");
        Description = Localization.Get("276");
        LongDescription = Localization.Get("384");
        Cost = 500;
        SpriteName = "Powerup_" + this.GetType();
        MaxNumInInventory = 1;
        UnlockLevel = 20;
        CardValue = 55;
        useType = UseType.GameStart;
        ParticleType = GenericParticleExplosionVFX.Names.Suits;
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
        isDone = false;
        // ActiveCards must hold at least one PokerCard, or First throws; after that, any card
        // whose Type equals this suit counts, poker card or not.
        affectedSuit = GameManager.CardManager.ActiveCards.First(card => card is PokerCard).Type;
        List<Card> affectedCards = new List<Card>();

        foreach (Card card in GameManager.CardManager.ActiveCards)
        {
            if (card.Type == affectedSuit)
            {
                affectedCards.Add(card);
            }
        }

        numberOfMeteors = affectedCards.Count;

        vfx.Initialize(affectedSuit, affectedCards);
        vfx.ShouldPlay = true;
    }

    protected override VFXState OnUpdate(float deltaTime)
    {
        bool someIsPlaying = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

        if(isDone && !someIsPlaying)
        {
            End();
        }

        return someIsPlaying ? VFXState.Playing : VFXState.Complete;
    }

    protected override void OnLoadContent()
    {
        vfx = new HotSuitVFX(ApplyHotSuitEffect, MeteorComplete);
        vfx.LoadContent();
        vfx.ShouldPlay = false;
    }

    protected override void OnUnloadContent()
    {
        vfx.UnloadContent();
        vfx = null;
    }

    //---------------------------------
    // Methods
    //---------------------------------

    private void MeteorComplete()
    {
        numberOfMeteors--;

        // Only the callback that brings the count to exactly zero reaches the inactive cards; with
        // three matching active cards, the third callback does.
        if(numberOfMeteors == 0)
        {
            foreach (Card card in GameManager.CardManager.InactiveCards)
            {
                if (card.Type == affectedSuit)
                {
                    ApplyHotSuitEffect(card);
                }
            }
        }
        
        // Set on every callback, not only the last, so OnUpdate may end the powerup whenever the
        // VFX queue drains.
        isDone = true;
    }

    private void ApplyHotSuitEffect(Card card)
    {
        // The cast is needed because short plus int yields int; a multiplier of 3 becomes 5.
        card.PermanentMultiplier = (short)(card.PermanentMultiplier + 2);
    }
}
