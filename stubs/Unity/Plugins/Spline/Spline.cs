// Stand-in for the public Spline/Interpolate helper (Spline, EasingType): moves along the points at constant speed.
using UnityEngine;

public enum EasingType { Linear }

public static class Spline
{
	/// <summary>
	/// The point at fraction t (0..1) of the path's length, the path being straight lines between
	/// the points. Linear easing leaves t as it is, with or without ease in and out.
	/// </summary>
	public static Vector3 InterpConstantSpeed(Vector3[] points, float t, EasingType ease, bool easeIn, bool easeOut)
	{
		if (points == null || points.Length == 0)
			return Vector3.zero;

		float total = 0f;
		for (int i = 1; i < points.Length; i++)
			total += Vector3.Distance(points[i - 1], points[i]);
		if (total <= 0f)
			return points[0];

		float remaining = Mathf.Clamp01(t) * total;
		for (int i = 1; i < points.Length; i++)
		{
			float length = Vector3.Distance(points[i - 1], points[i]);
			if (remaining <= length && length > 0f)
				return Vector3.Lerp(points[i - 1], points[i], remaining / length);
			remaining -= length;
		}
		return points[points.Length - 1];
	}
}
