/*
 * On click, sends the Hide message to the target object's components.
 */
using UnityEngine;

public class HideObject : MonoBehaviour
{
	public GameObject objectToHide;

	void OnClick()
	{
		objectToHide.SendMessage("Hide");
	}
}
