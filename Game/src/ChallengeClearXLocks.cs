/*
 * Gives ChallengeValueWatcher the StatManager LockCardsUsed count and goal text.
 */
using UnityEngine;

public class ChallengeClearXLocks : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("181"), valueRequired);
		valueToWatch = () => StatManager.LockCardsUsed;
	}
}
