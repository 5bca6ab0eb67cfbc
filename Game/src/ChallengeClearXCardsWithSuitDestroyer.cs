/*
 * Gives ChallengeValueWatcher the StatManager count NumOfCardsClearedDuringSuitDestroyer and a
 * localized goal text.
 */
using UnityEngine;

public class ChallengeClearXCardsWithSuitDestroyer : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("191"), valueRequired);
		valueToWatch = () => StatManager.NumOfCardsClearedDuringSuitDestroyer;
	}
}
