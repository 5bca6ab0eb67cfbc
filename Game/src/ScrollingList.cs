using UnityEngine;

public class ScrollingList : MonoBehaviour
{
	#region Public Members
	public BoxCollider boxCollider;

    public UIPanel panel;
    public UIGrid grid;
    public UIScrollView scrollView;

    public Transform anchorTop;
    public Transform anchorTopLeft;
    public Transform anchorTopRight;
    public Transform anchorBottom;
    public Transform anchorBottomLeft;
    public Transform anchorBottomRight;
    
    public Transform[] scaleWithWidth;
    public Transform[] scaleWithHeight;

    public bool setGridWidth = true;
    public bool topAlignList = true;
    #endregion

    #region Private Members
    private float startListPosition;
    private float startSize;
    private bool sizedForBannerAds;
    #endregion

    #region Public Methods
    public void ShrinkForBannerAds()
    {
        // Guards against shrinking twice, which would lose the saved original size.
        if (sizedForBannerAds)
        {
            return;
        }

        int bannerAdHeight = GameManager.BannerAdHeight;

        // Skip if we don't need to shrink.
        if (bannerAdHeight == 0)
        {
            return;
        }
        
        // Original values are saved once so RestoreSizeFromBannerAds can undo the shrink exactly.
        startListPosition = gameObject.transform.localPosition.y;
        startSize = boxCollider.size.y;
        
        // Shift the list anchor up a little when we get rid of height.
        Vector3 newListPosition = gameObject.transform.localPosition;
        // Moving up by half the removed height keeps the top edge fixed, e.g. a 100 banner lifts
        // the centre by 50. Integer division drops the half unit for odd heights.
        newListPosition.y += (bannerAdHeight / 2);
        
        // Height is removed from the list.
        Vector3 newListSize = boxCollider.size;
        newListSize.y -= bannerAdHeight;
        
        ResizeHeightAndRelocateY(newListPosition, newListSize);
        
        sizedForBannerAds = true;
    }
    
    /// <summary>
    /// Resets the list to be sized as it was before banner ads were activated.
    /// </summary>
    public void RestoreSizeFromBannerAds()
    {
        if (!sizedForBannerAds)
        {
            return;
        }
        
        Vector3 newListPosition = gameObject.transform.localPosition;
        newListPosition.y = startListPosition;
        
        Vector3 newListSize = boxCollider.size;
        newListSize.y = startSize;
        
        ResizeHeightAndRelocateY(newListPosition, newListSize);
        sizedForBannerAds = false;
    }
	#endregion

    #region Private Methods
    private void ResizeHeightAndRelocateY(Vector3 listPosition, Vector3 listSize)
    {
        // Each branch below sets all three components before assigning position.
        Vector3 position;

        // Update the proper values.
        gameObject.transform.localPosition = listPosition;

        boxCollider.size = listSize;

        // Update the top anchor point.
        if (anchorTop != null)
        {
            position.x = 0;
            // Anchors sit on the box edges, relative to its centre.
            position.y = (listSize.y / 2);
            position.z = anchorTop.localPosition.z;
            anchorTop.localPosition = position;
        }

        // Update the top-left anchor point.
        if (anchorTopLeft != null)
        {
            position.x = -listSize.x/2f;
            position.y = (listSize.y / 2);
            position.z = anchorTopLeft.localPosition.z;
            anchorTopLeft.localPosition = position;
        }

        // Update the top-right anchor point.
        if (anchorTopRight != null)
        {
            position.x = listSize.x/2f;
            position.y = (listSize.y / 2);
            position.z = anchorTopRight.localPosition.z;
            anchorTopRight.localPosition = position;
        }

        // Update the bottom anchor point.
        if (anchorBottom != null)
        {
            position.x = 0;
            position.y = -(listSize.y / 2);
            position.z = anchorBottom.localPosition.z;
            anchorBottom.localPosition = position;
        }

        // Update the bottom-left anchor point
        if (anchorBottomLeft != null)
        {
            position.x = -listSize.x/2f;
            position.y = -(listSize.y / 2);
            position.z = anchorBottomLeft.localPosition.z;
            anchorBottomLeft.localPosition = position;
        }

        // Update the bottom-right anchor point
        if (anchorBottomRight != null)
        {
            position.x = listSize.x/2f;
            position.y = -(listSize.y / 2);
            position.z = anchorBottomRight.localPosition.z;
            anchorBottomRight.localPosition = position;
        }

        // Detect if panel is set.
        if (panel != null)
        {
            Vector4 size = panel.finalClipRegion;
            // The clip is centred vertically on the list object, with the width and height of the
            // new size.
            size.y = 0;
            size.z = listSize.x;
            size.w = listSize.y;
            panel.baseClipRegion = size;
            panel.Refresh();
        }

        // Update the grid's position.
        if (grid != null)
        {
            Vector3 localPosition = Vector3.zero;            
            
            // Adjust the grid if it should be top aligned.
            if (topAlignList)
            {
                // Top alignment puts the first row's centre half a cell below the top edge.
                localPosition.y = (listSize.y - grid.cellHeight) / 2;
            }

            grid.transform.localPosition = localPosition;
        }

        // Update the affected children.
        if (scaleWithHeight != null)
        {
            for (int i = 0; i < scaleWithHeight.Length; i++)
            {
                UIWidget[] allWidgets = scaleWithHeight[i].GetComponents<UIWidget>();
                // GetComponents returns an empty array, not null, so this else branch never runs.
                if (allWidgets != null)
                {
                    for (int j = 0; j < allWidgets.Length; j++)
                    {
                        allWidgets[j].height = (int)listSize.y;

                        //try to make sure it doesn't have an odd height. can cause crazy artifacting when rotating the phone during tutorial
                        allWidgets[j].height -= allWidgets[j].height % 2;
                    }
                }
                else
                {
                    position = scaleWithHeight[i].localScale;
                    position.y = listSize.y;
                    scaleWithHeight[i].localScale = position;
                }
            }
        }
    }
    #endregion
}
