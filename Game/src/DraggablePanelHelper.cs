/*
 * Resets the attached scroll view's position once, in Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
public class DraggablePanelHelper : MonoBehaviour 
{
	void Start()
	{
		GetComponent<UIScrollView>().ResetPosition();
	}
}
