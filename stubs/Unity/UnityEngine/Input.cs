// Stand-in for Unity's engine runtime (UnityEngine): Camera (orthographic mapping), Input (no device), Gizmos and GUILayout (draw nothing).
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic mapping only: the camera looks at its transform position, 2 * orthographicSize world units fill Screen.height.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }

		/// <summary>The first active camera tagged MainCamera, else the first active camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = Object.FindObjectsOfType<Camera>();
				return all.FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")) ?? all.FirstOrDefault(c => c.enabled);
			}
		}

		float Scale { get { return Screen.height / (2f * orthographicSize); } }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(Screen.width / 2f + (p.x - c.x) * Scale, Screen.height / 2f + (p.y - c.y) * Scale, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) / Scale, c.y + (s.y - Screen.height / 2f) / Scale, c.z + s.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(ViewportToScreenPoint(v)); }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	/// <summary>No device: nothing is pressed and no finger touches; the host may set mousePosition.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params object[] options) { }
	}
}
