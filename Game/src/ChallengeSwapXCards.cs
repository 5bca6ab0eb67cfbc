/// <summary>
/// Value-watcher challenge that compares the number of card swaps with valueRequired.
/// </summary>
public class ChallengeSwapXCards : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("180"), valueRequired);
        valueToWatch = () => StatManager.NumOfSwaps;
    }
}
