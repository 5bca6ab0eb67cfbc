/*
 * A manual powerup that picks the suit with the most active cards, then waits until the title is
 * centered and the clear VFX is no longer queued. It then hammers each card of that suit in turn,
 * adding score, a popup and particles before discarding the card. OnStart opens a major visual
 * effect, and the End called by the coroutine closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SuitDestroyer : Powerup
{
    private const CardType CARD_TYPE = CardType.Diamond;
    private const int SCORE_PER_CARD = 50;

    private HammerVFX hammer;
    private CardType affectedSuit;

    public SuitDestroyer()
        : base( PowerupType.SuitDestroyer )
    {
        Title = Localization.Get("261");
        Description = string.Format(Localization.Get("262"), SCORE_PER_CARD);
        LongDescription = string.Format(Localization.Get("391"), SCORE_PER_CARD);
        Cost = 550;
        SpriteName = "Powerup_" + GetType();
        MaxNumInInventory = 1;
        UnlockLevel = 1;
        CardValue = 60;
        useType = Powerup.UseType.Manual;
        ParticleType = GenericParticleExplosionVFX.Names.Suits;
        PowRank = Rank.Low;
    }

    protected override void OnStart()
    {
        CardType[] suits = { CardType.Club, CardType.Diamond, CardType.Heart, CardType.Spade };
        int largestSuit = 0; //initialize with zero to indicate no matches

        //calculate suit on board with max number
        for ( int i = 0; i < suits.Length; ++i )
        {
            int suitCount = GameManager.CardManager.ActiveCards.Count( card => card.Type == suits[ i ] );

            // Strict > keeps the earlier suit on ties, in Club, Diamond, Heart, Spade order; with
            // no active cards, affectedSuit keeps whatever value it already had.
            if ( suitCount > largestSuit )
            {
                largestSuit = suitCount;
                affectedSuit = suits[ i ];
            }
        }

        GameManager.CardManager.CleanupAllMatches();

        GameplayScreen.MajorVisualEffectBegin(); 
    }

    protected override void OnTitleCentered()
    {   
        // The card loop runs as a coroutine so each hammer strike can finish before the next card.
        CoroutineRunner.RunCoroutine( UpdateCoroutine() );
    }

    protected override void OnEnd()
    {
        GameplayScreen.MajorVisualEffectEnd();
    }

    protected override void OnLoadContent()
    {
        hammer = new HammerVFX();
        hammer.LoadContent();
    }

    protected override void OnUnloadContent()
    {
        hammer.UnloadContent();
        hammer = null;
    }

    IEnumerator UpdateCoroutine()
    {
        // clearVFX comes from the base class; the loop waits for it to exist and leave the queue.
        while ( clearVFX == null || clearVFX.IsQueued )
        {
            yield return null;
        }

        List<Card> cardsToClear = GameManager.CardManager.ActiveCards.FindAll( card => card.Type == affectedSuit );

        // A null hammer means the content has already been unloaded.
        if ( hammer == null || cardsToClear == null )
        {
            // We've already ended
            End();
            yield break;
        }

        StatManager.NumOfCardsClearedDuringSuitDestroyer = 0;
        StatManager.NumOfCardsClearedDuringSuitDestroyer += cardsToClear.Count;

        for ( int i = 0; i < cardsToClear.Count; ++i )
        {
            Card card = cardsToClear[ i ];
            // Points grow with the card's position in the list: i = 2, a card multiplier of 1, a
            // score multiplier of 1 and a meter multiplier of 2 give 50 × 6 = 300. The (int) cast
            // truncates any fraction.
            int points = (int) ( SCORE_PER_CARD * ( i + card.Multiplier + GameManager.ScoreMultiplier + GameManager.MultiplierManager.Multiplier ) );

            GameManager.GameScore += points;
            GameManager.SoundManager.PlaySound( "SuitDestroyer", 1f );
            hammer.SetLocation( card.WorldPosition );
            GameManager.VFXManager.AddEffect( hammer );

            // The hammer null check also ends the wait if the content is unloaded mid-strike.
            while ( hammer != null && hammer.IsActive )
            {
                yield return null;
            }

            GameManager.VFXManager.AddEffect( new BonusPopupTextVFX( card.WorldPosition, points, true ) );
            GameManager.VFXManager.AddEffect( new GenericParticleExplosionVFX( GenericParticleExplosionVFX.Names.Suits, card.WorldPosition ) );
            // The card list was taken once before the loop, so cards that arrive later are not
            // hammered.
            GameManager.CardManager.DiscardCard( card );
        }

        End();
    }
}
