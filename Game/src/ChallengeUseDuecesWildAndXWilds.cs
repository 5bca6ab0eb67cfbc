/*
 * Supplies the deuces-wild and wilds-used counters as the watched values for the
 * ChallengeCheckValueAtEndGame base.
 */
using System;

public class ChallengeUseDuecesWildAndXWilds : ChallengeCheckValueAtEndGame
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("185"), valuesRequired);
        valuesToWatch = new Func<int>[] { () => StatManager.DeucesWildUsed, () => StatManager.WildsUsed };
    }
}
