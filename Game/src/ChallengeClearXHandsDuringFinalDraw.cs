/*
 * Gives ChallengeValueWatcher the StatManager count NumOfCardsClearedDuringCardgasm and a
 * localized goal text.
 */
using UnityEngine;

public class ChallengeClearXHandsDuringFinalDraw : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("187"), valueRequired);
		valueToWatch = () => StatManager.NumOfCardsClearedDuringCardgasm;
	}
}
