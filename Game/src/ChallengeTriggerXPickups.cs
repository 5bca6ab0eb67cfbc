/// <summary>
/// Value-watcher challenge that compares the number of special cards used with valueRequired.
/// </summary>
public class ChallengeTriggerXPickups : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("173"), valueRequired);
        valueToWatch = () => StatManager.SpecialCardsUsed;
    }
}
