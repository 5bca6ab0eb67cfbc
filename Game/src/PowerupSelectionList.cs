using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Grid of powerups for the multiplayer screen, ordered by name so that discounted entries come
/// first.
/// </summary>
public class PowerupSelectionList : MonoBehaviour
{
	public List<PowerupSelectionListPowerup> ItemList
	{
		get { return itemList; }
		private set { itemList = value; }
	}

	[SerializeField] private GameObject powerUpSelectionListItemPrefab;
	[SerializeField] private UIGrid grid;
	
	private List<PowerupSelectionListPowerup> itemList = new List<PowerupSelectionListPowerup>();

	private void Awake()
	{
		List<PowerupType> powTypes = new List<PowerupType>();
		// Loops over enum values from AutoMatchClear up to but not including Num, leaving out
		// singleplayer-only types.
		for(PowerupType i = PowerupType.AutoMatchClear; i < PowerupType.Num; i++) {
			if (!PowerupManager.IsPowerupSingleplayerOnly(i)) {
				powTypes.Add(i);
			}
		}
		AddPowerupTypesToGrid(powTypes);
		grid.Reposition();
	}

	public void UpdateDisplay()
	{
		ReOrderItemsByDiscount();
		for(int i=0; i<itemList.Count; i++) {
			itemList[i].UpdateDisplay();
		}
	}
	
	public GameObject GetPowerupGridObjectEntry(PowerupType pow)
	{
		for(int i=0; i<itemList.Count; i++) {
			if(itemList[i].powerupType == pow) {
				return itemList[i].gameObject;
			}
		}
		Debug.LogError("PowerupSelectionList::GetPowerupGridObjectEntry - Requested a powerup type that doesn't exist in the powerup screen list: " + pow);
		return null;
	}

	private int PowerupComparer(PowerupType a, PowerupType b)
	{
		// Sorts from highest cost to lowest: costs 50 and 30 give a negative value for (50, 30),
		// so 50 sorts first.
		return PowerupManager.PowerupCost(b) - PowerupManager.PowerupCost(a);
	}

	private void AddPowerupTypesToGrid(List<PowerupType> pows)
	{
		foreach(PowerupType type in pows) {
			//create the entry
			GameObject newEntry = NGUITools.AddChild(gameObject, powerUpSelectionListItemPrefab);
			PowerupSelectionListPowerup newListItem = newEntry.GetComponent<PowerupSelectionListPowerup>();
			newListItem.Setup(type);
			itemList.Add(newListItem);
		}
	}

	private string GenerateItemName(int count)
	{
		// Zero-padded so names sort the same way as numbers: item02 before item10.
		return string.Format("item{0:00}", count);
	}

	/// <summary>
	/// The grid places children by name, so renaming them in order and then calling Reposition
	/// changes the order on screen.
	/// </summary>
	private void ReOrderItemsByDiscount()
	{
		//get a list of all the real power types, we are going to move the entries in the existing gui list around to match them
		List<PowerupType> drawList = new List<PowerupType>();
		for (PowerupType i = PowerupType.AutoMatchClear; i < PowerupType.Num; i++) {
			drawList.Add(i);
		}
		//order them by cost, highest first
		drawList.Sort(PowerupComparer);

		List<PowerupType> discounted = drawList.Where(p => PowerupManager.PowerupIsDiscounted(p)).ToList();
		List<PowerupType> notDiscounted = drawList.Where(p => !PowerupManager.PowerupIsDiscounted(p)).ToList();

		//discounted should always be at the top of the list
		int count = 0;
		//-----do discounted first
		if (discounted.Count > 0) {
			// Names follow the order of itemList, not the cost-sorted drawList, so the cost sort
			// does not reach the screen.
			for (int i=0; i<itemList.Count; i++) {
				if (discounted.Contains(itemList[i].powerupType)) {
					//this item is discounted, so it goes at the top
					itemList[i].gameObject.name = GenerateItemName(count);
					count++;
				}
			}
		}

		//-----do not discounted next
		if (notDiscounted.Count > 0) {
			for (int i=0; i<itemList.Count; i++) {
				if (notDiscounted.Contains(itemList[i].powerupType)) {
				itemList[i].gameObject.name = GenerateItemName(count);
					count++;
				}
			}
		}

		grid.Reposition();
	}
}
