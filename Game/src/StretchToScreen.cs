/*
 * Sizes the assigned widget to the screen in scaled units each time GameScaler reports a new pixel
 * scale, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StretchToScreen : MonoBehaviour
{
	public UIWidget widget;
	
	void OnEnable()
	{
		GameScaler.PixelScaleChanged += SetScale;
	}
	
	void OnDisable()
	{
		GameScaler.PixelScaleChanged -= SetScale;
	}
	
	void SetScale(float pixelScaleMultiplier)
	{
		if (widget == null)
		{
			Debug.LogError("Widget not assigned to a StretchToScreen script.", this);
			return;
		}
		
		// For example, 1920 pixels at a multiplier of 2 gives 960.
		widget.width = (int)(Screen.width / pixelScaleMultiplier);
		widget.height = (int)(Screen.height / pixelScaleMultiplier);
	}
}
