/*
 * Keeps the final cleared scores of the last numOfHandsRequired matches in a ring buffer and
 * completes when their sum reaches scoreRequired. Progress is the current sum. The buffer is
 * zeroed on Initialize and again whenever gameplay ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeMultipleHandsScoreWatcher : Challenge
{
    public int scoreRequired;
    public int numOfHandsRequired;
    /// <summary>
    /// Ring buffer of recent match scores; currentIndex is the slot that will be overwritten next.
    /// </summary>
    int[] lastScores;
    int currentIndex;

    void Awake()
    {
        Text = string.Format(Localization.Get("174"), scoreRequired, numOfHandsRequired);
    }

    protected override void InitializeInternal()
    {
        // setup
        lastScores = new int[numOfHandsRequired];

        // watch
        GameplayScreen.GameplayEnded += Reset;
        GameManager.CardManager.CardsHaveBeenCleared += CardsCleared;

        // reset
        Reset();
    }

    protected override void DeinitializeInternal()
    {
        GameplayScreen.GameplayEnded -= Reset;
        GameManager.CardManager.CardsHaveBeenCleared -= CardsCleared;
    }

    int GetTotal()
    {
        int total = 0;
        for (int i = 0; i < lastScores.Length; i++)
        {
            total += lastScores[i];
        }
        return total;
    }

    public override int GetProgress()
    {
        return GetTotal();
    }

    public override int GetGoalAmount()
    {
        return scoreRequired;
    }

    void CardsCleared(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        foreach (MatchBase match in matches)
        {
            lastScores[currentIndex] = match.FinalClearedScore;
            // With numOfHandsRequired set to 0 the array is empty and this modulo divides by zero,
            // so the value must be at least 1. Example with 3 slots: scores 100, 200 and 300 fill
            // slots 0 to 2, then a fourth score of 50 replaces the 100, making the total 550.
            currentIndex = (currentIndex + 1) % lastScores.Length;

            if (GetTotal() >= scoreRequired)
            {
                Complete();
            }
        }
    }

    void Reset()
    {
        for (int i = 0; i < lastScores.Length; i++)
        {
            lastScores[i] = 0;
        }
        currentIndex = 0;
    }
}
