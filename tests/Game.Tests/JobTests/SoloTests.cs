using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Solo play: the saga map, a level's powerup selection, the game on the board through
	/// touches, keep playing and the results, all as the Player starts the game.
	/// </summary>
	public class SoloTests
	{
		/// <summary>The generic level (Level 14 of the Player's map), which sells ClockCraze, BatteryBoost and HotterHand.</summary>
		const int GenericLevel = 13;

		[Fact]
		public void SwapThatFormsAPairAndASwipeOverItScoreThePairTimesTheMultiplierAndRefillTheBoard()
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(SwapAndSwipeBody));
		}

		static void SwapAndSwipeBody()
		{
			GameHarness.Start();
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);
			StartGameplay();
			// Only the hand's own score: no combo bonuses in this level.
			ScenarioManager.GameplaySettings.Game.AllowCombos = false;
			Assert.Equal(25, GameManager.GameBoard.BoardEntities.Count);
			// Special cards could leave no lone pair to make, and one dealt into the pair's place would not swap.
			GameHarness.ReplaceSpecialCards();
			GameManager.CardManager.SpecialDeck.Clear();

			FindPairSwap(out Card a, out Card b, out Card q);
			Tap(b);
			Tap(q);
			Assert.Equal(1f, (a.Position - b.Position).magnitude);
			Assert.True(GameHarness.RunUntil(() => !a.IsMoving && !b.IsMoving, 3f));
			Assert.Contains(GameManager.CardManager.Matches, m => m.Type == MatchType.Pair && m.MatchedCards.Contains(a) && m.MatchedCards.Contains(b));

			GameManager.MultiplierManager.AddMultiplier(2);
			int multiplier = GameManager.MultiplierManager.Multiplier;
			int before = GameManager.GameScore;
			Vector2 cell = a.Position;
			Swipe(a.WorldPosition, b.WorldPosition);

			Assert.Equal(3, multiplier);
			Assert.Equal(before + ScenarioManager.GameplaySettings.GetMatchData(MatchType.Pair).PointValue * multiplier, GameManager.GameScore);
			Assert.True(GameHarness.RunUntil(() => GameManager.CardManager.IsClearingDone && GameManager.GameBoard.BoardEntities.Count == 25, 5f));

			// The card that fell into the pair's place lands on its slot with the rest, and swaps like any other.
			Func<Card, bool> atRest = c => !c.IsMoving && (c.LocalPosition - GameManager.GameBoard.BoardSlotPositions[c.Position]).magnitude < 1f;
			Assert.True(GameHarness.RunUntil(() => GameManager.GameBoard.BoardEntities.Values.All(atRest), 2f), "the refilled cards landed");
			Card refilled = GameManager.GameBoard.BoardEntities[cell];
			Card other = GameManager.GameBoard.BoardEntities.Values.First(c => c is PokerCard && c != refilled && !c.CheckFlag(CardFlags.Unmovable));
			Vector2 otherCell = other.Position;
			Tap(refilled);
			Tap(other);
			Assert.Equal(otherCell, refilled.Position);
		}

		[Fact]
		public void PauseStopsTheClockAndTheResumedGameRunsOutToResults()
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(PauseBody));
		}

		static void PauseBody()
		{
			GameHarness.Start();
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);
			StartGameplay();
			GameHarness.Press("GameplayScreen PauseButtonClicked");
			GameHarness.Run(1f);
			Assert.True(UnityEngine.Object.FindObjectOfType<PausePopup>().IsPopupActive);
			float left = GameManager.TimeManager.TimeRemaining;
			GameHarness.Run(2f);
			Assert.Equal(left, GameManager.TimeManager.TimeRemaining);

			GameHarness.Press("PausePopup Hide");
			Assert.True(GameHarness.RunUntil(() => GameManager.TimeManager.TimeRemaining < left, 2f));
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Results, 150f));
		}

		[Fact]
		public void AMeterPressSpendsAMultiplierLevelAlsoAfterAGameQuitWhileItCleared()
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(MeterPressBody));
		}

		static void MeterPressBody()
		{
			GameHarness.Start();
			for (int game = 0; game < 2; game++)
			{
				GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
				GameHarness.Run(1f);
				StartGameplay();
				GameManager.MultiplierManager.AddMultiplier(2);
				GameHarness.Press("GameplayScreen MultiplierMeterPress");
				Assert.Equal(2, GameManager.MultiplierManager.Multiplier);
				// The first game is quit while the press is still clearing its cards.
				GameHarness.Press("GameplayScreen QuitGame");
				Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Home, 10f));
			}
		}

		[Theory]
		[InlineData(0, 10, GameScreenType.PowerupSelection)]
		[InlineData(3, 10, GameScreenType.Map)]
		[InlineData(0, 0, GameScreenType.Map)]
		public void MapPlaysAnUnlockedLevelAndRefusesALockedOneOrOneWithoutLives(int level, int lives, GameScreenType expected)
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(MapBody), level, lives, (int)expected);
		}

		static void MapBody(int level, int lives, int expected)
		{
			GameHarness.Start();
			// A new player's first level opens at once; going back from it shows the map.
			GameHarness.Press("WelcomeScreen OKButtonPressed");
			GameHarness.Run(2f);
			GameHarness.Press("PowerupSelectionScreen GoBack");
			GameHarness.Run(2f);
			Assert.Equal(GameScreenType.Map, ScreenManager.CurrentScreen);
			UserData.Lives = lives;

			MapButton(level).ButtonPressed();
			GameHarness.Run(2f);

			Assert.Equal((GameScreenType)expected, ScreenManager.CurrentScreen);
			Assert.Equal(expected == (int)GameScreenType.PowerupSelection ? level : -1, ScenarioManager.CurrentScenario != null ? ScenarioManager.CurrentScenarioNumber : -1);
			Assert.Equal(lives == 0, UnityEngine.Object.FindObjectOfType<OutOfLivesPopup>().root.activeSelf);
		}

		[Theory]
		[InlineData(2000, true)]
		[InlineData(39, false)]
		public void BuyingAPowerupCostsItsSlotPriceAndIsRefusedWithTooFewChips(int chips, bool bought)
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(BuyBody), chips, bought ? 1 : 0);
		}

		static void BuyBody(int chips, int bought)
		{
			GameHarness.Start();
			UserData.Chips = chips;
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);

			// The first tile (ClockCraze, 40 chips in the first slot) opens its details; the popup's button buys it.
			GameHarness.Press("PowerupSelectionItemSingleplayer/Powerup1 OnClick");
			GameHarness.Press("PowerupDetailsPopup BuyPowerupButtonPressed");

			Assert.Equal(bought == 1, PowerupManager.IsPowerupInInventory(PowerupType.ClockCraze));
			Assert.Equal(bought == 1 ? chips - 40 : chips, UserData.Chips);
			Assert.Equal(bought == 0, ReferenceManager.Object.PurchaseChipsPopup.IsActive);
		}

		[Fact]
		public void AForcedPowerupBehindABoughtOneLeavesTheInventoryWithTheLevel()
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(ForcedBody));
		}

		static void ForcedBody()
		{
			BuyBody(2000, 1);
			// The level forces BatteryBoost from its replay on: it is given into the slot after the bought ClockCraze.
			ScenarioManager.GameplaySettings.Powerups.Forced = new[] { PowerupType.BatteryBoost };
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);
			Assert.Equal(new[] { PowerupType.ClockCraze, PowerupType.BatteryBoost }, PowerupManager.PowerupInventory);

			GameHarness.Press("PowerupSelectionScreen GoBack");
			Assert.Equal(new[] { PowerupType.ClockCraze }, PowerupManager.PowerupInventory);
		}

		[Theory]
		[InlineData(2000, true)]
		[InlineData(50, false)]
		public void KeepPlayingBuysMoreTimeForAHundredChipsOrOffersChipsWhenShort(int chips, bool kept)
		{
			GameHarness.InFreshGame(typeof(SoloTests), nameof(KeepPlayingBody), chips, kept ? 1 : 0);
		}

		static void KeepPlayingBody(int chips, int kept)
		{
			GameHarness.Start();
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);
			StartGameplay();
			UserData.Chips = chips;
			KeepPlayingPopup popup = UnityEngine.Object.FindObjectOfType<KeepPlayingPopup>();
			Assert.True(GameHarness.RunUntil(() => popup.IsActive, 100f));

			GameHarness.Press("KeepPlayingPopup KeepPlayingButtonPressed");
			GameHarness.Run(1f);

			Assert.Equal(kept == 1 ? chips - 100 : chips, UserData.Chips);
			Assert.Equal(kept == 1, GameplayScreen.IsInGamePlayState && GameManager.TimeManager.TimeRemaining > 13f);
			Assert.Equal(kept == 0, ReferenceManager.Object.PurchaseChipsPopup.IsActive);
		}

		[Theory]
		[InlineData(0, 0)]
		[InlineData(1000, 1)]
		[InlineData(3000, 3)]
		public void TimedOutGameRefusesKeepPlayingAndResultsGiveStarsChipsOrTakeALifeAndSaveTheProgress(int bonus, int stars)
		{
			string user = "71" + bonus;
			GameHarness.InFreshGame(typeof(SoloTests), nameof(ResultsBody), bonus, stars, user);
			if (stars > 0)
				GameHarness.InFreshGame(typeof(SoloTests), nameof(ProgressFromServerBody), user);
		}

		static void ResultsBody(int bonus, int stars, string user)
		{
			GameHarness.Start(facebookUser: user);
			// A new player signs in from the welcome screen and is sent to the first level; this test plays the generic one.
			GameHarness.Press("WelcomeScreen SignIntoFacebookButtonPressed");
			Assert.True(GameHarness.RunUntil(() => UserData.IsOnlinePlayer && ScreenManager.CurrentScreen == GameScreenType.PowerupSelection, 10f));
			GameHarness.Press("ScenarioManager PlayScenario " + GenericLevel);
			GameHarness.Run(1f);
			StartGameplay();
			int chips = UserData.Chips, lives = UserData.Lives;
			GameHarness.Press("CheatManager AddBonusScore " + bonus);
			KeepPlayingPopup popup = UnityEngine.Object.FindObjectOfType<KeepPlayingPopup>();
			Assert.True(GameHarness.RunUntil(() => popup.IsActive, 100f));

			// Refused: the offer runs out.
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Results, 30f));
			// The tally, the life check and the save.
			GameHarness.Run(15f);

			Assert.Equal(stars, UserData.ScenarioProgress(GenericLevel));
			Assert.Equal(stars > 0 ? lives : lives - 1, UserData.Lives);
			Assert.Equal(chips + ProgressionManager.BonusChipsPerStar.Take(stars).Sum(), UserData.Chips);
			Assert.Equal(stars > 0 ? GenericLevel + 1 : 0, UserData.OverallScenarioProgress);

			// On to the map: a passed level unlocks the next one, which the map then opens.
			GameHarness.Press("ResultsScreen FinishAnimationOrGoToNextScreen");
			GameHarness.Run(1f);
			GameHarness.Press("ChipPromoPopUp Hide");
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Map, 10f));
			Assert.Equal(stars > 0, GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.PowerupSelection && ScenarioManager.CurrentScenarioNumber == GenericLevel + 1, 20f));
		}

		/// <summary>The same Facebook player on a new device gets the level progress back from the server.</summary>
		static void ProgressFromServerBody(string user)
		{
			GameHarness.Start(facebookUser: user);
			GameHarness.Press("WelcomeScreen SignIntoFacebookButtonPressed");
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Home, 10f));
			Assert.Equal(GenericLevel + 1, UserData.OverallScenarioProgress);
			Assert.True(UserData.ScenarioProgress(GenericLevel) > 0);
		}

		// ---- the player's hand ----

		/// <summary>From the powerup selection to the first frame of play: the start button, then the level's challenge popup waved off.</summary>
		static void StartGameplay()
		{
			GameHarness.Press("PowerupSelectionScreen StartGame");
			Assert.True(GameHarness.RunUntil(() => ChallengePopup.IsShowing, 10f));
			GameHarness.Run(1f);
			GameHarness.Press("ChallengePopup WaitDoneButtonPressed");
			GameHarness.Press("ChallengePopup WaitDoneButtonPressed");
			Assert.True(GameHarness.RunUntil(() => GameplayScreen.IsInGamePlayState, 20f));
		}

		static ScenarioItemButton MapButton(int level)
		{
			return UnityEngine.Object.FindObjectsOfType<ScenarioItemButton>().First(button => button.ScenarioNumber == level);
		}

		static void Tap(Card card)
		{
			GameHarness.Tap(card.WorldPosition);
		}

		static void Swipe(Vector3 from, Vector3 to)
		{
			GameHarness.Swipe(from, to, 5);
		}

		/// <summary>
		/// A card a, a neighbour q of it and a card b of a's value elsewhere, such that swapping b and q puts a pair (a, b) in a line
		/// whose other cards make no other hand with them, and no special card stands next to the cards.
		/// </summary>
		static void FindPairSwap(out Card a, out Card b, out Card q)
		{
			Dictionary<Vector2, Card> board = GameManager.GameBoard.BoardEntities;
			Vector2[] steps = { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
			// No special card (a lock locks its neighbours) next to the cards that move or match.
			Func<Vector2, bool> plainAround = p => steps.All(s => !board.TryGetValue(p + s, out Card n) || n is PokerCard);
			foreach (Card first in board.Values.Where(c => c is PokerCard))
				foreach (Vector2 step in steps)
				{
					if (!board.TryGetValue(first.Position + step, out Card neighbour) || !(neighbour is PokerCard) || !plainAround(first.Position) || !plainAround(neighbour.Position))
						continue;
					bool row = step.y == 0;
					List<Card> others = board.Values.Where(c => (row ? c.Position.y == first.Position.y : c.Position.x == first.Position.x) && c != first && c != neighbour).ToList();
					if (others.Any(c => !(c is PokerCard)) || others.Select(c => c.CardValue).Distinct().Count() != others.Count || others.Any(c => c.CardValue == first.CardValue))
						continue;
					Card second = board.Values.FirstOrDefault(c => c is PokerCard && c != first && c != neighbour && c.CardValue == first.CardValue && !others.Contains(c)
						&& (c.Position - first.Position).magnitude > 1.5f && (c.Position - neighbour.Position).magnitude > 1.5f
						&& plainAround(c.Position) && others.Concat(new[] { first, c }).Any(x => x.Type != first.Type));
					if (second != null)
					{
						a = first;
						b = second;
						q = neighbour;
						return;
					}
				}
			throw new Xunit.Sdk.XunitException("no swap makes a lone pair on this board");
		}
	}
}
