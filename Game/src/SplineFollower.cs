/*
 * Moves the object along a set of points without end once Initialize has supplied speed, phase
 * offset and points; until then Update does nothing.
 */
using UnityEngine;

public class SplineFollower : MonoBehaviour
{
	private float offset;
	
	private float speed = 0.2f;
	
	private Vector3[] points;
	
	private bool isInitialized;
	
	// Update is called once per frame
	private void Update()
	{
		if(isInitialized)
		{
			// t is the fraction along the path and wraps back to 0. Speed 0.2 covers the path
			// every 5 seconds, and offset shifts where this follower sits along it.
			float t = (Time.time*speed + offset) % 1;
			transform.localPosition = Spline.InterpConstantSpeed(points, t, EasingType.Linear, false, false);
		}
	}
	
	public void Initialize(float inSpeed, float inOffset, Vector3[] inPoints)
	{
		speed = inSpeed;
		offset = inOffset;
		points = inPoints;
		
		isInitialized = true;
	}
}
