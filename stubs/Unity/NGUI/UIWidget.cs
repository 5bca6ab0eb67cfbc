// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel): they hold their values.
using UnityEngine;

/// <summary>
/// Base of widgets and panels: anything with an alpha that TweenAlpha can fade.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;

	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
