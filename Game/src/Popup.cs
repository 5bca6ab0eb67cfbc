/*
 * Base popup that shows or hides by activating or deactivating all children of its game object.
 */
using UnityEngine;

public class Popup : MonoBehaviour 
{
	public virtual void Show()
	{
		NGUITools.SetActiveChildren(gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActiveChildren(gameObject, false);
	}
}
