/*
 * Gives ChallengeValueWatcher the StatManager NumOfClears count and goal text.
 */
using UnityEngine;

public class ChallengeClearXMatches : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("179"), valueRequired);
		valueToWatch = () => StatManager.NumOfClears;
	}
}
