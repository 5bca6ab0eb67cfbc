/*
 * One inventory slot button. SetType shows a powerup's sprite and enables the button, and Clear
 * marks the slot empty with PowerupType.Num and disables it. Clicks go out through the static
 * PowerupClicked event, which the selection screens subscribe to.
 */
using UnityEngine;
using System;

public class PowerupSelectionInventoryPowerup : MonoBehaviour
{
	public int positionInInventory;

	[SerializeField] private UIButton button;

	public static event Action<PowerupSelectionInventoryPowerup> PowerupClicked;

	public PowerupType Type { get; private set; }

	private void OnClick()
	{
		if(PowerupClicked != null) {
			PowerupClicked(this);
		}
	}

	public void SetType(PowerupType type)
	{
		Type = type;
		button.normalSprite = PowerupManager.PowerupSprite(type); 
		button.isEnabled = true;
	}

	public void Clear()
	{
		Type = PowerupType.Num;
		button.normalSprite = "Powerup_Empty";
		button.isEnabled = false;
	}
}
