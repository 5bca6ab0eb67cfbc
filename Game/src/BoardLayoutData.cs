/*
 * Stores a 5×5 card layout as a ScriptableObject, with one CardData per cell in a flat array.
 * SetCard and SetCardRandom write cells, GetCard reads them, and GetEditorString renders the grid
 * back to comma-separated text. The field initializer leaves all 25 slots null, so Initialize must
 * fill them before the setters are used on an array that was never populated.
 */
using UnityEngine;

public class BoardLayoutData : ScriptableObject
{
	[System.Serializable]
	public class CardData
	{
		[SerializeField]
		private CardType type;
		
		[SerializeField]
		private int cardValue;
		
		[SerializeField]
		private bool isFacedown;
		
		[SerializeField]
		private bool isRandom = true;
		
		public CardType Type
		{
			get { return type; }
		}
		
		public int CardValue
		{
			get { return cardValue; }
		}
		
		public bool IsRandom
		{
			get { return isRandom; }
		}
		
		public bool ForceFacedown
		{
			get { return isFacedown; }
		}
		
		/// <summary>
		/// True only for a fixed Club, Diamond, Heart, Spade or WildCard; random cells and
		/// SpecialCard or None cells return false.
		/// </summary>
		public bool IsRegularCard()
		{
			return !isRandom && (type == CardType.Club || type == CardType.Diamond || type == CardType.Heart || type == CardType.Spade || type == CardType.WildCard);
		}
		
		public void Set(CardType type, int cardValue, bool isFacedown)
		{
			this.type = type;
			this.cardValue = cardValue;
			this.isFacedown = isFacedown;
			
			this.isRandom = false;
		}
		
		public void SetRandom(bool isFacedown)
		{
			this.type = CardType.None;
			this.cardValue = 0;
			this.isFacedown = isFacedown;
			
			this.isRandom = true;
		}
	}
	
	[SerializeField]
	private CardData[] board = new CardData[5 * 5];
	
	public void Initialize()
	{
		board = new CardData[5 * 5];

		for(int i = 0; i < board.Length; ++i)
		{
			board[i] = new CardData();
		}
	}
	
	/// <summary>
	/// Row-major index: (2, 3) gives 2 + 15 = 17. x and y are not checked, so (5, 0) gives 5, which
	/// is the same cell as (0, 1).
	/// </summary>
	private int Offset(int x, int y)
	{
		return x + y * 5;
	}
	
	public void SetCard(CardType type, int cardValue, int x, int y, bool isFacedown)
	{
		board[Offset(x, y)].Set(type, cardValue, isFacedown);
	}
	
	public void SetCardRandom(int x, int y, bool isFacedown)
	{
		board[Offset(x, y)].SetRandom(isFacedown);
	}
	
	public CardData GetCard(int x, int y)
	{
		return board[Offset(x, y)];
	}
	
	/// <summary>
	/// Rows are written from y = 4 down to 0. Each cell gets its code, then "~" if it is forced
	/// face down, then ", ". Rows are separated by newlines with none after the last, so a
	/// face-down Heart 12 becomes "HQU~, ".
	/// </summary>
	public string GetEditorString()
	{
		string result = string.Empty;

		for (int y = 4; y >= 0; --y)
		{
			for (int x = 0; x < 5; ++x)
			{
				int index = Offset(x, y);

				if (board[index].IsRandom)
				{
					result += "___";
				}
				else if (board[index].Type == CardType.WildCard)
				{
					result += "WIL";
				}
				else if (board[index].Type == CardType.SpecialCard)
				{
					switch ((SpecialCardValues)board[index].CardValue)
					{
						case SpecialCardValues.Battery: result += "BAT";	break;
						case SpecialCardValues.Clock:	result += "TIM";	break;
						case SpecialCardValues.Gold:	result += "GOL";	break;
						case SpecialCardValues.Lock:	result += "LOC";	break;
						case SpecialCardValues.Bomb:	result += "OMB";	break;
						case SpecialCardValues.Key:		result += "KEY";	break;
						case SpecialCardValues.Brick:	result += "RIC";	break;
						default:						result += "___";	break;
					}
				}
				else
				{
					switch (board[index].Type)
					{
						case CardType.Club:		result += "C";	 break;
						case CardType.Diamond:	result += "D";	 break;
						case CardType.Heart:	result += "H";	 break;
						case CardType.Spade:	result += "S";	 break;
						default:				result += "___"; break;
					}

					// Values 11 to 14 get two-letter names. Other values are zero-padded to at
					// least two digits, so 7 gives "07" and 100 gives "100".
					if (board[index].CardValue < 11 || board[index].CardValue > 14)
					{
						result += board[index].CardValue.ToString("D2");
					}
					else
					{
						if (board[index].CardValue == 11)
						{
							result += "JA";
						}
						else if (board[index].CardValue == 12)
						{
							result += "QU";
						}
						else if (board[index].CardValue == 13)
						{
							result += "KI";
						}
						else if (board[index].CardValue == 14)
						{
							result += "AC";
						}
					}
				}

				if (board[index].ForceFacedown)
				{
					result += "~";
				}

				result += ", ";
			}
			
			if (y != 0)
			{
				result += "\n";
			}
		}
		
		return result;
	}
}
