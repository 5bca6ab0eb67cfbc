/*
 * On click, sends the Show message to the target object's components.
 */
using UnityEngine;

public class ShowObject : MonoBehaviour
{
	public GameObject objectToShow;

	void OnClick()
	{
		objectToShow.SendMessage("Show");
	}
}
