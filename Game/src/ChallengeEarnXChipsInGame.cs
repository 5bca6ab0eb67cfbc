using UnityEngine;

public class ChallengeEarnXChipsInGame : ChallengeValueWatcher
{
	void Awake()
	{
		Text = string.Format(Localization.Get("775"), valueRequired);
		// Progress is the stat for chips earned this game.
		valueToWatch = () => StatManager.ChipsEarnedInGame;
	}
}
