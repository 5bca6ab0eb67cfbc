/*
 * SnapObject subtype that only adds a public target Collider field.
 */
using UnityEngine;

public class SnapToCollider : SnapObject
{
	public Collider targetCollider;
}
