using UnityEngine;

public class SnapObject : MonoBehaviour
{
	[SerializeField]
	private SnapType snapType;
	[SerializeField]
	private bool showSnapPoint = true;
	/// <summary>
	/// The snap point moves along -transform.up by this amount, so positive values push it below
	/// the object.
	/// </summary>
	public float snapOffset; // perpendicular to any terrain or collidable.
	public bool snapAngle;   // whether or not the object should rotate to match the normal of an object, or remain upright.
	public bool snapWhenOffsetChanges = true; // whether the object updates it's normal snap immediately when the offset changes.

#pragma warning disable IDE1006 // Naming Styles
	public Ray ray;
#pragma warning restore IDE1006 // Naming Styles

	public Vector3? SnapPoint { get; private set; }

	public Vector3? UpdateSnapPoint()
	{
		Vector3 snapPoint = Vector3.zero;
		if (snapType == SnapType.SnapToBottom)
		{
			// The bottom snap fails when there is no MeshFilter, or the first one has no mesh.
			if (!CalculateBottomSnap(out snapPoint))
			{
				Debug.LogWarning($@"Can't snap bottom of object ""{name}"" to Terrain because it has no Mesh. Falling back to center snap.");
				CalculateCenterSnap(out snapPoint);
			}
		}
		else if (snapType == SnapType.SnapToCenter)
		{
			CalculateCenterSnap(out snapPoint);
		}

		// Applied to both snap types; an unknown type starts from the world origin.
		snapPoint += -snapOffset * transform.up;

		SnapPoint = snapPoint;
		return SnapPoint;
	}

	private bool CalculateCenterSnap(out Vector3 snapPoint)
	{
		snapPoint = transform.position;
		return true;
	}

	private bool CalculateBottomSnap(out Vector3 snapPoint)
	{
		snapPoint = Vector3.zero;
		// Inactive children are included; only the first filter found is measured.
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>(true);
		if (meshFilters.Length == 0)
		{
			return false;
		}

		if (meshFilters[0].sharedMesh == null)
		{
			return false;
		}

		// A mesh with no vertices throws at verts[0].
		Vector3[] verts = meshFilters[0].sharedMesh.vertices;
		float bottom = verts[0].y;
		foreach (Vector3 v in verts)
		{
			if (v.y < bottom)
			{
				bottom = v.y;
			}
		}

		// Takes the lowest vertex height at the mesh's local x and z origin and converts it to world
		// space, so the mesh object's scale and rotation apply.
		snapPoint = meshFilters[0].transform.TransformPoint(new Vector3(0f, bottom, 0f));
		return true;
	}

	private void OnDrawGizmosSelected()
	{
		if (showSnapPoint)
		{
			// Draws nothing until UpdateSnapPoint has run at least once.
			if (SnapPoint != null)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawSphere(SnapPoint.Value, 0.1f);

				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(ray.origin, ray.origin + 3f * ray.direction);
			}
		}
	}

	public enum SnapType
	{
		SnapToCenter,
		SnapToBottom
	}
}
