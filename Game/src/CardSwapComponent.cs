/*
 * Moves a card from start to end along a curve over maxTime times timeMod seconds, blending four
 * points with Utility.BlendVectors each frame. Deactivate then snaps it to the end, wiggles and
 * lowers the card, and raises SwapComponentActive(false). The component's enabled flag doubles as
 * its running state.
 */
using System;
using UnityEngine;

public class CardSwapComponent : MonoBehaviour
{
	#region Unity-accessible variables
	public float maxTime = 2;
	public float maxArc  = 64;
	#endregion
	private Vector3 src0, src1;
	private Vector3 dest0, dest1;
	
	private float totalTime;
	private float timeModifier;
	
	private Card card;
	
	public event System.Action<bool> SwapComponentActive;
	
	public void Activate(Card _card, Vector3 start, Vector3 end, float timeMod)
	{
		src0               = start;
		dest0              = end;
		totalTime          = 0;
		card               = _card;
		timeModifier       = timeMod;
		
		Vector3 perp = (dest0 - src0).normalized;
		perp = Utility.GetPerpendicular(perp, 1);
		
		
		
		// Two extra control points, offset maxArc units sideways from the opposite ends, bend the
		// path.
		src1 = dest0 + maxArc*perp;
		dest1 = src0 + maxArc*perp;
		
		// Raised only when no swap is running, so restarting a swap does not raise the card twice.
		if (!enabled)
		{
			card.RaiseCard();
		}
		
		enabled = true;
		
		
		if (SwapComponentActive != null)
		{
			SwapComponentActive(true);	
		}
		
	}
	
	public void Deactivate()
	{
		transform.localPosition = dest0;
		card.PlayWiggleAnimation();
		card.LowerCard();
		card = null;
		enabled = false;
	
		if (SwapComponentActive != null)
		{
			SwapComponentActive(false);	
		}
		
	}
	
	private void Update()
	{
		// maxTime 2 and timeMod 0.25 give a half-second swap.
		float maxSwapTime = maxTime*timeModifier;
		totalTime += Time.deltaTime;
			
		if ( totalTime >= maxSwapTime)
		{
			Deactivate();
		}
		else
		{
			float perc = totalTime/maxSwapTime;
			transform.localPosition = Utility.BlendVectors(perc, src0, src1, dest0, dest1);
		}
		
	}
	
}
