/*
 * Creates a GameObject, excluded from saving in the editor, whose component forwards Unity's
 * OnDrawGizmos callback to a supplied delegate.
 */
using UnityEngine;

public class ProxyGizmoDrawer : MonoBehaviour
{
	public delegate void GizmoFunction();
	GizmoFunction onDrawGizmos = null;

	public static ProxyGizmoDrawer GetNewProxy(GizmoFunction gizmoFunc)
	{
		GameObject gizmoProxyObject = new GameObject()
		{
			hideFlags = HideFlags.DontSaveInEditor,
			name = nameof(ProxyGizmoDrawer)
		};

		ProxyGizmoDrawer gizmoDrawerProxy = gizmoProxyObject.AddComponent<ProxyGizmoDrawer>();
		gizmoDrawerProxy.onDrawGizmos = gizmoFunc;

		return gizmoDrawerProxy;
	}

	void OnDrawGizmos()
	{
		// A proxy added without GetNewProxy has no delegate, so it draws nothing.
		if (onDrawGizmos != null)
		{
			onDrawGizmos.Invoke();
		}
	}
}
