/*
 * Searches every UISprite under root, including inactive ones, for sprites that draw a given
 * sprite from a given atlas. It stores their game objects in references so they can be inspected.
 */
using UnityEngine;
using System.Collections.Generic;

public class  SpriteReferenceFinder : MonoBehaviour
{
	[HideInInspector]public GameObject root;
	
	public GameObject[] references;
	
	public void FindReferences (UIAtlas atlas, string spriteName)
	{
		if (root == null)
		{
			Debug.LogWarning("SpriteReferenceFinder::FindReferences - Null root.");
			return;
		}
		
		Debug.Log("SpriteReferenceFinder::FindReferences - Starting search...");
		
		List<GameObject>	referencesList 	= new List<GameObject>();
		UISprite[] 			gussiSprites 	= root.GetComponentsInChildren<UISprite>(true);
		
		if (gussiSprites != null)
		{
			for (int n = 0; n < gussiSprites.Length; ++n)
			{
				// Atlases are matched by name, so a different atlas object with the same name also
				// counts.
				if ( gussiSprites[n].atlas != null 
				    && gussiSprites[n].atlas.name == atlas.name
				    && gussiSprites[n].spriteName == spriteName)
				{
					referencesList.Add(gussiSprites[n].gameObject);
				}
			}
			
			// Replaces the previous results instead of adding to them.
			references = referencesList.ToArray();
		}
		
		Debug.Log("SpriteReferenceFinder::FindReferences - Ending search. Found " 
		          + ((references != null) ? references.Length.ToString() : "0")
		          + " objects for the " + atlas.name + " atlas and " + spriteName + " sprite");
	}
}
