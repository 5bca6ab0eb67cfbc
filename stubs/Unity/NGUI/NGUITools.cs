// Stand-in for NGUI's helpers (NGUITools, NGUIText, NGUIMath).
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Volume of NGUI's own UI sounds (none are played here).
	/// </summary>
	public static float soundVolume = 1f;

	/// <summary>
	/// Instantiates the prefab under the parent with a reset local transform, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) t.GetChild(i).gameObject.SetActive(state);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>
	/// Tells the widgets under go that their parent changed; no panel draws them here, so there is
	/// nothing to update.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }

	/// <summary>
	/// Snaps every widget under t to whole pixels.
	/// </summary>
	public static void MakePixelPerfect(Transform t)
	{
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true)) w.MakePixelPerfect();
	}
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public static class NGUIMath
{
	/// <summary>
	/// The world-space box around every active widget under t (a zero box at t when it has none).
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(t.position, Vector3.zero);
		Bounds b = new Bounds(widgets[0].worldCorners[0], Vector3.zero);
		foreach (UIWidget w in widgets)
			foreach (Vector3 corner in w.worldCorners) b.Encapsulate(corner);
		return b;
	}
}
