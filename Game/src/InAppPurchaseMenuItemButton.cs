using UnityEngine;

/// <summary>
/// One store row; PurchaseChipsPopup fills its text from the store item with the same id, and a
/// click starts the purchase of that item.
/// </summary>
public class InAppPurchaseMenuItemButton : MonoBehaviour
{
	[SerializeField]
	private string itemId;
	[SerializeField]
	private UILabel descriptionLabel;

	public UILabel priceLabel;

	public string ItemId
	{
		get { return itemId; }
		set { itemId = value; }
	}

	public void SetDescription(string description)
	{
		descriptionLabel.text = description;
	}

	void OnClick()
	{
		InAppPurchaseManager.PurchaseItem(ItemId);
	}
}
