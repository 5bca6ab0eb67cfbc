using UnityEngine;

/// <summary>
/// This component is attached to all lists so they can inform their contents when they have been resized.
/// 
/// This is for widgets that don't know about nor need the UIGrid component to be present (eg. backgrounds).
/// 
/// Some Notes:
/// 
/// (1) Select set the "setGridWidth" flag to false if you don't want to resize a scroll view within the list.
///     For instance, if this component is attached to a parent object with child objects containing grids,
///     those will not need their width to be set.
///     
/// (2) If the grid should NOT top align upon resizing, set the topAlignList flag to false.
/// 
/// </summary>
public class GenericList : MonoBehaviour
{
    public UIGrid grid;

    public Transform anchorTop;
    public Transform anchorTopLeft;
    public Transform anchorTopRight;
    public Transform anchorBottom;
    public Transform anchorBottomLeft;
    public Transform anchorBottomRight;

    public Transform[] scaleWithWidth;
    public Transform[] scaleWithHeight;

    public Vector3 listPosition = Vector3.zero;

    /// <summary>
    /// Default list size in UI units: 600 wide, 550 tall.
    /// </summary>
    public Vector3 listSize = new Vector3(600, 550, 0);

    public bool setGridWidth = true;

    public bool topAlignList = true;
}
