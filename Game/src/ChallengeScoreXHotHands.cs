/// <summary>
/// Value-watcher challenge that compares the count of cleared hot hands with valueRequired.
/// </summary>
public class ChallengeScoreXHotHands : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("188"), valueRequired);
        valueToWatch = () => StatManager.HotHandsCleared;
    }
}
