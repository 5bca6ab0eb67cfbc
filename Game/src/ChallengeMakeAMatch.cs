/*
 * Tracks how many matches of one MatchType StatManager has recorded, setting the goal text per
 * type and passing the getter to ChallengeValueWatcher. When explainChallengePopup is assigned, it
 * activates and deactivates that tutorial popup in step with ChallengePopup's started and hiding
 * events. The base setup and teardown run before the popup subscriptions are added or removed.
 */
using UnityEngine;

public class ChallengeMakeAMatch : ChallengeValueWatcher
{
	public MatchType Match;

    public TutorialPopup explainChallengePopup;

	void Awake()
	{
		// Each type uses its plain key when valueRequired is greater than 1 and its "a" key
		// otherwise. For example, Pair with valueRequired 1 uses "162a".
		switch (Match)
		{
			
		case (MatchType.None):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "179" : "179a"), valueRequired);
			break;
		case (MatchType.Pair):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "162" : "162a"), valueRequired);
			break;
		case (MatchType.TwoPair):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "164" : "164a"), valueRequired);
			break;
		case (MatchType.ThreeOfAKind):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "163" : "163a"), valueRequired);
			break;
		case (MatchType.FourOfAKind):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "168" : "168a"), valueRequired);
			break;
        case (MatchType.FiveOfAKind):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "169" : "169a"), valueRequired);
			break;
		case (MatchType.Flush):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "165" : "165a"), valueRequired);
			break;
		case (MatchType.Straight):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "167" : "167a"), valueRequired);
			break;
		case (MatchType.FullHouse):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "166" : "166a"), valueRequired);
			break;
		case (MatchType.StraightFlush):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "170" : "170a"), valueRequired);
			break;
		case (MatchType.RoyalFlush):
			Text = string.Format(Localization.Get(valueRequired > 1 ? "171" : "171a"), valueRequired);
			break;
		}
		
		// The lambda looks up MatchStats by Match every time it runs, so the watcher sees the live
		// count rather than a value captured in Awake.
		valueToWatch = () => StatManager.MatchStats[Match];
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
