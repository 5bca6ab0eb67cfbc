/*
 * Gives ChallengeValueWatcher the StatManager WildsUsed count, with a singular key when
 * valueRequired is 1 or less.
 */
using UnityEngine;

public class ChallengeClearXWildcards : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get(valueRequired > 1 ? "636" : "636a"), valueRequired);
		valueToWatch = () => StatManager.WildsUsed;
	}
}
