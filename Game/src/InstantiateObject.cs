/*
 * On click, adds a copy of the prefab under the object found by the name in instantiateUnder, then
 * optionally sends itself Hide.
 */
using UnityEngine;

public class InstantiateObject : MonoBehaviour
{
	public GameObject objectToInstantiate;
	public string instantiateUnder;
	public bool hideWhenFinished;

	void OnClick()
	{
		NGUITools.AddChild(GameObject.Find(instantiateUnder).gameObject, objectToInstantiate);

		if(hideWhenFinished)
		{
			gameObject.SendMessage("Hide");
		}
	}
}
