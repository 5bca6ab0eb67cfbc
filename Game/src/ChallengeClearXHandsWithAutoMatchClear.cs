/*
 * Gives ChallengeValueWatcher the StatManager count NumOfHandsClearedDuringAutoMatchClear and a
 * localized goal text.
 */
using UnityEngine;

public class ChallengeClearXHandsWithAutoMatchClear : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("186"), valueRequired);
		valueToWatch = () => StatManager.NumOfHandsClearedDuringAutoMatchClear;
	}
}
