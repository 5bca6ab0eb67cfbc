#define Debug
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is a container class for the Prefabs used to represent a card within the game. 
/// This script is to hold the individual pieces used to construct a Card Game Object. 
/// That allows us to manipulate an individual component of a Card Game Object. 
/// This is different than turning a card face from the front to the back or back to the front.
/// </summary>
public class CardPrefabData : MonoBehaviour
{
	/// <summary>
	/// This is the string to represent the current state of UISprites attached to the Card Prefab.
	/// </summary>
	public string CurrentState    = "Not Set";
	
	/// <summary>
	/// This is the string to represent the previous state of UISprites attached to the Card Prefab.
	/// </summary>
	public string PreviousState   = "Not Set";
	
	
	/// <summary>
	/// This is the wiggle component that holds all the wiggling logic to make a card wobble. 
	/// </summary>
	public WiggleComponent wiggleComponent;
	/// <summary>
	/// This is the flip component that holds all the flipping logic to make a card animate when flipping from face to the other face.
	/// </summary>
	public FlipComponent   flipComponent;   
	/// <summary>
	/// Manages animations related with a card dropping or falling onto the board.
	/// </summary>
	public CardDropComponent dropComponent;
	/// <summary>
	/// Manages animations related to the card getting swapped with a adjacenet card.
	/// </summary>
	public CardSwapComponent swapComponent;
	/// <summary>
	/// Manages animations related to the card getting cleared off the board.
	/// </summary>
	public CardClearComponent clearComponent;
	
	/// <summary>
	/// This is a reference to the front of the card that holds the face the card is showing.
	/// </summary>
	public GameObject CardFrontObj;
	/// <summary>
	/// This is a reference to the back of the card which holds the back of a card. 
	/// This usually has the name of the game on it.
	/// </summary>
	public GameObject CardBackObj;
	/// <summary>
	/// This is a reference to the font Game Object used to display any text on the card.
	/// </summary>
	public GameObject CardFontObj;
	/// <summary>
	/// Multiplier label used on bomb cards to display remaining moves/time.
	/// </summary>
	public UILabel multiplierLabel;

	/// <summary>
	/// Sprite animators used by battery, clock and gold cards.
	/// </summary>
	public SpriteAnimation boltAnimator, clockAnimator, coinAnimator;
	
	/// <summary>
	/// Not read or written by the code here.
	/// </summary>
	public List<UIWidget> widgets;
	
	/// <summary>
	/// The sprite of the frontof the card that holds the face the card is showing. 
	/// This is just the instance within in the CardFrontObj.
	/// </summary>
	public UISprite CardFrontSprite { get; private set; }
	/// <summary>
	/// The sprite of the Back of the card which holds the back of a card. 
	/// This is just the instance within in the CardBackObj.
	/// </summary>
	public UISprite CardBackSprite { get; private set; }
	/// <summary>
	/// This is the sprite of the font Game Object used to display any text on the card.
	/// </summary>
	public UISprite CardFont { get; private set; }
	
	/// <summary>
	/// This is the color value of the text on the card. This is the text that displays the value of the card. 
	/// When a card is initialized this color is assigned but should not be changed afterwards.
	/// </summary>
	public Color CardTextColor { get; set; }
	/// <summary>
	/// Guards Darken and Lighten so that repeated calls do not restart the fade.
	/// </summary>
	private bool isDarkened;
	
	public void Setup()
	{
		CardFrontSprite = CardFrontObj.GetComponent<UISprite>();
		CardBackSprite  = CardBackObj.GetComponent<UISprite>();
		CardFont        = CardFontObj.GetComponent<UISprite>();
		
		CardTextColor   = Color.black;
		isDarkened = false;
	}
	
	
	/// <summary>
	/// This is to enable all the Game Objects that make up a card.
	/// </summary>
	public void EnableAll()
	{
		CardFrontObj.SetActive(true);
		CardBackObj.SetActive(true);
		CardFontObj.SetActive(true);
		Lighten();
	}
	
	/// <summary>
	/// This is to disable all the Game Objects that make up a card.
	/// </summary>
	public void DisableAll()
	{
		CardFrontObj.SetActive(false);
		CardBackObj.SetActive(false);
		CardFontObj.SetActive(false);
		Lighten();		
	}

	public void Darken()
	{
		if (!isDarkened)
		{
			isDarkened = true;
			
			// Darkened colours are the normal colours scaled by 0.15, e.g. white becomes (0.15,
			// 0.15, 0.15).
			float premultFactor = 0.15f;
		
			if (gameObject.activeSelf)
			{
				// Stops any fade still running so the two fades do not fight over the sprite
				// colours.
				StopAllCoroutines();
				StartCoroutine(ChangeColorCoroutine(new Color(premultFactor, premultFactor, premultFactor, 1), new Color(CardTextColor.r * premultFactor, CardTextColor.g*premultFactor, CardTextColor.b*premultFactor, 1), 1));
			}
			else
			{
				// Coroutines cannot run on an inactive object, so the colours are set at once.
				CardFrontSprite.color = new Color(premultFactor, premultFactor, premultFactor, 1);
				CardFont.color        = new Color(CardTextColor.r * premultFactor, CardTextColor.g*premultFactor, CardTextColor.b*premultFactor, 1);
			}
		}
	}
	
	public void Lighten()
	{
		if (isDarkened)
		{
			isDarkened = false;
			// Same rule as Darken: fade only when the object is active, otherwise set the colours
			// directly.
			if (gameObject.activeSelf)
			{
				StopAllCoroutines();
				StartCoroutine( ChangeColorCoroutine(Color.white, CardTextColor, 1) );
			}
			else
			{
				CardFrontSprite.color = Color.white;
				CardFont.color        = CardTextColor;			
			
			}
			
		}
	}
	
	/// <summary>
	/// Fades the card and text colours from their current values to the targets over targetTime
	/// seconds, then sets the exact targets in case the last step fell short.
	/// </summary>
	private IEnumerator ChangeColorCoroutine(Color targetCardColor, Color targetTextColor, float targetTime)
	{		
		var cardStartColor  = CardFrontSprite.color;
		var fontStartColor  = CardFont.color;
		
		float time = 0;
		// targetTime must be above zero, because time / targetTime is used as the blend factor.
		while (time <= targetTime)
		{
			CardFrontSprite.color   = Color.Lerp(cardStartColor, targetCardColor, time / targetTime);
			CardFont.color          = Color.Lerp(fontStartColor, targetTextColor, time / targetTime);

			time += Time.deltaTime;
			yield return null;
		}
		
		CardFrontSprite.color   = targetCardColor;
		CardFont.color          = targetTextColor;
	}
	
}
