/*
 * Lets code that is not a MonoBehaviour start coroutines on a hidden CoroutineRunner object that
 * is created on first use.
 */
using System.Collections;
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
	private static GameObject _dummyObject;

	private static GameObject DummyObject
	{
		get
		{
			// Unity's == null is also true for a destroyed object, so a destroyed runner gets
			// recreated.
			if (_dummyObject == null)
			{
				_dummyObject = new GameObject("CoroutineRunner", typeof(CoroutineRunner));
			}
			return _dummyObject;
		}
	}

	public static void RunCoroutine(IEnumerator coroutine)
	{
		DummyObject.GetComponent<CoroutineRunner>().RunCoroutinePrivate(coroutine);
	}

	private void RunCoroutinePrivate(IEnumerator coroutine)
	{
		StartCoroutine(coroutine);
	}
}
