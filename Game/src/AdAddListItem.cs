/*
 * Adds a single ad entry, built from adItemPrefab, as a child of this object and removes it again.
 * The child's name is prefixed according to adPosition. ADCVideoZone only pairs a zone id string
 * with a zone type.
 */
using UnityEngine;

public class AdAddListItem : MonoBehaviour
{
	public ListPosition adPosition;
	public GameObject adItemPrefab;
	private GameObject adItem;
	public bool autoAddAtAwake = true; //allow controlled addition	
	public bool showAd = true; //allow in game control of anchor visibility
	
    void Awake()
    {
        if (autoAddAtAwake)
            AddAdItem();
    }
	
	public void AddAdItem()
	{
		// Creates at most one item: while adItem is set, repeat calls do nothing, and either
		// showAd or the ad manager's flag can block creation.
		if (showAd && AdManager.AllowAdColonyAds && adItem == null)
        {
			adItem = NGUITools.AddChild(gameObject, adItemPrefab);
			if(adPosition == ListPosition.Last)
				adItem.name = "z" + adItem.name;
			else
				adItem.name = "_" + adItem.name;
        }
    }
	
	public void DestroyAdItem()
	{
		if (adItem != null) 
		{
			Destroy(adItem);
			adItem = null;
		}
	}
}

public class ADCVideoZone
{
	public ADCVideoZoneType zoneType;
	public string zoneId = string.Empty;
	
	public ADCVideoZone (string newZoneId,ADCVideoZoneType newVideoZoneType) {
        zoneId = newZoneId;
        zoneType = newVideoZoneType;
    }
}
