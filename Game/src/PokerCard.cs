/*
 * Regular suited playing card whose suit comes from Type and rank from CardValue. HandleInit
 * builds the sprite names from both, colors hearts and diamonds dark red, and names the object in
 * the form "K of Heart".
 */
using UnityEngine;

public class PokerCard : Card
{
	public PokerCard(CardType type, int cardValue, CardManager manager) : base(cardValue, manager)
	{
		Type = type;
	}

	public void UpdateCard(CardType type, int cardValue)
	{
		Type = type;
		UpdateValue(cardValue);
	}

	public override string ToString()
	{
		return string.Format("[PokerCard: Type={0}, CardValue={1}]", Type, CardValue);
	}

	#region Card abstract members

	protected override void HandleInit()
	{
		cardSprite.spriteName = "Card_" + Type;
		cardFont.spriteName   = "Card_" + DisplayText;

		if (Type == CardType.Heart || Type == CardType.Diamond)
		{
			cardFont.color  = new Color(0.54509807f, 0.05490196f, 0.06274510f);
			cardTextColor   = new Color(0.54509807f, 0.05490196f, 0.06274510f);
		}

		UnityObject.name = string.Format("{0} of {1}", DisplayText, Type);

		TemporaryMultiplier = 1;
	}

	public override string DisplayText
	{
		get
		{
			// Maps 14 to "A", 11 to "J", 10 to "10" and 7 to "07". Values below ten are
			// zero-padded to build font sprite names such as "Card_07".
			if (CardValue == 14)
			return "A";
			else if (CardValue == 13)
			return "K";
			else if (CardValue == 12)
			return "Q";
			else if (CardValue == 11)
			return "J";
			
		 	if (CardValue <= 9)
			return "0" + CardValue;
			
			return CardValue.ToString(); 
		}
	}
	#endregion
}
