using System.Collections;
using UnityEngine;

/// <summary>
/// This is a card for Deuces Wild spinning that would be attached to a VFX. The main component is to replicate a "spinning" slot machine animation
/// right before the card becomes a deuce and stops spinning.
/// </summary>
public class DeucesWildCardScript : MonoBehaviour
{
	#region Public Vars
	public UISprite background;
	public UISprite number;
	public CardType suit;
	#endregion

	#region Properties
	public bool IsDone { get; private set; }
	public bool EarlyEscape { get; set; }
	#endregion

	void Awake()
	{
		IsDone = false;
		EarlyEscape = false;
	}

	#region Utility Methods
	private void GetDeuceCard()
	{
		background.spriteName = "Card_" + suit.ToString();
		number.enabled = true;
		number.spriteName = "Card_02";
	}

	private void GetWildCard()
	{
		background.spriteName = "Card_Wild";
		number.enabled = false;
	}
	#endregion

	#region Coroutine
	public void Activate( float delayTime, float slotTime, float endTime, int totalCards, int numBlinks )
	{
		StartCoroutine( UpdateCoroutine( delayTime, slotTime, endTime, totalCards, numBlinks ) );
	}
	private IEnumerator UpdateCoroutine( float delayTime, float slotTime, float endTime, int totalCards, int numBlinks )
	{
		yield return new WaitForSeconds( delayTime );
		background.enabled = true;
		number.enabled = true;

		// Each face shows for slotTime / totalCards; with 1.5 s over 15 cards that is 0.1 s each.
		float perCardTime = slotTime / totalCards;
		do
		{
			// The face alternates on the countdown: odd counts show the wild face and even ones
			// the deuce, so the spin ends on a deuce at count 1 -> 2.
			if ( totalCards % 2 != 0 )
			{
				GetWildCard();
			}
			else
			{
				GetDeuceCard();
			}
			yield return new WaitForSeconds( perCardTime );
			totalCards--;
		}
		while ( totalCards > 0 && !EarlyEscape );

		// Toggles visibility numBlinks times; 1.0 s over 6 toggles is about 0.17 s each, and an
		// even count leaves the card visible.
		perCardTime = endTime / numBlinks;
		do
		{
			if ( background.enabled )
			{
				background.enabled = false;
			}
			else
			{
				background.enabled = true;
			}
			yield return new WaitForSeconds( perCardTime );
			numBlinks--;
		}
		while ( numBlinks > 0 && !EarlyEscape );

		yield return new WaitForSeconds( 1.0f ); // Delay before reporting done
		IsDone = true;
		yield break;
	}
	#endregion
}
