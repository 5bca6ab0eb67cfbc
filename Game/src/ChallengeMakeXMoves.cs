/*
 * Passes the sum of swaps and clears from StatManager to ChallengeValueWatcher as the move count.
 */
using UnityEngine;

public class ChallengeMakeXMoves : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("780"), valueRequired);
		valueToWatch = () => StatManager.NumOfSwaps + StatManager.NumOfClears;
	}
}
