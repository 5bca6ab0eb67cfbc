/*
 * Edits Transform positions one or two axes at a time and creates or reparents child transforms.
 * Each setter reads the position vector, changes the named fields and writes the whole vector
 * back, because Vector3 is a struct and editing the property's copy alone has no effect. Local
 * setters work relative to the parent, and global setters work in world space. The child methods
 * assign the parent first, so the local values applied afterwards are relative to the new parent.
 */
using UnityEngine;

/// <summary>
/// Various convenient and repeatable extension methods for <see cref="Transform"/>s, dealing with creation, parenting, and moving around.
/// </summary>
public static class TransformExtensions
{
	public static void SetLocalX(this Transform transform, float x)
	{
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}
	public static void SetLocalY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}
	public static void SetLocalZ(this Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void SetLocalXY(this Transform transform, float x, float y)
	{
		Vector3 position = transform.localPosition;
		position.x = x;
		position.y = y;
		transform.localPosition = position;
	}

	/// <summary>
	/// World-space setter; on a rotated or scaled parent, changing world x can alter all three
	/// localPosition axes.
	/// </summary>
	public static void SetGlobalX(this Transform transform, float x)
	{
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}
	public static void SetGlobalY(this Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}
	public static void SetGlobalZ(this Transform transform, float z)
	{
		Vector3 position = transform.position;
		position.z = z;
		transform.position = position;
	}

	public static void SetGlobalXY(this Transform transform, float x, float y)
	{
		Vector3 position = transform.position;
		position.x = x;
		position.y = y;
		transform.position = position;
	}

	public static Transform AddNewChild(this Transform trans, string name, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null)
	{
		Transform newTransform = new GameObject(name).transform;
		// Nulls become neutral values: zero position, identity rotation and unit scale.
		localPosition = localPosition ?? Vector3.zero;
		localRotation = localRotation ?? Quaternion.identity;
		localScale = localScale ?? Vector3.one;

		// The parent is set before the locals because reparenting keeps the world position; the
		// locals written next then override whatever offset that produced.
		newTransform.parent = trans;
		newTransform.localPosition = localPosition.Value;
		newTransform.localRotation = localRotation.Value;
		newTransform.localScale = localScale.Value;
		return newTransform;
	}

	/// <summary>
	/// Any argument left null keeps the value the child has after reparenting, which preserves its
	/// world placement, so its locals may differ from before.
	/// </summary>
	public static void AddChild(this Transform trans, Transform child, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null)
	{
		child.parent = trans;

		if (localPosition.HasValue)
		{
			child.localPosition = localPosition.Value;
		}

		if (localRotation.HasValue)
		{
			child.localRotation = localRotation.Value;
		}

		if (localScale.HasValue)
		{
			child.localScale = localScale.Value;
		}
	}

	/// <summary>
	/// With false, only the parent changes and the child keeps its world position, rotation and
	/// scale.
	/// </summary>
	public static void AddChild(this Transform trans, Transform child, bool resetTransformValues)
	{
		child.parent = trans;

		if (resetTransformValues)
		{
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
		}
	}
}
