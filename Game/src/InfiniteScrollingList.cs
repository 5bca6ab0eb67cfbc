using System;
using UnityEngine;

/// <summary>
/// Must use Use widget scroll bar for this to work. And can't use a panel with a scroll view component
/// </summary>
public class InfiniteScrollingList : MonoBehaviour
{

  /// <summary>
  /// Recycles a fixed pool of positioningItems through a linked list to show any number of rows;
  /// the scroll view must use a widget scroll bar.
  /// </summary>
  public UIPanel panel;
  public UIScrollView scrollView;
  public UnityEngine.GameObject[] positioningItems;
  public float cellHeight = 100f;

  public delegate int GetItemCountFunctionType();

  private GetItemCountFunctionType getItemCount;
  private System.Action<GameObject, int> fillObject;

  private int startIndex;
  private int endIndex;
  private ListItem firstItem;
  private ListItem lastItem;
  private float scrollThreshold; // Scroll threshold that starts the repositioning when crossed.

  private ListItem[] listItems;

  private Vector3 gridStart = new Vector3(0, 250, 0);

  private float PanelY
  {
    get { return panel.cachedTransform.localPosition.y; }
  }

  private bool CanScroll
  {
    // Example: a 400-high panel at 100 per cell holds 4 rows, so 5 or more items enable recycling.
    get { return getItemCount() > (int)(panel.height / cellHeight); }
  }

  private void Awake()
  {
    listItems = new ListItem[positioningItems.Length];
    for (int i = 0; i < listItems.Length; i++)
    {
      listItems[i] = new ListItem(positioningItems[i]);
    }

    // The first pooled item's editor position becomes the grid origin; positioningItems must be
    // non-empty.
    gridStart = listItems[0].Obj.transform.localPosition;

    float panelSize = panel.height / cellHeight;
    float remainingItems = listItems.Length - panelSize;
    // Threshold is half the pooled rows that don't fit, in pixels. Example: 8 items, panel 4
    // cells: 2 * 100 = 200.
    scrollThreshold = ((remainingItems / 2) * cellHeight);
  }

  // Update is called once per frame
  private void Update()
  {
    // If we've got nothing to fill this object or the panel is too small to need it exit early.
    if (getItemCount == null || fillObject == null || firstItem == null || !CanScroll)
    {
      return;
    }

    float halfHeight = panel.finalClipRegion.w / 2;
    float top = firstItem.Obj.transform.localPosition.y + panel.gameObject.transform.localPosition.y - halfHeight;
    float bottom = lastItem.Obj.transform.localPosition.y + panel.gameObject.transform.localPosition.y + halfHeight;

    // When the top row has moved far enough past the top and more data follows, the top row is
    // moved to the bottom.
    if (top >= scrollThreshold && endIndex + 1 < getItemCount())
    {
      ScrollUp();
    }
    else if (bottom < -(scrollThreshold + 5) && startIndex - 1 >= 0)
    {
      ScrollDown();
    }
  }

  private void OnDisable()
  {
    ClearList();
  }

  // Scrolls the list up without clamping when we are populated
  private void ScrollUp()
  {
    ListItem twoUps = firstItem;
    ListItem twoDowns = lastItem;

    // The recycled node goes one cell below the current last row and is filled with the new
    // endIndex.
    twoUps.Obj.transform.localPosition = twoDowns.Obj.transform.localPosition - new Vector3(0, cellHeight, 0);
    startIndex++;
    endIndex++;

    fillObject(twoUps.Obj, endIndex);

    // The guard keeps a one-node list from losing its firstItem.
    if (twoUps.next != null)
    {
      firstItem = twoUps.next;
      twoUps.next.prev = null;
      twoUps.next = null;
    }

    twoUps.prev = twoDowns;
    twoDowns.next = twoUps;
    lastItem = twoUps;
    scrollView.UpdateScrollbars(true);
  }

  // Scrolls the list down without clamping
  private void ScrollDown()
  {
    ListItem twoUps = firstItem;
    ListItem twoDowns = lastItem;

    // The mirror case: the bottom node moves one cell above the top row and takes startIndex.
    twoDowns.Obj.transform.localPosition = twoUps.Obj.transform.localPosition + new Vector3(0, cellHeight, 0);
    startIndex--;
    endIndex--;

    fillObject(twoDowns.Obj, startIndex);

    if (twoDowns.prev != null)
    {
      lastItem = twoDowns.prev;
      twoDowns.prev.next = null;
      twoDowns.prev = null;
    }

    twoDowns.next = twoUps;
    twoUps.prev = twoDowns;
    firstItem = twoDowns;
    scrollView.UpdateScrollbars(true);
  }

  /// <summary>
  /// Populates the list with the given elements equal to the predefined number of items
  /// </summary>
  public void PopulateList(System.Action<GameObject, int> fillObjectFunc, GetItemCountFunctionType getItemCountFunc)
  {
    if (fillObjectFunc == null || getItemCountFunc == null)
    {
      Debug.LogError("InfiniteScrollingList::PopulateList - Invalid item count or fill functions.");
      return;
    }

    fillObject = fillObjectFunc;
    getItemCount = getItemCountFunc;

    // If we've got no objects exit early
    if (getItemCount() <= 0)
    {
      return;
    }

    enabled = true;
    ClearList();
    startIndex = endIndex = 0;

    // Fills at most listItems.Length rows; pool items beyond the item count stay inactive.
    for (int i = 0; i < getItemCount(); i++)
    {
      // We don't have to worry about resetting endIndex because it always stays
      // one below the total number of items we have.
      listItems[endIndex].Obj.SetActive(true);
      fillObject(listItems[endIndex].Obj, endIndex);
      listItems[endIndex].Obj.transform.localPosition = gridStart - (endIndex * new Vector3(0, cellHeight, 0));

      if (endIndex + 1 < listItems.Length && endIndex + 1 < getItemCount())
      {
        listItems[endIndex].next = listItems[endIndex + 1];
      }
      else
      {
        listItems[endIndex].next = null;
      }
      if (endIndex - 1 >= 0)
      {
        listItems[endIndex].prev = listItems[endIndex - 1];
      }
      else
      {
        listItems[endIndex].prev = null;
      }

      if (endIndex + 1 >= listItems.Length || endIndex + 1 >= getItemCount())
      {
        break;
      }

      endIndex++;
    }

    firstItem = listItems[startIndex];
    lastItem = listItems[endIndex];
    scrollView.ResetPosition();
  }

  // Fast Scrolls to the provided index
  public void FastScroll(int targetIndex)
  {
    if (getItemCount == null || fillObject == null)
    {
      Debug.LogError("InfiniteScrollingList::FastScroll - Null get item cound or fill object functions.");
      return;
    }

    // If we've got no objects exit early
    if (getItemCount() <= 0)
    {
      return;
    }

    int totalCells = getItemCount();
    // The window keeps its size, with the range moved so the target is at its top.
    int totalItems = (endIndex - startIndex) + 1;

    // Move the list view range to be aligned with the target index.
    endIndex = targetIndex + totalItems - 1;
    startIndex = endIndex - totalItems + 1;

    // If we're no longer in the correct range for the number of cells we have move the 
    // range until we are.
    if (startIndex < 0)
    {
      int clampAmount = Mathf.Abs(startIndex);
      startIndex = startIndex + clampAmount;
      endIndex = endIndex + clampAmount;
    }
    else if (endIndex >= totalCells)
    {
      int clampAmount = endIndex - totalCells + 1;
      startIndex = startIndex - clampAmount;
      endIndex = endIndex - clampAmount;
    }

    // Using the target index and the current start index we can now determine our y start position for 
    // the list anchoring it to an index.
    Vector3 nextPos = gridStart + new Vector3(0, (targetIndex - startIndex) * cellHeight, 0);

    // If we're gonna go off the end, snap to the end.
    // We're gonna calculate if we need to snap based off what's going to be visible.
    int visibleCells = (int)Mathf.CeilToInt(panel.height / cellHeight);
    // Near the end of the data, items are placed from a fixed bottom-aligned position.
    if (targetIndex + visibleCells > totalCells)
    {
      nextPos = new Vector3(0, -((panel.height / 2) - (cellHeight / 2)), 0) + new Vector3(0, ((totalItems - 1) * cellHeight) + 52, 0);
    }

    int listIndex = startIndex;
    int count = 0;
    // Positions are assigned in linked-list order, from firstItem on.
    ListItem listItem = firstItem;
    while (listItem != null)
    {
      fillObject(listItem.Obj, listIndex);
      listItem.Obj.transform.localPosition = nextPos - (count * new Vector3(0f, cellHeight, 0f));

      listItem = listItem.next;
      listIndex++;
      count++;
    }
  }

  // Makes sure the widgets we are using to set our grid positions aren't out of alignment
  public void SanityCheckItemPositions()
  {
    for (int i = 0; i < positioningItems.Length; i++)
    {
      positioningItems[i].transform.localPosition = new Vector3(gridStart.x, positioningItems[i].transform.localPosition.y, 0f);
    }
  }

  public void ClearList()
  {
    firstItem = lastItem = null;
    startIndex = 0;
    endIndex = 0;

    scrollView.ResetPosition();

    if (listItems != null)
    {
      for (int i = 0; i < listItems.Length; i++)
      {
        if (listItems[i].Obj != null)
        {
          listItems[i].Obj.SetActive(false);
          // Puts each pool object back at its slot from PopulateList so the next fill starts
          // aligned.
          listItems[i].Obj.transform.localPosition = gridStart - (i * new Vector3(0, cellHeight, 0));
        }

        listItems[i].next = null;
        listItems[i].prev = null;
      }
    }
  }

  private class ListItem
  {
    private GameObject obj;
    public ListItem next;
    public ListItem prev;

    public ListItem(GameObject obj)
    {
      this.obj = obj;
    }

    public GameObject Obj
    {
      get { return obj; }
    }
  }
}
