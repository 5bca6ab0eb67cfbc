/*
 * Shows, hides, places and rotates an arrow marker: Activate places it and then shows it, Move
 * only repositions it, Deactivate hides it, and SetAngle turns the object holding animator, whose
 * clip Awake sets to loop.
 */
using UnityEngine;

public class ArrowGraphic : MonoBehaviour
{
	public Animation animator;
	
	private void Awake()
	{
		animator.wrapMode = WrapMode.Loop;
	}
	
	public void Activate(Vector3 location, bool isLocal)
	{
		if(isLocal)
		{
			// Local placement forces z to 0, while the world branch keeps the object's current z
			// so that only x and y change.
			gameObject.transform.localPosition = new Vector3(location.x, location.y, 0);
		}
		else
		{
			float z = gameObject.transform.position.z;
			
			gameObject.transform.position = new Vector3(location.x, location.y, z);
		}
		
		gameObject.SetActive(true);
	}
	
	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
	
	public void Move(Vector3 location, bool isLocal)
	{
		if(isLocal)
		{
			gameObject.transform.localPosition = new Vector3(location.x, location.y, 0);
		}
		else
		{
			float z = gameObject.transform.position.z;
			
			gameObject.transform.position = new Vector3(location.x, location.y, z);
		}
	}
	
	public void SetAngle(float angle)
	{
		animator.gameObject.transform.localRotation = Quaternion.Euler(0, 0, angle);
	}
}
