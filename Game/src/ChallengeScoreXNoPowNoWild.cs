/*
 * Needs the game score to reach scoreRequired while powerups used and wilds used each equal their
 * required values.
 */
using System;

public class ChallengeScoreXNoPowNoWild : ChallengeMultipleValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("183"), scoreRequired);
        valuesToWatch = new Func<int>[]{ () => StatManager.NumOfPowerupsUsed, () => StatManager.WildsUsed};
        scoreToWatch = () => GameManager.GameScore;
    }
}
