// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel): they hold their values; nothing is drawn.
using UnityEngine;

/// <summary>
/// Base of widgets and panels: anything with an alpha that TweenAlpha can fade.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
}

/// <summary>
/// A rectangle of width x height around its transform, placed by pivot and drawn in depth order.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	/// <summary>
	/// The pivot as a fraction of the size from the bottom-left corner (Center is 0.5, 0.5).
	/// </summary>
	internal static Vector2 PivotOffset(Pivot pivot)
	{
		int p = (int)pivot;
		return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
	}

	/// <summary>
	/// The corners of the rectangle in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	internal Vector3[] worldCorners
	{
		get
		{
			Vector2 po = PivotOffset(pivot);
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			return new[] { transform.TransformPoint(x0, y0, 0f), transform.TransformPoint(x0, y1, 0f), transform.TransformPoint(x1, y1, 0f), transform.TransformPoint(x1, y0, 0f) };
		}
	}

	/// <summary>
	/// Snaps the widget to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>
/// A sprite sheet; sprites are known here only by name.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>
/// Holds the clip region (center x, y and size z, w) that its scroll view moves; without a set
/// region it shows the whole screen.
/// </summary>
public class UIPanel : UIRect
{
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector4 finalClipRegion
	{
		get
		{
			Vector4 size = baseClipRegion.z > 0f && baseClipRegion.w > 0f ? baseClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(size.x + clipOffset.x, size.y + clipOffset.y, size.z, size.w);
		}
	}

	public float height { get { return finalClipRegion.w; } }

	/// <summary>
	/// Redraws the panel; nothing is drawn here.
	/// </summary>
	public void Refresh() { }
}
