/*
 * Counts cards turned face up from face down after Initialize and completes once the count reaches
 * numFacedownCards.
 */
using UnityEngine;

public class ChallengeFlipAllCardsFaceup : Challenge
{
    public int numFacedownCards = 10;

    int progress;

	void Awake()
    {
        Text = Localization.Get("776");
    }

    protected override void InitializeInternal()
    {
        progress = 0;
        GameManager.CardManager.CardTurnedFaceupFromFacedown += CardTurnedFaceup;
    }

    protected override void DeinitializeInternal()
    {
        GameManager.CardManager.CardTurnedFaceupFromFacedown -= CardTurnedFaceup;
    }

    public override int GetProgress()
    {
        return progress;
    }

    public override int GetGoalAmount()
    {
        return numFacedownCards;
    }

    void CardTurnedFaceup(Card card)
    {
        // Counting continues after completion, so GetProgress can exceed the goal and
        // GetPercentageComplete can go past 100.
        progress++;

        if (!Completed && progress >= numFacedownCards)
        {
            Complete();
        }
    }
}
