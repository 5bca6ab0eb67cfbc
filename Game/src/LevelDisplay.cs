/*
 * Shows UserData.Lives in a label, refreshing on enable, on profile changes and on life changes.
 * The virtual hooks let subclasses add more fields, and a missing label is skipped.
 */
using UnityEngine;

public class LevelDisplay : MonoBehaviour
{
    [SerializeField] protected UILabel currentLevelLabel;

    protected virtual void OnEnable()
    {
        UpdateData();
        UserData.ProfileChanged += UpdateData;
        ProgressionManager.OnLifeChange += UpdateData;
    }

    protected virtual void OnDisable()
    {
        UserData.ProfileChanged -= UpdateData;
        ProgressionManager.OnLifeChange -= UpdateData;
    }

    protected virtual void UpdateData()
    {
        if (currentLevelLabel != null)
        {
            currentLevelLabel.text = UserData.Lives.ToString();
        }
    }
}
