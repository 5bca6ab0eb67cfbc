/*
 * Keeps a chip-count label in step with UserData and spawns a coloured "+N" or "-N" flyout at the
 * chip stash whenever the count changes by a nonzero amount. OnEnable seeds the last-seen count
 * before refreshing, so enabling never produces a flyout. After that, each ChipsChanged value is
 * compared against the stored count. Clicking opens the purchase popup on its Coins tab.
 */
using UnityEngine;

public class ChipDisplay : MonoBehaviour
{
    [SerializeField] private UILabel label;

    [SerializeField] private GameObject flyoutLabelPrefab;
    [SerializeField] private int flyoutLabelDepth;

    /// <summary>
    /// Static, so every ChipDisplay shares it: the first subscribed handler to run consumes the
    /// difference and later ones see zero, so each change gives one flyout.
    /// </summary>
    private static int lastChipCount;

    [SerializeField] private Color chipsIncreasedColor = Color.green;
    [SerializeField] private Color chipsDecreasedColor = Color.red;

    void OnEnable()
    {
        lastChipCount = UserData.Chips;

        ChipsChangedHandler(UserData.Chips);
        UserData.ChipsChanged += ChipsChangedHandler;
        UserData.ProfileChanged += ProfileChangedHandler;
    }

    void OnDisable()
    {
        UserData.ChipsChanged -= ChipsChangedHandler;
        UserData.ProfileChanged -= ProfileChangedHandler;
    }

    void OnClick()
    {
        // log add chips clicked
        AnalyticsManager.LogAddChipsClicked(UserData.Chips, ScreenManager.CurrentScreen,
                                            UserData.OverallScenarioProgress);

        // show purchase chips (coins) popup
        ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
        ReferenceManager.Object.PurchaseChipsPopup.Show();
    }

    private void ChipsChangedHandler(int numChips)
    {
        // E.g. 120 then 150 gives 30. ProfileChangedHandler refreshes the label without updating
        // this count.
        int changed = numChips - lastChipCount;
        lastChipCount = numChips;

        if (changed != 0)
        {
            FlyoutLabel flyoutLabel = NGUITools.AddChild(UIManager.DialogPanel, flyoutLabelPrefab)
                .GetComponent<FlyoutLabel>();

            Vector3 position = UIManager.ChipStashLocation;
            // Only x and y come from the stash location; the flyout keeps its own z.
            position.z = flyoutLabel.transform.position.z;
            flyoutLabel.transform.position = position;

            Color color = changed > 0 ? chipsIncreasedColor : chipsDecreasedColor;
            // "+#;-#;0" formats 30 as "+30" and -30 as "-30".
            flyoutLabel.Activate(changed.ToString("+#;-#;0"), color, flyoutLabelDepth);
        }

        label.text = numChips.ToString();
    }

    private void ProfileChangedHandler()
    {
        label.text = UserData.Chips.ToString();
    }
}
