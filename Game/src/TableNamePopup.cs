/*
 * Asks for a table name before a table is created, showing how many invitations the selection
 * sends and the jackpot for that table size, then reports the name or a cancellation through its
 * events.
 */
using System;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class TableNamePopup : ScalingPopup
{
    public event Action<string> NameSubmitted;
    public event Action NamingCancelled;

    [SerializeField]
    private UILabel jackpotLabel;

    [SerializeField]
    private UILabel invitesLabel;

    [SerializeField]
    private UIInput inputBox;

    [SerializeField]
    private InputHelper inputHelper;

    public override void Show()
    {
        int tableSize = ScreenManager.InviteScreen.friendsList.SelectedFriends.Count;
        // Shows one less than the selected count, e.g. 4 selected gives 3.
        invitesLabel.text = (tableSize - 1).ToString();

        Rewards.Data rewardTiers = Rewards.GetRewardTier(tableSize);
        int total = 0;

        // The jackpot is the sum of every amount in the reward tier, e.g. amounts 100, 50 and 25
        // give 175.
        for (int i = 0; i < rewardTiers.rewards.Length; i++)
        {
            total += rewardTiers.rewards[i];
        }

        jackpotLabel.text = total.ToString();
        // Subscribed on each Show and removed in Hide, so each opening keeps exactly one handler.
        inputHelper.InputSubmitted += TableNamedHandler;
        base.Show();
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();
        inputBox.isSelected = true;
    }

    public override void Hide()
    {
        inputHelper.InputSubmitted -= TableNamedHandler;
        base.Hide();
    }

    private void TableNamedHandler(string text)
    {
        Hide();
        if (NameSubmitted != null) NameSubmitted(text);
    }

    public void CancelNaming()
    {
        Hide();
        if (NamingCancelled != null) NamingCancelled();
    }
}
