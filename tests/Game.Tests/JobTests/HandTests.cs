/*
 * Each case builds a five-card line from a short text code and lays it out as a row or a column.
 * It adds one to the multiplier, runs HandManager.CheckForMatches on the line, and checks three
 * things: which match type has the most points, how many matches of that type were found, and that
 * the best match scores its point value times two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>HandManager finds the poker hands in a line of the board, and each hand scores from the level's heuristics.</summary>
	public class HandTests
	{
		/// <summary>cards: five cards of a row or a column, "10S" is the ten of spades, "W" a wild card; count: how many of hand.</summary>
		[Theory]
		[InlineData("AS KH KD 2C 8S", false, "Pair", 1)]
		[InlineData("7S W 9H 2C 4D", true, "Pair", 2)]
		[InlineData("5S 5H 9D 9C JS", true, "TwoPair", 1)]
		[InlineData("JS 4H 4D 4C 8S", false, "ThreeOfAKind", 1)]
		[InlineData("2S 8H 8D 8C 8S", true, "FourOfAKind", 1)]
		[InlineData("6S 6H 6D W 6C", false, "FiveOfAKind", 1)]
		[InlineData("2H 9H 5H JH KH", true, "Flush", 1)]
		[InlineData("9S 6H 7D 8C 5S", false, "Straight", 1)]
		[InlineData("AS 2H 3D 4C 5S", true, "Straight", 1)]
		[InlineData("5S W 7D 8C 9S", false, "Straight", 1)]
		[InlineData("3S 9H 3D 9C 3H", false, "FullHouse", 1)]
		[InlineData("5H 6H 7H 8H 9H", true, "StraightFlush", 1)]
		[InlineData("10S JS QS KS AS", false, "RoyalFlush", 1)]
		[InlineData("10D W QD KD AD", true, "RoyalFlush", 1)]
		public void HandManagerFindsTheBestHandOfALineAndItScoresItsHeuristicValueTimesTheMultiplier(string cards, bool column, string hand, int count)
		{
			// The column flag is passed into the fresh game as 1 or 0, and FindBody compares it
			// with 1.
			GameHarness.InFreshGame(typeof(HandTests), nameof(FindBody), cards, column ? 1 : 0, hand, count);
		}

		static void FindBody(string cards, int column, string hand, int count)
		{
			GameHarness.Start();
			var line = new List<Card>();
			foreach (string name in cards.Split(' '))
			{
				// The last character is the suit and the rest is the value, so "10S" splits into
				// "10" and 'S'; "W" is handled before any split.
				Card card = name == "W" ? (Card)new WildCard(GameManager.CardManager)
					: new PokerCard(Suit(name[name.Length - 1]), Value(name.Substring(0, name.Length - 1)), GameManager.CardManager);
				// A column puts the cards at x = 2, y = 0..4; a row puts them at x = 0..4, y = 2.
				card.Position = column == 1 ? new Vector2(2, line.Count) : new Vector2(line.Count, 2);
				line.Add(card);
			}
			// The final score check expects twice the point value, which relies on this added one.
			GameManager.MultiplierManager.AddMultiplier(1);

			List<MatchBase> matches = new HandManager().CheckForMatches(line);

			var type = (MatchType)Enum.Parse(typeof(MatchType), hand);
			// Point values pick the best match; on a tie, the first one in the list wins.
			MatchBase best = matches.OrderByDescending(m => ScenarioManager.GameplaySettings.GetMatchData(m.Type).PointValue).First();
			Assert.Equal(type, best.Type);
			// The wild case "7S W 9H 2C 4D" expects two pairs, not one.
			Assert.Equal(count, matches.Count(m => m.Type == type));
			Assert.Equal(ScenarioManager.GameplaySettings.GetMatchData(type).PointValue * 2, best.CalculateScore());
		}

		static CardType Suit(char letter)
		{
			// The suit is matched by the first letter of its enum name: C, D, H or S.
			return new[] { CardType.Club, CardType.Diamond, CardType.Heart, CardType.Spade }.First(t => t.ToString()[0] == letter);
		}

		static int Value(string text)
		{
			int index = "JQKA".IndexOf(text);
			// "J", "Q", "K" and "A" map to 11 to 14; "10" is not found in "JQKA", so it goes to
			// int.Parse.
			return index >= 0 ? 11 + index : int.Parse(text);
		}
	}
}
