/*
 * Builds the scrolling list of the player's tables under an NGUI grid, switching between
 * placeholder rows, a loading row and real table rows. UserData and TableManager events drive
 * GoToState, which records the state and, if the object is active, calls UpdateDisplay.
 * UpdateDisplay dispatches to a Show method and then records the state as previousActiveState.
 * Each Show method rebuilds its rows only when the state changed or tableListIsDirty is set, so
 * repeated events in the same state stay cheap. The optional ad row and the join-public-game row
 * are tracked outside instantiatedObjects but are destroyed along with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class TableList : MonoBehaviour {
	#region Fields & Properties

	private enum TableListState {
		None,
		ShowPlaceholders,
		Loading,
		ShowTables
	}
	
	[SerializeField] 
	private bool useLoadingItem;

	[SerializeField] 
	private bool showAdInList = false;

	[SerializeField] 
	private ListPosition adPosition;

	[SerializeField] 
	private GameObject adItemPrefab;

	[SerializeField] 
	private GameObject tableListItemPrefab;

	[SerializeField] 
	private int numberOfPlaceholderItems = 5;
	
	[SerializeField]
	private GameObject tableListItemPlaceholderPrefab;
	
	[SerializeField]
	private GameObject tableListItemLoadingPrefab;
	
	[SerializeField]
	private GameObject joinPublicGameButtonPrefab;	

	[SerializeField] 
	private UIPanel panel;
	
	[SerializeField]
	private UIScrollView scrollView;
	
	[SerializeField]
	private UIGrid grid;
	
	private GameObject adItem;
	private GameObject joinPublicGameItem;

	/// <summary>
	/// Rows this list owns for placeholders, loading or tables; the ad and join rows are held
	/// separately in adItem and joinPublicGameItem.
	/// </summary>
	private List<GameObject> instantiatedObjects = new List<GameObject>();
	
	/// <summary>
	/// Forces the next Show call to rebuild even when the state is unchanged; it starts true so the
	/// first build always happens.
	/// </summary>
	private bool tableListIsDirty = true;

	private TableListState currentState;
	/// <summary>
	/// State last passed through UpdateDisplay; it starts as None, which differs from every
	/// displayable state, so the first display always rebuilds.
	/// </summary>
	private TableListState previousActiveState;

	private void GoToState(TableListState newState, bool updateScrollView = true) 
	{
		currentState = newState;

        switch(newState)
        {
            case TableListState.ShowPlaceholders:
                break;

            case TableListState.Loading:
                break;

            case TableListState.ShowTables:
                // For online players, re-entering ShowTables must rebuild so newly loaded or
                // created tables appear; an unchanged state alone would not trigger it.
                if(UserData.IsOnlinePlayer)
                {
                    tableListIsDirty = true;
                }
                break;

        }
        
		// While inactive only the state is stored; OnEnable calls UpdateDisplay later to apply it.
		if (gameObject.activeInHierarchy) {
			UpdateDisplay();
		}

		if (updateScrollView)
			scrollView.ResetPosition();
	}
	#endregion
	#region Monobehaviour Functions
	private void Awake() {	
		UserData.UserDataDownloading += TablesLoadingHandler;
		UserData.UserDataLoadSuccess += TablesLoadedSuccessHandler;
		UserData.UserDataLoadFailure += TablesLoadedFailureHandler;
		UserData.UserDataUnloaded += TablesLoadedFailureHandler;
		TableManager.UpdatingUserTables += TablesLoadingHandler;
		TableManager.CreateTableSuccess += TableCreatedHandler;
		TableManager.UpdateUserTablesSuccess += TablesLoadedSuccessHandler;
		TableManager.UpdateUserTablesFailure += TablesLoadedFailureHandler;
				
		// The starting state comes from what UserData already reports, since events raised before
		// Awake were not received; the scroll view is left unreset here.
		if (UserData.IsUserDataDownloading) {
			GoToState(TableListState.Loading, false);
		} else if (UserData.IsOnlinePlayer && UserData.IsUserDataLoaded) {
			GoToState(TableListState.ShowTables, false);
		} else {
			GoToState(TableListState.ShowPlaceholders, false);
		}
	}

    private void Update()
    {
		// Checks table expiry every frame while this component is enabled.
		TableManager.MonitorTablesForExpiration(-1);
    }

	private void OnEnable() 
	{
		UpdateDisplay();
	}

	private void OnDisable() 
	{
		// The scroll position is reset only when leaving through a screen change, so the list
		// comes back at y 0.
		if (ScreenManager.CurrentScreen == GameScreenType.Changing)
			ResetScrollPosition();
	}

	private void OnDestroy() 
	{
		UserData.UserDataDownloading -= TablesLoadingHandler;
		UserData.UserDataLoadSuccess -= TablesLoadedSuccessHandler;
		UserData.UserDataLoadFailure -= TablesLoadedFailureHandler;
		UserData.UserDataUnloaded -= TablesLoadedFailureHandler;
		TableManager.UpdatingUserTables -= TablesLoadingHandler;
		TableManager.CreateTableSuccess -= TableCreatedHandler;
		TableManager.UpdateUserTablesSuccess -= TablesLoadedSuccessHandler;
		TableManager.UpdateUserTablesFailure -= TablesLoadedFailureHandler;
	}
	#endregion
	#region Functions

	private void UpdateDisplay() 
	{
		switch (currentState)
        {
            case TableListState.ShowPlaceholders:
                ShowPlaceholders();
                break;

            case TableListState.Loading:
                ShowLoading();
                break;

            case TableListState.ShowTables:
                ShowTables();
                break;
		}

		// Recorded after the Show call so each Show method compares against the state that was
		// last displayed.
		previousActiveState = currentState;
	}
	
	private void DestroyInstantiatedObjects() {
		foreach (GameObject gameObjectInstance in instantiatedObjects) {
			Destroy(gameObjectInstance);
		}
		
		instantiatedObjects.Clear();
		
		DestroyAdItem();
		DestroyJoinPublicGameItem();
	}
	
	private void AddTableItem(PokerTableResponse table, int index) 
	{
        // try to use existing items
        GameObject tableListItem = null;
		// Reuses the row at this index when one exists and instantiates only when the list is
		// shorter; either way the row is renamed and refilled.
		if (index < instantiatedObjects.Count) {
            tableListItem = instantiatedObjects[index];
		} else {
			// add a new item
			tableListItem = NGUITools.AddChild(grid.gameObject, tableListItemPrefab);
			instantiatedObjects.Add(tableListItem);
		}
        // Names carry the slot index, e.g. index 1 gives c1_Table, while the join row uses b0
        // Table and placeholders start at d0_Placeholder.
        tableListItem.name = "c" + index.ToString() + "_Table";
        tableListItem.GetComponent<TableListItem>().UpdateDisplay(table);
	}
	
	private void AddAdItem() 
	{
        // only one ad at a time
		if (showAdInList && AdManager.AllowAdColonyAds && adItem == null) {
            adItem = NGUITools.AddChild(grid.gameObject, adItemPrefab);

			// Only the name prefix depends on position: in alphabetical order '_' comes before the
			// lowercase b, c and d prefixes of other rows and 'z' after them.
			if (adPosition == ListPosition.Last) {
				adItem.name = "z" + adItem.name;
			} else {
				adItem.name = "_" + adItem.name;
			}
		}
	}
	
	private void AddJoinPublicTableItem(int index) {
		// The join row is created once and kept; repeat calls only rename it to the given index.
		if (joinPublicGameItem == null) {
			joinPublicGameItem = NGUITools.AddChild(grid.gameObject, joinPublicGameButtonPrefab);
		}
        joinPublicGameItem.name = "b" + index.ToString() + " Table";
	}
	
	private void ShowPlaceholders() {
		
		if (previousActiveState != currentState || tableListIsDirty) {
            DestroyInstantiatedObjects();
            AddAdItem();

            int index = 0;
            // The join row is offered only when the player is not already on a public table, and
            // it shifts the following rows by one index.
            if (!TableManager.IsOnAPublicTable())
            {
                AddJoinPublicTableItem(index);
                ++index;
            }

			// The placeholder count is numberOfPlaceholderItems, 5 by default, whatever the number
			// of tables.
			for (int i = 0; i < numberOfPlaceholderItems; ++i) {
				GameObject tableListItem = NGUITools.AddChild(grid.gameObject, tableListItemPlaceholderPrefab);
				instantiatedObjects.Add(tableListItem);

				tableListItem.name = "d" + i + "_Placeholder";
			}
			
			tableListIsDirty = false;
			// Asks the grid to lay out the newly added children.
			grid.repositionNow = true;
		}
	}
	
	private void ShowLoading() {
		// Only the first entry into Loading clears the list; further loading events while already
		// in Loading keep the rows and remove just the join row.
		if (previousActiveState != currentState) {
			DestroyInstantiatedObjects();

			if (useLoadingItem) {
				GameObject loadingItem = NGUITools.AddChild(grid.gameObject, tableListItemLoadingPrefab);
				// Offsets the row by the grid's own y, e.g. a grid at y 80 places the row at (0,
				// -80, 0) in grid space.
				loadingItem.transform.localPosition = grid.transform.localPosition.y * Vector3.down;
				instantiatedObjects.Add(loadingItem);
			}
		} else {
			DestroyJoinPublicGameItem();
		}
	}
	
	private void ShowTables() {
		if (previousActiveState != currentState || tableListIsDirty) {
			if (previousActiveState != currentState || tableListIsDirty) {
				DestroyInstantiatedObjects();
			}

			AddAdItem();

            int index = 0;

            if (!TableManager.IsOnAPublicTable())
            {
                AddJoinPublicTableItem(index);
                ++index;
            }

			// Table rows follow the join row when it is shown, so three tables then land at
			// indices 1 to 3.
			for (int i = 0; i < TableManager.UserTables.Count; ++i) 
            {
                AddTableItem(TableManager.UserTables[i], i + index);
			}
			
			// Removes rows from the end until instantiatedObjects holds at most the table count
			// plus one.
			while (instantiatedObjects.Count > TableManager.UserTables.Count + 1) {
				Destroy(instantiatedObjects[instantiatedObjects.Count - 1]);
				instantiatedObjects.RemoveAt(instantiatedObjects.Count - 1);
			}
			
			tableListIsDirty = false;
			grid.repositionNow = true;
		}else{
			//loop through instantiated objects and have them re-evaluate;
			for(int i = 0; i < instantiatedObjects.Count; ++i)
            {
				//reset the display
				instantiatedObjects[i].GetComponent<TableListItem>().ResetDisplay();
			}
		}
	}

	//resetting the scroll position accounts for the ad showing up, which probably would change the bounds of the scrollview
	private void ResetScrollPosition() 
	{
		// stop the scroll view from scrolling
		scrollView.currentMomentum = Vector3.zero;

		try 
		{
			// DisableSpring is wrapped so an exception only logs a warning and the position and
			// clip resets below still run.
			scrollView.DisableSpring();
		}
		catch(Exception e)
		{
			Debug.LogWarning("TableList::ResetScrollPosition - Exception: " + e.Message);
		}

		// Moves the scroll view back to y 0 while keeping x and z.
		Vector3 newPosition = scrollView.transform.localPosition;
		newPosition.y = 0;
		scrollView.transform.localPosition = newPosition;

		// stop the panel from clipping what's already showing
		panel.clipOffset = Vector2.zero;
	}
	
	private void DestroyAdItem() {
		if (adItem != null) {
			Destroy(adItem);
			adItem = null;
		}	
	}
	
	private void DestroyJoinPublicGameItem() {
		if (joinPublicGameItem != null) {
			Destroy(joinPublicGameItem);
			joinPublicGameItem = null;
		}
	}
	#endregion
	#region Event Handlers
	
	private void TablesLoadingHandler() 
	{
		GoToState(TableListState.Loading);
	}

	private void TablesLoadedSuccessHandler() 
	{
		GoToState(TableListState.ShowTables);
	}

	private void TablesLoadedFailureHandler() 
	{
		// After a failed load or an unload, online players still see whatever tables TableManager
		// holds; everyone else gets placeholders.
		if (UserData.IsOnlinePlayer) {
			GoToState(TableListState.ShowTables);
		} else {
			GoToState(TableListState.ShowPlaceholders);
		}
	}

	private void TableCreatedHandler(PokerTableResponse newTable) 
	{
		// A new table re-enters ShowTables, which marks the list dirty for online players so the
		// new table gets a row.
		GoToState(TableListState.ShowTables);
	}
	
	private void SinglePlayerTableChanged() {
		// Marks the list dirty and redraws the current state directly, without changing state or
		// resetting the scroll view.
		tableListIsDirty = true;

		UpdateDisplay();
	}
	
	#endregion
}
