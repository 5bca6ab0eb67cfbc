/*
 * Shows the warning object while user data is unsynced, applying the current state on enable and
 * then following sync events until disabled.
 */
using UnityEngine;

public class SyncIndicator : MonoBehaviour
{
	[SerializeField]
	private GameObject warningObject;

	private void OnEnable()
	{
		SyncStateChangedHandler(UserData.IsSynced);
		UserData.SyncStateChanged += SyncStateChangedHandler;
	}

	private void OnDisable()
	{
		UserData.SyncStateChanged -= SyncStateChangedHandler;
	}

	private void SyncStateChangedHandler(bool isSynced)
	{
		this.warningObject.SetActive(!isSynced);
	}
}
