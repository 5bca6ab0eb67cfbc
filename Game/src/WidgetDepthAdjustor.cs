/*
 * Shifts the depth of every UIWidget under startObject by a fixed amount when run from the
 * component's context menu.
 */
using UnityEngine;

public class WidgetDepthAdjustor : MonoBehaviour
{
	public GameObject	startObject;
	public int			depthAdjustment	=	1;
	
	//	Methods
	[ContextMenu ("Activate")]
	public void Activate ()
	{
		if (startObject == null)
		{
			Debug.LogWarning("WidgetDepthAdjustor::Activate - Null start object.");
			return;
		}
		
		// Without the include-inactive argument, widgets on inactive objects are skipped.
		UIWidget[] widgets = startObject.GetComponentsInChildren<UIWidget>();
		
		if (widgets != null && widgets.Length > 0)
		{
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].depth += depthAdjustment;
			}
			
			Debug.Log("WidgetDepthAdjustor::Activate - " + widgets.Length + " widgets adjusted.");
		}
		else
		{
			Debug.Log("WidgetDepthAdjustor::Activate - Couldn't find any widgets below the start object.");
		}
	}
}
