/*
 * Manual refresh control for the player's table list: clicking asks TableManager to retrieve
 * tables, and the button is disabled while an update runs and re-enabled on success or failure. It
 * is shown only for online players, checked in Awake and again on each profile change.
 * Subscriptions last from Awake to OnDestroy, so they keep working while the object is inactive.
 */
using UnityEngine;

public class RefreshTablesButton : MonoBehaviour 
{
	[SerializeField]
	private UIButton refreshButton;
	
	private void Awake() 
	{
		TableManager.UpdatingUserTables += UpdatingTablesHandler;
		TableManager.UpdateUserTablesSuccess += UpdateTablesCompleteHandler;
		TableManager.UpdateUserTablesFailure += UpdateTablesCompleteHandler;
		
		UserData.ProfileChanged += ProfileChangedHandler;
		
		UpdateButtonState();
	}
	
	private void OnDestroy() 
	{
		TableManager.UpdatingUserTables -= UpdatingTablesHandler;
		TableManager.UpdateUserTablesSuccess -= UpdateTablesCompleteHandler;
		TableManager.UpdateUserTablesFailure -= UpdateTablesCompleteHandler;
		
		UserData.ProfileChanged -= ProfileChangedHandler;		
	}
	
	public void OnClick() 
	{
		TableManager.RetrieveUserTables();
	}
	
	private void UpdateButtonState() 
	{
		refreshButton.gameObject.SetActive(UserData.IsOnlinePlayer);
	}
	
	private void UpdatingTablesHandler() 
	{
		refreshButton.isEnabled = false;
	}
	
	private void UpdateTablesCompleteHandler() 
	{
		refreshButton.isEnabled = true;
	}
	
	private void ProfileChangedHandler() 
	{
		UpdateButtonState();
	}
}
