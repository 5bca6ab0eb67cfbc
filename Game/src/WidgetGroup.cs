/*
 * Holds per-object lock flags and a group name, which starts as the default group.
 */
using UnityEngine;

public class WidgetGroup : MonoBehaviour {

	public const string DEFAULT_GROUP_NAME = "default";

	public bool lockTransform;
	public bool lockSprite;
	public bool lockCollider;
	public bool lockTextSize;

	public string groupName = DEFAULT_GROUP_NAME;

}
