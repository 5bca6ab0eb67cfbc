/*
 * Tracks one pickup kind, chosen by the type field, by setting the goal text and the StatManager
 * getter that ChallengeValueWatcher reads. When explainChallengePopup is assigned, it also
 * subscribes to ChallengePopup's started and hiding events, so the tutorial popup activates and
 * deactivates in step with that popup. Both overrides call the base first, so the watcher's own
 * setup and teardown still run.
 */
using UnityEngine;

public class ChallengeClearXSinglePickup : ChallengeValueWatcher
{
    public enum SpecialType
    {
        Lock,
        Chip,
        Clock,
        Battery,
        Bomb,
        Key, 
        Brick
    }

    public SpecialType type;

    public TutorialPopup explainChallengePopup;

    private void Awake()
    {
        // Each kind uses its plain key when valueRequired is greater than 1 and its "a" key
        // otherwise. For example, Battery with valueRequired 3 uses "181.B", and with
        // valueRequired 1 it uses "181.Ba".
        switch (type)
        {
            case SpecialType.Lock:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181" : "181a"), valueRequired);
                valueToWatch = () => StatManager.LockCardsUsed;
                break;
            case SpecialType.Battery:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.B" : "181.Ba"), valueRequired);
                valueToWatch = () => StatManager.BatteryPickupsUsed;
                break;
            case SpecialType.Clock:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.C" : "181.Ca"), valueRequired);
                valueToWatch = () => StatManager.ClockPickupsUsed;
                break;
            case SpecialType.Chip:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.A" : "181.Aa"), valueRequired);
                valueToWatch = () => StatManager.ChipPickupsUsed;
                break;
            case SpecialType.Bomb:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.D" : "181.Da"), valueRequired);
                valueToWatch = () => StatManager.BombPickupsUsed;
                break;
            case SpecialType.Key:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.E" : "181.Ea"), valueRequired);
                valueToWatch = () => StatManager.KeyPickupsUsed;
                break;
            case SpecialType.Brick:
                Text = string.Format(Localization.Get(valueRequired > 1 ? "181.F" : "181.Fa"), valueRequired);
                valueToWatch = () => StatManager.BrickPickupsUsed;
                break;
            // Reached only for an integer outside the listed enum members, since every member has
            // a case. It logs the GameObject name, and no getter is assigned here.
            default:
                Debug.LogError("Choose a Pickup to track on "+gameObject.name+"'s Challenge!");
                break;
        }
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();

        // Subscribing and unsubscribing both depend on this field, so it must not change between
        // Initialize and Deinitialize or the handlers will not be removed to match.
        if (explainChallengePopup != null)
        {
            ChallengePopup.ChallengePopupStarted += ChallengePopupStartedCallback;
            ChallengePopup.ChallengePopupHiding += ChallengePopupHidingCallback;
        }
    }

    protected override void DeinitializeInternal()
    {
        base.DeinitializeInternal();

        if (explainChallengePopup != null)
        {
            ChallengePopup.ChallengePopupStarted -= ChallengePopupStartedCallback;
            ChallengePopup.ChallengePopupHiding -= ChallengePopupHidingCallback;
        }
    }

    private void ChallengePopupStartedCallback()
    {
        // Checked again because the handler can still be attached when the field is later cleared.
        if (explainChallengePopup != null)
            explainChallengePopup.Activate();
    }

    private void ChallengePopupHidingCallback()
    {
        if (explainChallengePopup != null)
            explainChallengePopup.Deactivate();
    }
}
