/*
 * Turns a card 180 degrees about y over maxTime seconds. It tells the card once at the halfway
 * point, and again when done through Deactivate(true).
 */
using UnityEngine;

public class FlipComponent : MonoBehaviour {
	#region Unity-accessible variables
	public float maxTime = 1;
	#endregion
	private float currentTime;
	private float rate;
	
	private Card flipCard;
	
	private bool called90Turn;
	
	public void Activate(Card card)
	{
		// maxTime 1 gives 180 degrees per second.
		rate        = 180.0f/maxTime;
		currentTime = 0;
		flipCard = card;
		enabled     = true;
		called90Turn = false;
	}
	
	public void Deactivate(bool triggerEvent)
	{
		currentTime = 0;
		called90Turn = false;
		enabled = false;
		
		// Passing false stops the flip without notifying the card.
		if (triggerEvent)
		{
			flipCard.TurnAnimationDone();
		}
	}
	
	private void Update()
	{
		currentTime += Time.deltaTime;
		if ( currentTime >= maxTime)
		{
			Deactivate(true);
		}
		else
		{			
			gameObject.transform.Rotate(0, rate * Time.deltaTime, 0);
			
			if ( !called90Turn && currentTime >= 0.5f*maxTime )
			{
				flipCard.TurnAnimationHit90Degrees();
				called90Turn = true;
			}
		}
	}
}
