/*
 * Falling-into-place animation for one card. After Initialize sets the card, Update polls
 * card.ShouldCardDrop and starts a drop toward the y of the card's board slot. Each frame it moves
 * the object under constant gravity, bouncing off that y until a randomly chosen bounce count is
 * reached. Deactivate then snaps the card onto the slot. The static numMoving counter makes
 * CardManager.UpdateMatches run only after the last moving card has landed.
 */
#define Debug
using UnityEngine;
using System;


public class CardDropComponent : MonoBehaviour
{
	public float gravity       = -9.8f;   
	public float initialSpeed  = -5000; 
	public float maxSpeed      = 10000; 
	public float restitution   = 0.5f;    
	public float variance      = 0.1f;    
	public int   minBounces    = 3;    
	public int   maxBounces    = 6;    
	private float endY;
	private float velocity;
	private float activeRestitution;
	private int numBounces;
	private int bounceLimit;
	private Card card;
	private bool isActive = false;
	
	/// <summary>
	/// Shared by every instance. It is raised in Activate and lowered in Deactivate, and the
	/// isActive guard keeps the two balanced.
	/// </summary>
	private static int numMoving = 0;
	public event System.Action<bool> DropComponentActive;
	
	private void Activate(float end)
	{
		card.AddFlag(CardFlags.FallingIntoPlace);
		endY   = end;
		velocity = initialSpeed;
		numBounces = 0;
		activeRestitution = restitution;
		if(variance > 0)
		{
			// With restitution 0.5 and variance 0.1, each drop bounces back by a factor between
			// 0.4 and 0.6.
			activeRestitution = UnityEngine.Random.Range(restitution - variance, restitution + variance);
		}
		
		bounceLimit = maxBounces;
		if(maxBounces > minBounces)
		{
			// The integer Random.Range excludes its upper bound, so bounds of 3 and 6 give 3, 4 or
			// 5 bounces.
			bounceLimit = UnityEngine.Random.Range(minBounces, maxBounces);
		}
		
		card.RaiseCard();
		
		if (card.CheckFlag(CardFlags.MakeDropSound))
		{
			GameManager.SoundManager.PlaySound("CardDrop", 1);
			card.RemoveFlag(CardFlags.MakeDropSound);
		}
				
		isActive = true;
		numMoving++;
		if (this.DropComponentActive != null)
		{
			this.DropComponentActive(true);	
		}
		
	}

	public void Initialize(Card _card)
	{
		card = _card;
	}
	
	public void Deactivate()
	{
		if (isActive)
		{
			card.LocalPosition = new Vector3(card.LocalPosition.x, endY, card.LocalPosition.z);
			
			card.LowerCard();
			card.RemoveFlag(CardFlags.FallingIntoPlace);
			isActive = false;
			
			
			numMoving--;
			if (numMoving == 0)
			{
				GameManager.CardManager.UpdateMatches(false);	
			}
			
			
			if (this.DropComponentActive != null)
			{
				this.DropComponentActive(false);	
			}
			
		}
	}

	private void Update()
	{
		if (card == null)
		{
			return;
		}
		
		
		if (!isActive)
		{
			if (card.ShouldCardDrop())
			{
				Vector3 newPos = GameManager.GameBoard.BoardSlotPositions[card.Position];
				Activate(newPos.y);
			}
			else
			{
				return;
			}
		}
		
		// Follows the slot if it moves during the fall.
		if (GameManager.GameBoard.BoardSlotPositions[card.Position].y != endY)
		{
			endY = GameManager.GameBoard.BoardSlotPositions[card.Position].y;
		}
		
		float deltaT = Time.deltaTime;
		float displacement = velocity*deltaT + (0.5f * gravity * deltaT * deltaT);
		
		
		// The step would pass below the slot, so this frame counts as a bounce.
		if (gameObject.transform.localPosition.y + displacement < endY)
		{ 
			++numBounces;
			if (numBounces >= bounceLimit)
			{
				Deactivate();
				return;
			}
			
			float velSqr = velocity*velocity + (2 * gravity * displacement);
					
			if (velSqr < 0)
			{
				deltaT  = 0;
			}
			else
			{
				velSqr = (float)Math.Sqrt(velSqr);
				deltaT = (((-1*velocity) + velSqr)/gravity);
				if (deltaT < 0)
				{
					deltaT = (((-1*velocity) - velSqr)/gravity);
				}
					
			}
			velocity += gravity * deltaT;
			// Reverses direction and scales the speed: -1000 with factor 0.5 becomes 500.
			velocity *= -activeRestitution;
						
							
			deltaT = Time.deltaTime - deltaT;
			
			
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 
															 endY + ((velocity*deltaT) + (0.5f * gravity * deltaT * deltaT)),
															 gameObject.transform.localPosition.z);
			
		}
		else
		{
			gameObject.transform.localPosition += displacement * Vector3.up;
		}
		
		velocity += gravity * deltaT;
		
	}
}
