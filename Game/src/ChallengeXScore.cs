/// <summary>
/// Value-watcher challenge that compares the game score with valueRequired.
/// </summary>
public class ChallengeXScore : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("161"), valueRequired);
        valueToWatch = () => GameManager.GameScore;
    }
}
