/// <summary>
/// Value-watcher challenge that compares the current score multiplier with valueRequired.
/// </summary>
public class ChallengeXMultiplier : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("172"), valueRequired);
        valueToWatch = () => GameManager.MultiplierManager.Multiplier;
    }
}
