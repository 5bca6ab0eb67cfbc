/*
 * Loss variant of the table status popup: not a win, it plays the TableLost sound on activation
 * and does nothing on animate-out or deactivate.
 */
using UnityEngine;

public class TableLostPopup : TableStatusPopup
{
    #region Overrides

    protected override bool IsWinPopup()
    {
        return false;
    }

    protected override void ActivateInternal()
    {
            GameManager.SoundManager.PlaySound("TableLost", 1f);
    }

    protected override void AnimateOutInternal()
    {
    }

    protected override void DeactivateInternal()
    {
    }
    #endregion
}
