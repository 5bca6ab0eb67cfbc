using UnityEngine;
using static Utility;

/// <summary>
/// Floats a card to the centre over 0.5s, runs the given effect there, and returns the card to the
/// board when that effect is no longer active.
/// </summary>
public class MoveCardToCenterVFX : VFXManager.VFX
{
	private const float TRAVEL_TIME = 0.5f;
	private VFXManager.VFX next;

	private Card card;
	private float currentTime;
	private Vector3 start;
	private Vector3 end;

	private bool isTraveling;


	public MoveCardToCenterVFX(Card target, VFXManager.VFX centerEffect)
	{
		card = target;
		next = centerEffect;
		IsMajor = true;
	}


	#region VFX

	protected override void Start()
	{
		card.RaiseCard();
		card.PlaceOnFadePanel();

		start = card.LocalPosition;
		// The fixed z keeps the card in front during travel; the centre point shares that depth.
		start.z = -20.0f;
		end = new Vector3(0, 0, start.z);
		currentTime = 0.0f;
		isTraveling = true;
	}

	protected override Results Update(float deltaTime)
	{
		if (isTraveling)
		{
			// Animate it floating to the center.
			currentTime = UnityEngine.Mathf.Clamp(currentTime + deltaTime, 0, TRAVEL_TIME);
			card.LocalPosition = Utility.LerpVector(currentTime, 0, TRAVEL_TIME, start, end);
		
			// When it reaches the center, go ahead and start the next effect.
			if (currentTime >= TRAVEL_TIME)
			{
				vfxManager.AddEffect(next);
				isTraveling = false;
			}
		}
		else if (!next.IsActive)
		{
			// When the last effect is done we're done.
			return Results.Done;
		}
		
		return Results.Continue;
	}

	protected override void End()
	{
		card.LowerCard();
		card.PlaceOnBoardPanel();
	}

	#endregion
}
