// Stand-in for NGUI's UICamera: the last touch and the simulated press, click and drag that reach the object under the point.
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends NGUI's touch messages (OnPress(bool), OnClick, OnDrag(Vector2)) by SendMessage. The object
/// touched is the topmost enabled BoxCollider under the point, else fallThrough.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// A press that moves farther than this many pixels is a drag, not a click.
	/// </summary>
	const float ClickThreshold = 40f;

	public static GameObject fallThrough;
	public static GameObject hoveredObject;
	public static Vector2 lastTouchPosition = Vector2.zero;

	static GameObject mPressed;
	static float mDragDistance;

	/// <summary>
	/// The camera of the first UICamera in the scene, else the main camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera ui in FindObjectsOfType<UICamera>())
			{
				Camera[] cams = ui.GetComponents<Camera>();
				if (cams.Length > 0) return cams[0];
			}
			return Camera.main;
		}
	}

	/// <summary>
	/// Forgets any touch in progress, so the next simulated press starts fresh.
	/// </summary>
	public static void InitializeSimulator()
	{
		mPressed = null;
		hoveredObject = null;
		mDragDistance = 0f;
	}

	public static void SendSimulatedClick(Vector3 screenPos, bool isDown)
	{
		lastTouchPosition = screenPos;
		GameObject hit = Raycast(screenPos);
		hoveredObject = hit;
		if (isDown)
		{
			mPressed = hit;
			mDragDistance = 0f;
			Notify(mPressed, "OnPress", true);
			return;
		}
		GameObject pressed = mPressed;
		mPressed = null;
		Notify(pressed, "OnPress", false);
		if (pressed != null && pressed == hit && mDragDistance < ClickThreshold) Notify(pressed, "OnClick", null);
	}

	public static void SendSimulatedDrag(Vector3 screenPos)
	{
		Vector2 delta = (Vector2)screenPos - lastTouchPosition;
		lastTouchPosition = screenPos;
		hoveredObject = Raycast(screenPos);
		mDragDistance += delta.magnitude;
		Notify(mPressed, "OnDrag", delta);
	}

	static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The object whose box collider (center and size in its own space, depth ignored) holds the
	/// screen point: the one with the deepest widget, then the nearest to the camera.
	/// </summary>
	static GameObject Raycast(Vector3 screenPos)
	{
		Camera cam = mainCamera;
		if (cam == null) return fallThrough;
		Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cam.nearClipPlane));
		BoxCollider best = FindObjectsOfType<BoxCollider>()
			.Where(c => c.enabled && Contains(c, world))
			.OrderByDescending(c => c.GetComponents<UIWidget>().Select(w => w.depth).DefaultIfEmpty(int.MinValue).Max())
			.ThenBy(c => c.transform.position.z - cam.transform.position.z)
			.FirstOrDefault();
		return best != null ? best.gameObject : fallThrough;
	}

	static bool Contains(BoxCollider c, Vector3 world)
	{
		Vector3 p = c.transform.InverseTransformPoint(world) - c.center;
		return Mathf.Abs(p.x) <= c.size.x * 0.5f && Mathf.Abs(p.y) <= c.size.y * 0.5f;
	}
}
