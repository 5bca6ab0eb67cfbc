using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Challenges, combos, special cards, powerups, hot hand, hints, tutorials and the automated tester, in levels started
	/// as the Player starts them and played by presses through UICamera.
	/// </summary>
	public class GameplayExtrasTests
	{
		/// <summary>The plain level (GenericScenario): goal 1000 points, hints on, start-of-game powerups for sale.</summary>
		const int PlainLevel = 13;

		/// <summary>The activated-powerups tutorial (TeachActivatedPowerups), which sells PowerMeterFreeze, TimeFreeze and CardgasmExtender.</summary>
		const int PowerupsLevel = 10;

		/// <summary>The bomb boss level (CharChal_ScoreDetonate), whose deck holds bombs.</summary>
		const int BombLevel = 26;

		/// <summary>The bosses whose rules are in their settings: the 60-second one (CharChal_Only60SecToPlay), the pairs one (CharChal_PairsScoreZero).</summary>
		const int MinuteBoss = 16, PairsBoss = 18;

		static GameBoard Board { get { return GameManager.GameBoard; } }

		/// <summary>From the map to interactive play of a level: its powerup screen (buying the named ones), play, the rules popup.</summary>
		static void PlayLevel(int level, params string[] buy)
		{
			GameHarness.Press("ScenarioManager PlayScenario " + level);
			GameHarness.Run(1);
			foreach (string powerup in buy)
				GameHarness.Press("PowerupManager BuyPowerup " + powerup);
			GameHarness.Press("PowerupSelectionScreen StartGame");
			Assert.True(GameHarness.RunUntil(() => ChallengePopup.IsShowing, 10));
			GameHarness.Press("ChallengePopup WaitDoneButtonPressed");
			Assert.True(GameHarness.RunUntil(() => GameplayScreen.IsInGamePlayState && GameManager.CardManager.IsClearingDone, 30));
		}

		static void Tap(Card card)
		{
			GameHarness.Tap(card.WorldPosition);
		}

		static void Swipe(Card a, Card b)
		{
			GameHarness.Swipe(a.WorldPosition, b.WorldPosition, 4);
		}

		/// <summary>
		/// Deals a row of the board from the deck: a pair of one value at its left end, then three cards of other values, each a
		/// different one, so that the row (a five-card hand) makes that pair and no larger hand.
		/// </summary>
		static Card[] LayPair(int row)
		{
			Card[] pair = GameManager.CardManager.DeckCards.Where(c => c is PokerCard).GroupBy(c => c.CardValue).First(g => g.Count() >= 2).Take(2).ToArray();
			Deal(pair[0], new Vector2(0, row));
			Deal(pair[1], new Vector2(1, row));
			DealOtherValues(row, pair[0].CardValue);
			return pair;
		}

		/// <summary>Deals the last three cells of a row from the deck: poker cards of values other than the given one, each a different one.</summary>
		static void DealOtherValues(int row, int value)
		{
			Card[] others = GameManager.CardManager.DeckCards.Where(c => c is PokerCard && c.CardValue != value).GroupBy(c => c.CardValue).Select(g => g.First()).Take(3).ToArray();
			for (int x = 2; x < 5; x++)
				Deal(others[x - 2], new Vector2(x, row));
		}

		[Fact]
		public void ChallengeCompletesWithItsBannerAndReminderThenEarnsItsStar()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(ChallengeBody));
		}

		static void ChallengeBody()
		{
			GameHarness.Start();
			PlayLevel(PlainLevel);
			Challenge challenge = ScenarioManager.activeChallenges.Single();
			ChallengeReminder reminder = UnityEngine.Object.FindObjectOfType<ChallengeReminder>();
			Assert.True(Field<GameObject>(reminder, "root").activeSelf);
			Assert.False(challenge.Completed);

			GameHarness.Press("CheatManager AddBonusScore 1000");
			GameHarness.Run(0.5f);

			Assert.True(challenge.Completed);
			Assert.Equal(100, challenge.GetPercentageComplete());
			Assert.Equal(challenge.Text, Field<UILabel>(UnityEngine.Object.FindObjectOfType<ChallengeCompletePopup>(), "challengeLabel").text);
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Results, 200));
			Assert.False(Field<GameObject>(reminder, "root").activeSelf);
			Assert.Equal(1, ScenarioManager.ComputeStars());
		}

		/// <summary>A serialized private field of a component, as the scene wired it.</summary>
		static T Field<T>(object component, string name)
		{
			return (T)component.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(component);
		}

		[Fact]
		public void TwoQuickClearsFireTheQuickMatchComboAndItsFlyout()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(ComboBody));
		}

		static void ComboBody()
		{
			GameHarness.Start();
			PlayLevel(PlainLevel);
			// Cards fall into a cleared cell from above, so the lower pair stays in place when the upper one clears.
			Card[] first = LayPair(4);
			Card[] second = LayPair(2);

			Swipe(first[0], first[1]);
			Swipe(second[0], second[1]);

			ComboFlyoutText flyout = UnityEngine.Object.FindObjectOfType<ComboFlyoutText>();
			// Each queued flyout shows until its tween ends; the last one hides it. The combos of one hand share its title ("ACE OF SPADES + QUICK MATCH").
			Assert.True(GameHarness.RunUntil(() => flyout.root.activeSelf && flyout.titleLabel.text.Contains("QUICK MATCH"), 10));
			Assert.True(GameHarness.RunUntil(() => !flyout.root.activeSelf, 3));
		}

		/// <summary>Puts a card on a board cell in place of the one there, which goes back to its deck.</summary>
		static void Deal(Card card, Vector2 cell)
		{
			GameManager.CardManager.DeckCards.Remove(card);
			GameManager.CardManager.ReplaceActiveCard(Board.BoardEntities[cell], card, false);
		}

		[Fact]
		public void RedNinesAndACardMatchedAgainPayTheirComboBonuses()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(ComboBonusBody));
		}

		static void ComboBonusBody()
		{
			GameHarness.Start();
			PlayLevel(PlainLevel);
			CardManager cards = GameManager.CardManager;
			// A poker card of another value than nine takes a card's place.
			Action<Card> replace = card => Deal(cards.DeckCards.First(c => c is PokerCard && c.CardValue != 9), card.Position);
			// No nine and no special card is left on the board.
			foreach (Card card in Board.BoardEntities.Values.Where(c => !(c is PokerCard) || c.CardValue == 9).ToArray())
				replace(card);
			// The rest of the top row: three other values, which make no hand with a pair of nines.
			DealOtherValues(4, 9);
			Func<CardType, Card> nine = suit => cards.DeckCards.Single(c => c.Type == suit && c.CardValue == 9);
			Card hearts = nine(CardType.Heart), diamonds = nine(CardType.Diamond), spades = nine(CardType.Spade);
			Vector2 left = new Vector2(0, 4), right = new Vector2(1, 4);

			foreach (Card[] pair in new[] { new[] { hearts, diamonds }, new[] { hearts, spades } })
			{
				Assert.True(GameHarness.RunUntil(() => cards.IsClearingDone, 3));
				GameHarness.Run(1);
				// The refill may have dealt a nine of this pair from the deck (the spades, or the hearts cleared before): it is taken off again.
				foreach (Card dealt in pair.Where(c => Board.BoardEntities.ContainsValue(c)).ToArray())
					replace(dealt);
				Deal(pair[0], left);
				Deal(pair[1], right);
				int score = GameManager.GameScore, multiplier = GameManager.MultiplierManager.Multiplier;

				Swipe(pair[0], pair[1]);

				// Red balloons (a nine of hearts with a nine of diamonds) pays 1000; you again (a card of the last hand) 10.
				Assert.Equal(score + 50 * multiplier + (pair[1] == diamonds ? 1000 : 10), GameManager.GameScore);
			}
		}

		[Theory]
		[InlineData(PairsBoss, 90, 0)]
		[InlineData(MinuteBoss, 60, 50)]
		public void ABossPlaysByTheRuleItsNameStates(int level, int seconds, int pairPoints)
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(BossBody), level, seconds, pairPoints);
		}

		static void BossBody(int level, int seconds, int pairPoints)
		{
			GameHarness.Start();
			PlayLevel(level);
			Assert.InRange(GameManager.TimeManager.TimeRemaining, seconds - 5, seconds);
			// Only the hand's own score: no combo bonus (red nines pay 1000).
			ScenarioManager.GameplaySettings.Game.AllowCombos = false;
			Card[] pair = LayPair(4);
			int score = GameManager.GameScore, multiplier = GameManager.MultiplierManager.Multiplier;

			Swipe(pair[0], pair[1]);

			Assert.Equal(score + pairPoints * multiplier, GameManager.GameScore);
		}

		[Theory]
		[InlineData(PlainLevel, SpecialCardValues.Gold)]
		[InlineData(PlainLevel, SpecialCardValues.Battery)]
		[InlineData(PlainLevel, SpecialCardValues.Clock)]
		[InlineData(PlainLevel, SpecialCardValues.Lock)]
		[InlineData(BombLevel, SpecialCardValues.Bomb)]
		public void ASpecialCardNextToAClearedHandIsTriggeredAndCleared(int level, SpecialCardValues kind)
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(SpecialCardBody), level, (int)kind);
		}

		static void SpecialCardBody(int level, int kind)
		{
			GameHarness.Start();
			PlayLevel(level);
			Card dealt = Board.BoardEntities.Values.FirstOrDefault(c => c.Type == CardType.SpecialCard && c.CardValue == kind);
			if (dealt != null)
			{
				// Dealt already: a deck card takes its place, which returns it to the level's special deck.
				Deal(GameManager.CardManager.DeckCards.First(), dealt.Position);
			}
			// The special card takes the place of the card below a laid pair.
			Card[] pair = LayPair(3);
			Card special = GameManager.CardManager.SpecialDeck.First(c => c.CardValue == kind);
			GameManager.CardManager.SpecialDeck.Remove(special);
			GameManager.CardManager.ReplaceActiveCard(Board.BoardEntities[pair[0].Position - Vector2.up], special, false);
			bool triggered = false;
			Card.SpecialCardTriggeredEvent += c => triggered |= c == special;
			int chips = StatManager.ChipsEarnedInGame;
			float time = GameManager.TimeManager.TimeRemaining, start = Time.time;

			Swipe(pair[0], pair[1]);
			GameHarness.Run(2);

			Assert.True(triggered);
			Assert.DoesNotContain(special, Board.BoardEntities.Values);
			if (kind == (int)SpecialCardValues.Gold)
				Assert.Equal(chips + 1, StatManager.ChipsEarnedInGame);
			if (kind == (int)SpecialCardValues.Clock)
				Assert.True(GameManager.TimeManager.TimeRemaining >= time - (Time.time - start) + 0.9f);
		}

		[Fact]
		public void ABoughtPowerupIsRefundedAtItsPrice()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(RefundBody));
		}

		static void RefundBody()
		{
			GameHarness.Start();
			GameHarness.Press("ScenarioManager PlayScenario " + PlainLevel);
			GameHarness.Run(1);
			int chips = UserData.Chips, price = PowerupManager.PowerupCost(PowerupType.ClockCraze);
			Assert.True(price > 0);

			GameHarness.Press("PowerupManager BuyPowerup ClockCraze");
			Assert.Equal(chips - price, UserData.Chips);
			Assert.Equal(new[] { PowerupType.ClockCraze }, PowerupManager.PowerupInventory);

			GameHarness.Press("PowerupManager RefundPowerup ClockCraze");
			Assert.Equal(chips, UserData.Chips);
			Assert.Empty(PowerupManager.PowerupInventory);
		}

		[Fact]
		public void ABoughtManualPowerupIsDealtAsACardAndFiresWhenHeld()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(ManualPowerupBody));
		}

		static void ManualPowerupBody()
		{
			GameHarness.Start();
			PowerupType fired = PowerupType.Num;
			Powerup.PowerupActivated += type => fired = type;
			PlayLevel(PowerupsLevel, "PowerMeterFreeze");
			PowerupCard card = Board.BoardEntities.Values.OfType<PowerupCard>().Single();
			Assert.Equal(PowerupType.PowerMeterFreeze, card.powerupType);
			GameHarness.Run(1);
			Assert.Equal(PowerupType.Num, fired);

			GameHarness.Touch(card.WorldPosition, true);
			GameHarness.Run(0.2f);
			Assert.Equal(PowerupType.Num, fired);
			GameHarness.Run(0.5f);
			GameHarness.Touch(card.WorldPosition, false);

			Assert.True(GameHarness.RunUntil(() => fired == PowerupType.PowerMeterFreeze, 3));
		}

		[Fact]
		public void TheFinalDrawPowerupSpendsTheMultiplierLeftAtTimeUpBeforeTheResults()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(FinalDrawBody));
		}

		static void FinalDrawBody()
		{
			GameHarness.Start();
			bool finalDraw = false;
			GameplayScreen.FinalDrawStarted += () => finalDraw = true;
			PlayLevel(PowerupsLevel, "PowerMeterFreeze", "CardgasmExtender");
			// The level's tutorial holds the clock until its powerup card has fired.
			PowerupCard card = Board.BoardEntities.Values.OfType<PowerupCard>().Single();
			GameHarness.Touch(card.WorldPosition, true);
			GameHarness.Run(0.7f);
			GameHarness.Touch(card.WorldPosition, false);
			Assert.True(GameHarness.RunUntil(() => GameManager.TimeManager.TimeRemaining < 2, 120));
			GameHarness.Press("CheatManager AddMultiplier 2");

			Assert.True(GameHarness.RunUntil(() => finalDraw, 30));
			// Paused and resumed, the final draw goes on.
			GameHarness.Press("GameplayScreen PauseButtonClicked");
			GameHarness.Run(1);
			GameHarness.Press("PausePopup Hide");
			Assert.True(GameHarness.RunUntil(() => GameplayScreen.IsInFinalDrawState, 3));
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Results, 60));
			Assert.Equal(1, GameManager.MultiplierManager.Multiplier);
		}

		[Fact]
		public void AHotHandClearedInTimeAddsItsMultiplierToTheHandsScore()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(HotHandBody));
		}

		static void HotHandBody()
		{
			GameHarness.Start();
			PlayLevel(PlainLevel);
			ScenarioManager.GameplaySettings.Game.AllowCombos = false;
			Card[] pair = LayPair(4);
			Assert.True(ScreenManager.GameplayScreen.HotHand.TriggerHotHand(MatchType.Pair));
			Assert.True(GameHarness.RunUntil(() => HotHand.IsActive, 10));
			Assert.Equal(MatchType.Pair, HotHand.ActiveHand);
			int score = GameManager.GameScore, multiplier = GameManager.MultiplierManager.Multiplier;

			Swipe(pair[0], pair[1]);

			Assert.Equal(score + 50 * (multiplier + HotHand.Multiplier), GameManager.GameScore);
			Assert.Equal(1, StatManager.HotHandsCleared);
		}

		[Fact]
		public void AfterIdlingTheHintHandPointsAtAHandOnTheBoard()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(HintBody));
		}

		static void HintBody()
		{
			GameHarness.Start();
			PlayLevel(PlainLevel);
			HandGraphic hand = UnityEngine.Object.FindObjectOfType<HintManager>().hand;
			GameHarness.Run(4);
			Assert.False(hand.gameObject.activeSelf);

			Assert.True(GameHarness.RunUntil(() => hand.gameObject.activeSelf, 2));
			// It shows a swipe over a hand on the board, or with none there, the first card of a swap that makes one.
			Card shown = Board.BoardEntities.Values.Single(c => Vector3.Distance(Board.GlobalBoardSlotPositions[c.Position], hand.transform.position) < 0.01f);
			Assert.True(GameManager.CardManager.Matches.Count == 0 || GameManager.CardManager.Matches.Any(m => m.MatchedCards.Contains(shown)));
		}

		[Fact]
		public void TheFirstLevelTutorialGuidesASwapAndAClearThenStartsTheClock()
		{
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(TutorialBody));
		}

		static void TutorialBody()
		{
			GameHarness.Start();
			// A new player's first level is the swap-and-swipe tutorial.
			GameHarness.Press("WelcomeScreen OKButtonPressed");
			GameHarness.Run(2);
			GameHarness.Press("PowerupSelectionScreen StartGame");
			Assert.True(GameHarness.RunUntil(() => TutorialPopup.IsAnInstanceActive && GameplayScreen.IsInGamePlayState, 20));
			Assert.False(GameManager.TimeManager.IsTimerRunning);
			GameHarness.Press("TutorialPopup ButtonPressed");

			HandGraphic hand = UnityEngine.Object.FindObjectOfType<HintManager>().hand;
			Vector2 first = new Vector2(2, 2), second = new Vector2(0, 2);
			Assert.True(GameHarness.RunUntil(() => hand.gameObject.activeSelf, 3));
			Assert.Equal((Vector2)Board.GlobalBoardSlotPositions[first], (Vector2)hand.transform.position);
			Card tapped = Board.BoardEntities[first];
			Tap(tapped);
			Tap(Board.BoardEntities[second]);
			Assert.True(GameHarness.RunUntil(() => Board.BoardEntities[second] == tapped && !tapped.IsMoving, 3));
			// The swap laid the lesson's pair, which the swipe clears.
			Swipe(Board.BoardEntities[first], Board.BoardEntities[first + Vector2.right]);
			Assert.True(GameManager.GameScore > 0);
			GameHarness.Run(2);
			GameHarness.Press("MessagePopup CancelButtonCallback");
			Assert.True(GameHarness.RunUntil(() => TutorialPopup.IsAnInstanceActive, 3));
			Assert.False(GameManager.TimeManager.IsTimerRunning);
			GameHarness.Press("TutorialPopup ButtonPressed");
			Assert.True(GameHarness.RunUntil(() => ChallengePopup.IsShowing, 3));
			GameHarness.Press("ChallengePopup WaitDoneButtonPressed");

			Assert.True(GameHarness.RunUntil(() => GameManager.TimeManager.IsTimerRunning, 3));
		}

		[Fact]
		public void TheAutomatedTesterPlaysALevelWithItsOwnMovesGameAfterGame()
		{
			string prefs = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(PassAllLevelsBody), prefs);
			GameHarness.InFreshGame(typeof(GameplayExtrasTests), nameof(TesterBody), prefs);
		}

		/// <summary>A player past the tutorials, who starts on Home.</summary>
		static void PassAllLevelsBody(string prefs)
		{
			GameHarness.Start(prefs);
			GameHarness.Press("CheatManager FillProgress");
			UserData.SaveUserData();
		}

		static void TesterBody(string prefs)
		{
			GameHarness.Start(prefs);
			Assert.Equal(GameScreenType.Home, ScreenManager.CurrentScreen);
			var screens = new List<GameScreenType>();
			ScreenManager.ScreenChanged += screen => screens.Add(screen);

			GameHarness.Press("AutomatedTester set_enabled true");

			// Its own swipes clear hands; the game reaches its results and the next game is played.
			Assert.True(GameHarness.RunUntil(() => GameManager.GameScore > 0, 100));
			// From its first score the rest of the level's 90 s, the keep-playing offer and the time-up take about 100 s; clock cards add more.
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Results, 300));
			Assert.True(GameHarness.RunUntil(() => GameplayScreen.IsInGamePlayState, 60));
			Assert.Equal(new[] { GameScreenType.Map, GameScreenType.PowerupSelection, GameScreenType.Gameplay, GameScreenType.Results,
				GameScreenType.PowerupSelection, GameScreenType.Gameplay }, screens);
		}
	}
}
