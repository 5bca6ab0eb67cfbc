/*
 * On each drag message, sends OnHover with false to every script on this GameObject.
 */
using UnityEngine;

public class UnpressButtonWhenDragging : MonoBehaviour
{
	private void OnDrag(Vector2 delta)
	{
		this.SendMessage("OnHover", false);
	}	
}
