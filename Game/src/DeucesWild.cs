/*
 * Game-start powerup that turns every card of value 2, on the table and in the deck, into a newly
 * loaded wild card, counts the use in the stats, then releases its visual effect. Queueing,
 * readiness and completion follow the other powerups: the effect is added to the VFX manager on
 * queue and End is called once it and any clear effect finish.
 */
using UnityEngine;

public class DeucesWild : Powerup
{
	private DeucesWildVFX vfx;

	public DeucesWild() : base(PowerupType.DeucesWild)
	{
		Title = Localization.Get("277");
		Description = Localization.Get("278");
		LongDescription = Localization.Get("383");
		Cost = 600;
		SpriteName = "Powerup_" + GetType();
		MaxNumInInventory = 1;
		UnlockLevel = 24;
		CardValue = 54;

		useType = UseType.GameStart;
		ParticleType = GenericParticleExplosionVFX.Names.Dueces;
		UsesMajorVFX = true;

        PowRank = Rank.Medium;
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
		CardManager cardManager = GameManager.CardManager;
		Card card;

        StatManager.DeucesWildUsed++;

		// Walks from the last index down, so indices still to visit stay valid even if a
		// replacement changes the list.
		for (int i = cardManager.ActiveCards.Count - 1; i >= 0; i--)
		{
			card = cardManager.ActiveCards[i];
			if (card.CardValue == 2)
			{
				// Each replaced card gets its own wild card, loaded before it is swapped in.
				WildCard wildCard = new WildCard(cardManager);
				
				wildCard.LoadContent();
				
				cardManager.ReplaceActiveCard(card, wildCard, true);
			}
		}
		
		// Deck cards are converted too, so deuces drawn later also arrive as wild cards.
		for (int i = cardManager.DeckCards.Count - 1; i >= 0; i--)
		{
			card = cardManager.DeckCards[i];
			if (card.CardValue == 2)
			{
				WildCard wildCard = new WildCard(cardManager);
				
				wildCard.LoadContent();
				
				cardManager.ReplaceDeckCard(card, wildCard);
			}
		}

		vfx.ShouldPlay = true;
	}

	protected override VFXState OnUpdate(float deltaTime)
	{
		bool result = vfx.IsQueuedOrActive || IsClearEffectQueuedOrActive;

		if (!result)
		{
			End();
		}

		return (result ? VFXState.Active : VFXState.Complete);
	}

	protected override void OnLoadContent()
	{
		vfx = new DeucesWildVFX();
		vfx.LoadContent();
		vfx.ShouldPlay = false;
	}

	protected override void OnUnloadContent()
	{
		vfx.UnloadContent();
		vfx = null;
	}
}
