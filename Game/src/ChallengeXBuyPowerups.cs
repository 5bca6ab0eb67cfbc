/// <summary>
/// Value-watcher challenge that compares the powerup inventory count with valueRequired.
/// </summary>
public class ChallengeXBuyPowerups : ChallengeValueWatcher
{
    private void Awake()
    {
        Text = string.Format(Localization.Get("184"), valueRequired);
        valueToWatch = () => PowerupManager.PowerupInventoryCount;
    }
}
