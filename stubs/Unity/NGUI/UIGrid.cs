// Stand-in for NGUI's layout and scrolling (UIGrid, UIScrollView).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
}
