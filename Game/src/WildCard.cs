/*
 * Wild card whose value is read from the static Value at construction, so changing Value affects
 * only cards built afterwards. Its value font is hidden.
 */
using UnityEngine;

public class WildCard : Card
{
	public static int Value = 30;
	
	public WildCard(CardManager manager) : base(Value, manager)
	{
		Type = CardType.WildCard;
	}

	protected override void HandleInit()
	{
		cardSprite.spriteName = "Card_Wild";
		cardFont.spriteName   = "Card_09";
		cardFont.enabled      = false;
		
		UnityObject.name = "WildCard";
		
		TemporaryMultiplier = 1;
	}

	public override string DisplayText { get { return "WildCard"; } }
}
