/*
 * Each GameObject method forwards to the Transform extension of the same name, passing the
 * GameObjects' transforms, so creation and parenting rules live in TransformExtensions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Various convenient and repeatable extension methods for <see cref="GameObject"/>s, dealing with creation and parenting.
/// </summary>
public static class GameObjectExtensions
{
	public static GameObject AddNewChild(this GameObject gObj, string name, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null)
	{
		// Returns the created child's GameObject rather than its Transform.
		return gObj.transform.AddNewChild(name, localPosition, localRotation, localScale).gameObject;
	}

	public static void AddChild(this GameObject gObj, GameObject child, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null)
	{
		gObj.transform.AddChild(child.transform, localPosition, localRotation, localScale);
	}

	/// <summary>
	/// Unlike the nullable overload, true resets all three local values together.
	/// </summary>
	public static void AddChild(this GameObject gObj, GameObject child, bool resetTransformValues)
	{
		gObj.transform.AddChild(child.transform, resetTransformValues);
	}
}
