/*
 * A banner label that is hidden on Awake and shown with one of two localized titles, one for each
 * activate method.
 */
using UnityEngine;

public class PowerupSelectionListBanner : MonoBehaviour
{
	public UILabel title;

	private void Awake()
	{
		title.enabled = false;
	}

	public void ActivateAsDiscountBanner()
	{
		title.enabled = true;
		title.text = Localization.Get("331");	
	}

	public void ActivateAsNormalBanner()
	{
		title.enabled = true;
		title.text = Localization.Get("332");	
	}
}
