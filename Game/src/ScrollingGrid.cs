/*
 * Positions a UIGrid inside a clipped UIPanel scroll view and defers the work to LateUpdate. Each
 * public request sets a flag and enables the component. LateUpdate then serves one flag per frame
 * in a fixed order (top, bottom, initialize, update) and disables itself once no flag is left. A
 * grid whose rows fit inside the clip height is centred rather than scrolled. Awake saves the
 * scroll view's restrictWithinPanel setting so PrepareForTransition can switch it off and later
 * restore it.
 */
using UnityEngine;

public class ScrollingGrid : MonoBehaviour
{
    public bool initializePositionOnAwake;

    public UIGrid grid;
    public UIScrollView scrollView;
    public UIPanel panel;
    
    private Vector3 tempVector;
    private bool restrictWithinPanel;
    
    private bool doScrollToTop;
    private bool doScrollToBottom;
    private bool doInitializeScrollPosition;
    private bool doUpdateScrollPosition;
    
    /// <summary>
    /// Total row height is the child count times cellHeight, compared with the clip height w. For
    /// example, 5 rows of 100 fit a 550 clip, but 6 rows do not.
    /// </summary>
    private bool gridFitsWithinClipping
    {
        get { return grid.transform.childCount*grid.cellHeight <= panel.finalClipRegion.w; }
    }
    
    private void Awake()
    {
        restrictWithinPanel = scrollView.restrictWithinPanel;
        
        if (initializePositionOnAwake)
        {
            InitializeScrollPosition();
        }
    }
    
    /// <summary>
    /// Only one request is served per frame, and a lower-priority flag waits until the ones above
    /// it are cleared. The component keeps running until every flag is false.
    /// </summary>
    private void LateUpdate()
    {
        if (doScrollToTop)
        {
            LateScrollToTop();
        }
        else if (doScrollToBottom)
        {
            LateScrollToBottom();
        }
        else if (doInitializeScrollPosition)
        {
            LateInitializeScrollPosition();
        }
        else if (doUpdateScrollPosition)
        {
            LateUpdateScrollPosition();
        }
        else
        {
            enabled = false;
        }
    }
    
    public void InitializeScrollPosition()
    {
        doInitializeScrollPosition = true;
        enabled = true;
    }
    
    public void UpdateScrollPosition()
    {
        doUpdateScrollPosition = true;
        enabled = true;
    }
    
    public void ScrollToTop()
    {
        doScrollToTop = true;
        enabled = true;
    }
    
    public void ScrollToBottom()
    {
        doScrollToBottom = true;
        enabled = true;
    }
    
    public void ResetScrollPosition()
    {
        scrollView.ResetPosition();
    }
    
    public void PrepareForTransition(bool prepare)
    {
        if (prepare)
        {
            scrollView.restrictWithinPanel = false;
        }
        else
        {
            ResetScrollPosition();
            scrollView.restrictWithinPanel = restrictWithinPanel;
            scrollView.Scroll(0f);
        }
    }
    
    private void LateInitializeScrollPosition()
    {
        if (gridFitsWithinClipping)
        {
            CenterGrid();
        }
        else
        {
            ResetScrollPosition();

            // Position the grid at the top of the clipping region
            tempVector = grid.transform.localPosition;
            // Puts the first row's centre half a cell below the top of the clip. A clip of 550
            // with cells of 100 gives y = 225.
            tempVector.y = 0.5f * (panel.finalClipRegion.w - grid.cellHeight);
            grid.transform.localPosition = tempVector; 
        }
    
        doInitializeScrollPosition = false;
    }
    
    private void LateUpdateScrollPosition()
    {
        float gridBottomEdge = grid.transform.childCount*grid.cellHeight;
        // Compares the panel's y offset with the total row height minus the clip height. For
        // example, 8 rows of 100 in a 550 clip give 250, so an offset above 250 snaps to the
        // bottom.
        if (panel.transform.localPosition.y > gridBottomEdge-panel.finalClipRegion.w)
        {
            LateScrollToBottom();
        }
        else if (gridFitsWithinClipping)
        {
            CenterGrid();   
        }
    
        doUpdateScrollPosition = false;
    }
    
    private void LateScrollToTop()
    {
        if (gridFitsWithinClipping)
        {
            CenterGrid();
        }
        else
        {
            scrollView.SetDragAmount(0f, 0f, true);

            tempVector = panel.transform.localPosition;
            tempVector.y = -panel.finalClipRegion.y;
            panel.transform.localPosition = tempVector;
        }
    
        doScrollToTop = false;
    }
    
    private void LateScrollToBottom()
    {
        if (gridFitsWithinClipping)
        {
            CenterGrid();
        }
        else
        {
            scrollView.SetDragAmount(0f, 1f, false);
            
            tempVector = panel.transform.localPosition;
            tempVector.y = -panel.finalClipRegion.y;
            panel.transform.localPosition = tempVector;
        }
    
        doScrollToBottom = false;
    }
    
    private void CenterGrid()
    {
        ResetScrollPosition();

        tempVector = grid.transform.localPosition; 
        // Shifts the grid by half the distance between the first and last row centres. Three rows
        // of 100 give y = 100, and a single row gives 0.
        tempVector.y = 0.5f*((grid.transform.childCount - 1) * grid.cellHeight);
        grid.transform.localPosition = tempVector; 
    }
}
