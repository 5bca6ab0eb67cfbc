// Stand-in for NGUI's layout and scrolling (UIGrid, UIScrollView).
using UnityEngine;

/// <summary>
/// Lays out its active children in a column, cellHeight apart from the top down (or in a row,
/// cellWidth apart), starting a new column or row after maxPerLine when that is above 0.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Vertical;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			Vector3 pos = child.localPosition;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, pos.z)
				: new Vector3(cellWidth * y, -cellHeight * x, pos.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>
/// Scrolls the content under its panel up and down: moving the panel's transform one way and its
/// clip offset the other keeps the view still while the content moves.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public bool restrictWithinPanel = true;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.Top;
	public Vector3 currentMomentum = Vector3.zero;

	UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>
	/// The box around the content's widgets in the panel's space.
	/// </summary>
	Bounds ContentBounds()
	{
		Transform t = transform;
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(t.InverseTransformPoint(widgets[0].worldCorners[0]), Vector3.zero);
		foreach (UIWidget w in widgets)
			foreach (Vector3 corner in w.worldCorners) b.Encapsulate(t.InverseTransformPoint(corner));
		return b;
	}

	void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>
	/// Shows the content from its top (y 0) to its bottom (y 1); x is kept, as the view scrolls
	/// vertically only. Content shorter than the view is placed at y.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = ContentBounds();
		Vector4 clip = panel.finalClipRegion;
		float viewTop = Mathf.Lerp(b.max.y, b.min.y + clip.w, y);
		float targetCenter = viewTop - clip.w * 0.5f;
		MoveRelative(new Vector3(0f, clip.y - targetCenter, 0f));
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>
	/// Puts the content where contentPivot says: its top at the view's top for the top pivots.
	/// </summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		SetDragAmount(0f, 1f - UIWidget.PivotOffset(contentPivot).y, false);
	}

	/// <summary>
	/// Brings the content back inside the view after a move, when restrictWithinPanel is set.
	/// </summary>
	void RestrictWithinBounds()
	{
		Bounds b = ContentBounds();
		Vector4 clip = panel.finalClipRegion;
		if (b.size.y <= clip.w) { ResetPosition(); return; }
		float viewTop = clip.y + clip.w * 0.5f;
		SetDragAmount(0f, Mathf.Clamp01((b.max.y - viewTop) / (b.size.y - clip.w)), false);
	}

	/// <summary>
	/// A scroll wheel turn: delta notches of a tenth of the view each, then kept inside the view.
	/// </summary>
	public void Scroll(float delta)
	{
		if (delta != 0f) MoveRelative(new Vector3(0f, -delta * panel.finalClipRegion.w * 0.1f, 0f));
		if (restrictWithinPanel) RestrictWithinBounds();
	}

	/// <summary>
	/// Stops the spring that eases the content back into view; the content is moved at once here,
	/// so only the momentum is dropped.
	/// </summary>
	public void DisableSpring() { currentMomentum = Vector3.zero; }

	/// <summary>
	/// Updates the scroll bars to the content's position; this view has none.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds) { }
}
