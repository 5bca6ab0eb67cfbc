/*
 * Plays a decaying wiggle about Z: maxAngle × cos(springConstant × t), with t in seconds and the
 * cosine in radians, scaled linearly from 1 down to 0 over maxTime. After maxTime the rotation
 * returns to 0 and the component disables itself; Start and Activate reset the clock.
 */
using UnityEngine;
using System;

public class WiggleComponent : MonoBehaviour
{
	private float totalTime;
	
	public float maxTime = 0.375f;
	public float maxAngle = 22.5f;
	public float springConstant = 37.5f;
	
	private void Init()
	{
		totalTime = 0;
	}
	
	public void Activate()
	{
		Init();
		enabled = true;
	}
	
	// Use this for initialization
	private void Start () 
	{
		Init();	
	}
	
	private float Lerp(float t, float t0, float t1, float y0, float y1)
	{
		return y0 + (y1 - y0) * ((t-t0)/(t1-t0));
	}
	
	private float ComputeAngle(float time)
	{
		float angle = maxAngle*(float)Math.Cos(springConstant * time);
		
		return angle;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		totalTime += Time.deltaTime;

		if(totalTime >= maxTime)
		{
			gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
			
			enabled = false;
		}
		else
		{
			// With the defaults at t = 0.1875 the coefficient is 0.5 and cos(7.03) ≈ 0.73, giving
			// about 8.2°. This branch runs only while totalTime < maxTime, so a maxTime of 0 or
			// less never divides by zero.
			float angleCoefficient = Lerp(totalTime, 0, maxTime, 1, 0);
			gameObject.transform.localRotation = Quaternion.Euler(0, 0, angleCoefficient * ComputeAngle(totalTime));
		}
	}
}
