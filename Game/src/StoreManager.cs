/*
 * Shows the player's chip count as "x" plus the number on coinDisplayLabel, filled in Awake and
 * refreshed by UpdateCoinDisplay.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class StoreManager : MonoBehaviour {
	public UILabel coinDisplayLabel;
	
	public static StoreManager Instance;
	
	//Function
	public void Awake() {
		Instance = this;
		coinDisplayLabel.text = "x" + UserData.Chips.ToString();
	}

	public void UpdateCoinDisplay() {
		coinDisplayLabel.text = "x" + UserData.Chips.ToString();
	}
}
