// The start: does the host's part of Unity (builds scenes 0 and 1, runs the frames, turns typed lines into button presses).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scenes from the tables below, runs the frame loop at a fixed step and hands each typed
/// line "ComponentType Method [arg]" to the live object carrying that component.
/// </summary>
static class Program
{
	const float Step = 1f / 30f;
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>The saga levels, in map order: the three tutorials first, then one of each other level class.</summary>
	static readonly string[] Levels = ("TeachSwapAndSwipe TeachPowerupsAndHotHand TeachMultiplierAndBatteryCard AwardFirstPostTutorialGame " +
		"TeachPickupsFirstTime TeachMultiplierMeter TeachHotHand TeachAPowerup TeachASpecialCard TeachAutomaticPowerups TeachActivatedPowerups " +
		"TeachHandsAsChallenges ExplainSequenceScenario GenericScenario CharChal_NoHotHand CharChal_DoubleLockRate CharChal_Only60SecToPlay " +
		"CharChal_NoMultiplier CharChal_PairsScoreZero CharChal_Only5CardMatchesScore CharChal_NoDeuces CharChal_QuickClearOrPay " +
		"CharChal_BrickLayer CharChal_NegativePickups CharChal_RandomSwaps CharChal_RandomCardFlip CharChal_ScoreDetonate").Split(' ');

	static readonly string[] Screens = ("HomeScreen LeaderboardScreen AwardScreen InviteScreen TableDetailsScreen PowerupSelectionScreen " +
		"MultiplayerPowerupSelectionScreen GameplayScreen ResultsScreen RankScreen AboutScreen SettingsScreen InboxScreen MainMenuScreen " +
		"WelcomeScreen MapScreen TablesScreen").Split(' ');

	/// <summary>The popups and overlays the screens open.</summary>
	static readonly string[] Popups = ("TimeupPopup KeepPlayingPopup ChallengeCompletePopup ChallengePopup CharacterPopup ChipPromoPopUp " +
		"DisableAdsReminderPopup FirstTimePowerupPopup FriendUnlockPopup LevelUpPopup NewCardPopup NudgeConfirmationPopup OutOfLivesPopup " +
		"PausePopup PowerupDetailsPopup PowerupDiscountPopup PowerupUnlockedPopup " +
		"SingleplayerPopup FacebookLoginPrompt FakeAd").Split(' ');

	/// <summary>
	/// The store's rows, by tab and product number (1-6 chips, 9-11 lives, 7 removes ads); the ad removal row has a parent
	/// of its own, which the popup hides once ads are off.
	/// </summary>
	static readonly string[] StoreRows = ("Coins/Product1 Coins/Product2 Coins/Product3 Coins/Product4 Coins/Product5 Coins/Product6 " +
		"Lives/Product9 Lives/Product10 Lives/Product11 Other/DisableAds/Product7").Split(' ');

	/// <summary>The sound cues the code plays, as blank clips of those names (there is no audio here).</summary>
	const string Cues = "AutoMatchClear,BatteryBoost,BuyChips,CardDeal,CardDrop,CardFlip,CardIgnition,CardLand,CardOnFire,CardPowHigh,CardSelect," +
		"CardStack,CardSwap,ChallengeCompleted,ChallengeFailed,ChallengeUnlocked,ChipCountResults,ChipExplosion,ChipScore,Clock,ClockCraze," +
		"DeucesWild,FinalDrawCardExplosion,FinalDrawExtender,FinalDrawStart,HotHandFail,HotHandStart,HotHandSuccess,HotSuitFireballFly," +
		"HotSuitFireballLand,HotterHand,LevelUpFireworks,LevelUpPopup,Lock,MovesCountdown,MultiplierDoubler,MultiplierGain,MultiplierLoss," +
		"PowerMeterFreeze,PowerMeterFreezeIceBreak,PowerupDeselected,PowerupSelected,PureMultiplier,RankChange,RankUp,ReverseScoring," +
		"ScoreBoardSlotStop,ScoreTally,SuitDestroyer,TableLost,TickTock,TimeFreeze,TimeUp,TimeWarning,WildParty,WildPartyExplode," +
		"CardClear01,CardClear02,CardClear03,CardClear04,CardClear05,CardClear06,CardClear07,CardClear08,CardClear09,CardClear10";

	/// <summary>
	/// Scene 1 in the Awake order the code needs, one object a line: "path: components = field=value ...".
	/// No ": components" means the one named like the object; a leading '-' makes the object start inactive (a root so marked is a prefab);
	/// a value "@path" is the object built at that path ("@" alone is none, "@a,@b" an array or List). Each root is filled and
	/// activated in this order.
	/// </summary>
	static IEnumerable<string> Scene1()
	{
		// Presses that hit no collider (the board) reach TouchManager. The screen is 2 world units high and the UI's roots are scaled
		// to it (UIRoot), as under NGUI, so their children's local units are pixels: the board's cell (c, r) is at screen
		// (w/2 - 200 + 100c, h/2 - 200 + 100r).
		yield return "Camera: Camera UICamera = fallThrough=@TouchManager orthographicSize=1";
		// A board of 100-pixel cells (one-cell swipes count as swipes, TouchManager.minSqrDistanceForDrag).
		yield return "ReferenceManager = prefabs.card=@Card objects.boardObject=@Board objects.majorEffectsPanel=@MajorEffectsPanel objects.gameplayPanel=@GameplayPanel " +
			"objects.gridSprite.width=500 objects.gridSprite.height=500 " +
			"prefabs.flyoutLabel_Bonus=@BonusFlyoutLabel prefabs.clockCard_Flyout=@FlyoutLabel prefabs.batteryCard_Flyout=@FlyoutLabel " +
			"prefabs.powerupActivationMeter=@PowerupActivationMeter prefabs.batteryBoost_Battery=@BatteryBoost prefabs.finalDrawExtender_Extender=@FinalDrawExtender " +
			"prefabs.powerupReminderLabel=@FlyoutLabel prefabs.suitDestroyer_Hammer=@SpriteAnimation prefabs.boltStrike=@SpriteAnimation prefabs.electricity=@SpriteAnimation " +
			"prefabs.reverseScoring_Effect=@ReverseScoringEffect " +
			// The particle effects that the effects wait on are one-shot bursts.
			string.Join(" ", ("autoMatchClear_Nuke multiplierDoubler_SparkleExplosion powerMeterFreeze_Explode bombDetonate explode05 explosion_Ice " +
				"explosion_Sparkle_Powerup hothand_Clear_Particles nuke_Small starExplosion_Light starExplosion_LightMedium starExplosion_Medium starExplosion_Large")
				.Split(' ').Select(p => "prefabs." + p + "=@Burst"));
		// Two powerups' sprite animations (one blank frame): a token halfway calls the effect's step, and the end its OnAnimEnd.
		yield return "-BatteryBoost: UISprite SpriteAnimation BatteryBoostScript = eventReciever=@BatteryBoost frames=[\"\"] " +
			"tokens=[{\"time\":0.5,\"function\":\"StartIntake\"}] onAnimOver={\"function\":\"OnAnimEnd\"}";
		yield return "-FinalDrawExtender: UISprite SpriteAnimation CardgasmExtenderScript = eventReciever=@FinalDrawExtender frames=[\"\"] " +
			"tokens=[{\"time\":0.5,\"function\":\"TokenHandler\"}] onAnimOver={\"function\":\"OnAnimEnd\"} intake=@Burst expel=@Burst";
		// The reverse-scoring fuse: its controller plays the fuse's clip (blank) on the Animation beside it.
		yield return "-ReverseScoringEffect: Animation ReverseScoringController = Animation.clip={\"name\":\"Fuse\"}";
		// The effects' sprite animations, of one blank frame.
		yield return "-SpriteAnimation: UISprite SpriteAnimation = frames=[\"\"]";
		// A particle burst that plays once and is gone within a second (its intake and expel among them).
		yield return "-Burst: ParticleSystem = loop=false duration=0.5 startLifetime=0.5";
		// The hold meter on a powerup card fills only while pressed (its press enables it).
		yield return "-PowerupActivationMeter: PowerupActivationMeter = enabled=false";
		// The flying label prefab: one fade (TweenAlpha) waiting to be played.
		yield return "-FlyoutLabel: UILabel TweenAlpha FlyoutLabel = TweenAlpha.enabled=false tweenAlphas=@FlyoutLabel";
		// The bonus text's copies are pooled (BonusPopupTextVFX), so it stays when done.
		yield return "-BonusFlyoutLabel: UILabel TweenAlpha FlyoutLabel = TweenAlpha.enabled=false tweenAlphas=@BonusFlyoutLabel onEndDeleteObj=false";
		// The card prefab: its animation components wait disabled until a card activates them.
		yield return "-Card: CardPrefabData WiggleComponent FlipComponent CardDropComponent CardSwapComponent CardClearComponent SpecialCardConnectorScript = " +
			"WiggleComponent.enabled=false FlipComponent.enabled=false CardSwapComponent.enabled=false CardClearComponent.enabled=false " +
			// A dropped card falls and bounces in the board's pixels and is at rest within 0.7 s (the final draw waits 1 s for the board
			// to settle before it spends the next level); the special cards' sprite animations have one blank frame.
			"CardDropComponent.gravity=-20000 CardDropComponent.restitution=0.25 CardPrefabData.boltAnimator.frames=[\"\"] CardPrefabData.clockAnimator.frames=[\"\"] CardPrefabData.coinAnimator.frames=[\"\"]";
		// The live parents of the cards and of the effects (the countdown among them).
		yield return "Board: =" + UIRoot();
		// The markers on a tapped card, waiting hidden on the board; their clips are blank.
		yield return "-Board/Selected: Animation CardSelectionIndicator = intro=Intro ready=Ready";
		yield return "-Board/Denied: Animation CardSelectionIndicator = intro=Intro ready=Ready";
		yield return "MajorEffectsPanel: UIPanel =" + UIRoot();
		yield return "GameplayPanel: UIPanel =" + UIRoot();
		yield return "LogManager";
		yield return "ScenarioManager: ScenarioSettings ScenarioManager";
		// Each level's goal is its first star's score (the stars' default goals are 1000, 2000, 3000); the generic level sells three start-of-game powerups.
		for (int i = 0; i < Levels.Length; i++)
			yield return "ScenarioManager/Level " + (i + 1) + ": ChallengeXScore " + Levels[i] + " = valueRequired=1000" +
				(Levels[i] == "GenericScenario" ? " ScenarioSettings.Powerups.Allowed=ClockCraze,BatteryBoost,HotterHand" : "") + ExtraSettings(Levels[i]) +
				// A boss speaks its quotes (Localization keys, CharacterPopup); the texts are not here, so they are blank.
				(Levels[i].StartsWith("CharChal_") ? " character={\"qoutes\":[\"\",\"\",\"\",\"\",\"\",\"\"]}" : "");
		foreach (string name in "ProgressionManager AdManager AnalyticsManager CheatManager MessagePopup".Split(' '))
			yield return name;
		yield return "GameManager: CardManager ChipManager GameManager";
		// Before MultiplierManager, whose Awake reaches ScreenManager.GameplayScreen (through CardManager.MultiplierChangedCB).
		yield return "ScreenManager = startScreen=Home";
		// The scene's two music tracks (0 in game, 1 in the menus); there is no audio here.
		yield return "SoundManager = musicTracks=2 soundEffects=" + Cues;
		// The meter's tuning curves, one segment each: a match fills at its full rate; the meter decays 0.05 a second.
		yield return "MultiplierManager = meterFillFactor=[{\"x1\":1,\"x2\":10,\"y1\":1,\"y2\":1}] decayRatePerSec=[{\"x1\":1,\"x2\":10,\"y1\":0.05,\"y2\":0.05}] " +
			"freezeShineAnimation.frames=[\"\"] freezeShakeAnimation.frames=[\"\"]";
		yield return "TouchManager = selectionIndicator=@Board/Selected denialIndicator=@Board/Denied";
		foreach (string name in "HintManager StoreManager".Split(' '))
			yield return name;
		// The pointing hand (of the hints and the tutorials) is placed in its parent's space, hidden until it shows.
		yield return "-HintManager/Hand: Animation HandGraphic";
		// The bonuses the code gives three combos (Combo_Broke's comment, the others' debug Reset values).
		yield return "Combos: Combo_AceOfSpades Combo_Broke Combo_ColorMatch Combo_Consolation Combo_DeadmansHand Combo_Escalation " +
			"Combo_Forethought Combo_LuckySevens Combo_Potential Combo_QuickMatch Combo_RedBalloons Combo_Royalty Combo_YouAgain = " +
			"comboValue=50 scoreAddition=1000 scoreBonus=10";
		yield return "AudioListener: AudioListener AudioListenerHelper";
		foreach (string incentive in Enum.GetNames(typeof(FirstPressIncentiveScript.IncentiveType)))
			yield return "FirstPress" + incentive + ": FirstPressIncentiveScript = incentiveType=" + incentive;
		foreach (string name in "PowerupManager InAppPurchaseManager KiipAdManager ChartboostManager SocialMediaManager GameScaler BuildInformation".Split(' '))
			yield return name;
		// UIManager holds several elements of one type, which the generic filling cannot tell apart.
		yield return "UIManager = inputBlockerDark=@UIManager/Dark superInputBlockerDark=@UIManager/SuperDark adInputBlockerDark=@UIManager/AdDark " +
			"compactHeader=@UIManager/CompactHeader expandedHeader=@UIManager/ExpandedHeader " +
			"navButtons1x1=" + string.Join(",", Enumerable.Range(1, 6).Select(i => "@UIManager/NavButton" + i));
		foreach (string name in "Dark SuperDark AdDark".Split(' '))
			yield return "-UIManager/" + name + ": DarkInputBlocker";
		// The nav bar's one-cell buttons, waiting hidden until a screen asks for them.
		for (int i = 1; i <= 6; i++)
			yield return "-UIManager/NavButton" + i + ": UIButton UIKeyBinding UIButtonScale NavButton";
		yield return "UIManager/CompactHeader: Header";
		yield return "UIManager/ExpandedHeader: Header";
		// The tables screen's tutorial: the tables, then for a player not signed in the Facebook step.
		yield return "TeachTables = explainSequenceWithFacebook=@TeachTables/Tables,@TeachTables/Facebook explainSequenceWithoutFacebook=@TeachTables/Tables";
		yield return "-TeachTables/Tables: TutorialPopup";
		yield return "-TeachTables/Facebook: TutorialPopup";
		yield return "TeachTableDetails";
		yield return "Screens: =" + UIRoot();
		foreach (string name in Screens)
			yield return "Screens/" + name + " = firstTimeVisitScenario=@" +
				(name == "TablesScreen" ? "TeachTables" : name == "TableDetailsScreen" ? "TeachTableDetails" : "") +
				(name == "MainMenuScreen" ? " musicToggle=@Screens/MainMenuScreen/Music sfxToggle=@Screens/MainMenuScreen/Sfx menuEntries=" +
					string.Join(",", Enum.GetNames(typeof(MainMenuEntry.EntryType)).Select(e => "@Screens/MainMenuScreen/" + e)) : "") +
				(name == "SettingsScreen" ? " sfxSlider=@Screens/SettingsScreen/Sfx MusicSlider=@Screens/SettingsScreen/Music" : "") +
				(name == "GameplayScreen" ? " digitalClockObject=@Screens/GameplayScreen/DigitalClock pauseButtonKey=Pause UINavButtonsToShow=[{\"key\":\"Pause\"}]" : "") +
				SocialValues(name) +
				// The screens that make room for a banner (their CreateSpaceForBannerAds) show one.
				(("HomeScreen LeaderboardScreen AwardScreen InviteScreen TableDetailsScreen PowerupSelectionScreen MultiplayerPowerupSelectionScreen " +
					"RankScreen InboxScreen MapScreen TablesScreen").Split(' ').Contains(name) ? " showBannerAds=true" : "") +
				(name == "MapScreen" ? " lockExplosion.loop=false" : "") +
				(name == "PowerupSelectionScreen" ? " rankPowerups=" + string.Join(",", Enumerable.Range(1, 3).Select(i => "@Screens/PowerupSelectionScreen/Powerup" + i)) +
					" prevScreenNavButtonKey=Back nextScreenNavButtonKey=Play UINavButtonsToShow=[{\"key\":\"Back\"},{\"key\":\"Play\",\"startCell\":5}]" : "") +
				(name == "ResultsScreen" ? " scoreLabel=@Screens/ResultsScreen/Score/Label chipLabel=@Screens/ResultsScreen/Chips/Label starOffSprites=@,@,@ " +
					"starOnSprites=@Screens/ResultsScreen/Star1,@Screens/ResultsScreen/Star2,@Screens/ResultsScreen/Star3 challengeTexts=@Screens/ResultsScreen/Challenge" : "");
		// The game's clock sits in the gameplay screen (the countdown places its effect by the clock's parent); its animations have one blank frame.
		yield return "Screens/GameplayScreen/DigitalClock = warningAnimator.frames=[\"\"] freezeShineAnimation.frames=[\"\"] freezeShakeAnimation.frames=[\"\"]";
		// The level's challenge with its progress, shown over the board while a game is on.
		yield return "Screens/GameplayScreen/ChallengeReminder";
		// The results' tallies (each label pulses by its parent's Animation), three stars and the level's challenge line.
		foreach (string tally in "Score Chips".Split(' '))
		{
			yield return "Screens/ResultsScreen/" + tally + ": Animation";
			yield return "Screens/ResultsScreen/" + tally + "/Label: UILabel";
		}
		for (int i = 1; i <= 3; i++)
			yield return "Screens/ResultsScreen/Star" + i + ": UISprite";
		yield return "Screens/ResultsScreen/Challenge: ChallengeText";
		// The powerup selection's three tiles.
		for (int i = 1; i <= 3; i++)
			yield return "Screens/PowerupSelectionScreen/Powerup" + i + ": PowerupSelectionItemSingleplayer";
		// The widgets that the menu and settings screens read, one of each kind a line.
		foreach (string entry in Enum.GetNames(typeof(MainMenuEntry.EntryType)))
			yield return "Screens/MainMenuScreen/" + entry + ": MainMenuEntry = entryType=" + entry;
		yield return "Screens/MainMenuScreen/Music: UIToggle";
		yield return "Screens/MainMenuScreen/Sfx: UIToggle";
		yield return "Screens/SettingsScreen/Sfx: UISlider";
		yield return "Screens/SettingsScreen/Music: UISlider";
		foreach (string row in SocialScene())
			yield return row;
		// The map's sections, each with its six level buttons, pooled by its scrolling list.
		int sections = (Levels.Length + 5) / 6;
		yield return "Screens/MapScreen/Map: InfiniteScrollingList = positioningItems=" +
			string.Join(",", Enumerable.Range(1, sections).Select(n => "@Screens/MapScreen/Map/Section" + n));
		for (int n = 1; n <= sections; n++)
		{
			yield return "Screens/MapScreen/Map/Section" + n + ":";
			for (int i = 0; i < 6; i++)
				yield return "Screens/MapScreen/Map/Section" + n + "/Button" + i + ": ScenarioItemButton = orderNumber=" + i;
		}
		// The buttons where the automated tester taps (viewport points): Home's solo play, the level screen's play, the rules popup's done.
		yield return "Screens/HomeScreen/Solo: BoxCollider SendMessage = messageRecipient=@Screens/HomeScreen message=SingleplayerButtonPressed" + At(0.5f, 0.76f);
		yield return "Screens/PowerupSelectionScreen/Play: BoxCollider SendMessage = messageRecipient=@Screens/PowerupSelectionScreen message=StartGame" + At(0.828f, 0.054f);
		// A boss's quote stays up as long as a message without buttons (MessagePopup.waitTimeInSeconds); keep playing offers a video too.
		foreach (string name in Popups)
			yield return name + " =" + UIRoot() + (name == "ChallengePopup" ? " waitDoneButton=@ChallengePopup/Done" :
				name == "CharacterPopup" ? " activeTimeInSec=3" : name == "KeepPlayingPopup" ? " allowAdWatch=true" : "");
		yield return "-ChallengePopup/Done: UIButton BoxCollider SendMessage = messageRecipient=@ChallengePopup message=WaitDoneButtonPressed" + At(0.675f, 0.327f);
		yield return "PurchaseChipsPopup = coinsTabGrid=@PurchaseChipsPopup/Coins livesTabGrid=@PurchaseChipsPopup/Lives " +
			"otherTabGrid=@PurchaseChipsPopup/Other MenuItemButtons=" + string.Join(",", StoreRows.Select(r => "@PurchaseChipsPopup/" + r));
		foreach (string tab in "Coins Lives Other".Split(' '))
			yield return "PurchaseChipsPopup/" + tab + ": UIGrid";
		yield return "PurchaseChipsPopup/Other/DisableAds:";
		foreach (string row in StoreRows)
			yield return "PurchaseChipsPopup/" + row + ": InAppPurchaseMenuItemButton = itemId=com.belrolix.pokerpuzzle.product_" + row.Substring(row.LastIndexOf("Product") + 7);
		// The rate-us popup plays its intro and outro on its own Animation; the outro's end calls DoneAnimating.
		yield return "RateUsPopup: Animation RateUsPopup = clips=[{\"name\":\"RateUsPopupOuttro\",\"events\":[{\"functionName\":\"DoneAnimating\",\"time\":1}]}]";
		yield return "HowToPlayPopup = pages=@HowToPlayPopup/Page1,@HowToPlayPopup/Page2,@HowToPlayPopup/Page3";
		for (int i = 0; i < 3; i++)
			yield return "HowToPlayPopup/Page" + (i + 1) + ": HowToPlayPage = pageNumber=" + i;
		// A powerup's title banner: its clip calls OnAnimationHitCenter halfway (the powerup takes effect) and OnAnimationEnd at its end.
		yield return "PowerupTitlePopup: Animation PowerupTitlePopup = Animation.clip={\"name\":\"Title\",\"events\":[" +
			"{\"functionName\":\"OnAnimationHitCenter\",\"time\":0.5},{\"functionName\":\"OnAnimationEnd\",\"time\":1}]}";
		// The combo flyout slides in on its tween, whose end shows the next queued combo or hides it.
		yield return "ComboFlyoutText: TweenPosition ComboFlyoutText = TweenPosition.enabled=false TweenPosition.eventReceiver=@ComboFlyoutText " +
			"TweenPosition.callWhenFinished=TweenPositionFinished";
		// The hot hand banner: each intro clip ends in AnimationIntroComplete and each outro in AnimationOutroComplete,
		// which move its states on; its cards are dealt under Cards, each card's intro ending in the call that deals the next.
		yield return "HotHand: Animation HotHand = cardParent=@HotHand/Cards hotHandCardPrefab=@HotHandCard clips=[" +
			string.Join(",", "HotHand_Intro RapidFire_Intro HotterHand_Replacement".Split(' ').Select(c => Clip(c, "AnimationIntroComplete"))
				.Concat("HotHand_Outro_Success HotHand_Outro_Failure".Split(' ').Select(c => Clip(c, "AnimationOutroComplete")))) + "]";
		yield return "HotHand/Cards:";
		yield return "-HotHandCard: Animation HotHandCard = Animation.clip=" + Clip("Intro", "AnimationIntroComplete");
		yield return "MatchOutlineManager";
		// The automated tester plays the plain level, which sells the three powerups it picks.
		yield return "AutomatedTester = enabled=false scenarioIndex=13";
	}

	/// <summary>
	/// Levels' settings for the extras: the first tutorial shows the rules popup as its last step, not at the deal; hints
	/// on the plain level; a tutorial that teaches a powerup sells it (the activated-powerups one also the final draw);
	/// each boss plays by the rule its name states, the bomb boss deals bombs, the brick boss has bricks to lay, the
	/// 60-second boss deals keys (CardManager slows them there); bosses sell the powerups no tutorial teaches.
	/// </summary>
	static string ExtraSettings(string level)
	{
		switch (level)
		{
			case "TeachSwapAndSwipe": return " ScenarioSettings.Game.SkipChallengePopup=true ScenarioSettings.Cards.CustomBoardLayout=" + TutorialBoard();
			case "GenericScenario": return " ScenarioSettings.Game.AllowHints=true";
			case "TeachPowerupsAndHotHand": return " ScenarioSettings.Powerups.Allowed=SuitDestroyer";
			case "TeachMultiplierAndBatteryCard": return " ScenarioSettings.Powerups.Allowed=HotterHand";
			case "TeachAutomaticPowerups": return " ScenarioSettings.Powerups.Allowed=WildParty";
			case "TeachActivatedPowerups": return " ScenarioSettings.Powerups.Allowed=PowerMeterFreeze,TimeFreeze,CardgasmExtender";
			case "CharChal_DoubleLockRate": return " ScenarioSettings.Cards.LockPickupWeightPerCard=2";
			case "CharChal_Only60SecToPlay": return " ScenarioSettings.Game.GameTime=60 ScenarioSettings.KeySystem.enable=true ScenarioSettings.KeySystem.numNeeded=3 " +
				"ScenarioSettings.Cards.NumKeyPickups=3 ScenarioSettings.Powerups.Allowed=KeyBoost,RapidFire,HotSuit";
			case "CharChal_PairsScoreZero": return " ScenarioSettings.Game.MatchHeuristicData=" + ScoringNothing(MatchType.Pair) +
				" ScenarioSettings.Powerups.Allowed=DeucesWild,AutoMatchClear,MultiplierDoubler";
			case "CharChal_Only5CardMatchesScore": return " ScenarioSettings.Game.MatchHeuristicData=" +
				ScoringNothing(MatchType.Pair, MatchType.TwoPair, MatchType.ThreeOfAKind, MatchType.FourOfAKind) + " ScenarioSettings.Powerups.Allowed=PureMultiplier,ReverseScoring";
			case "CharChal_NegativePickups": return " ScenarioSettings.Cards.NegativeBattery=true ScenarioSettings.Cards.NegativeClock=true";
			case "CharChal_ScoreDetonate": return " ScenarioSettings.Cards.NumBombPickups=2 ScenarioSettings.Cards.BombPickupWeightPerCard=1";
			case "CharChal_BrickLayer": return " ScenarioSettings.Cards.NumBrickPickups=10";
			default: return "";
		}
	}

	/// <summary>The hands' scores (MatchHeuristicData JSON) as the settings default them, the hands named scoring nothing.</summary>
	static string ScoringNothing(params MatchType[] hands)
	{
		MatchHeuristicsData[] data = new ScenarioSettings.GameplaySettings().MatchHeuristicData;
		foreach (MatchHeuristicsData hand in data.Where(d => hands.Contains(d.Type)))
			hand.PointValue = 0;
		return JsonConvert.SerializeObject(data);
	}

	/// <summary>
	/// The first tutorial's board (BoardLayoutData JSON), its cards as TeachSwapAndSwipe lists them in deal order (column
	/// by column): tapping (2,2) and then (0,2) puts the 3 of spades beside the 3 of hearts at (3,2).
	/// </summary>
	static string TutorialBoard()
	{
		string[] deal = "S5 H11 S3 D7 S11 D4 H7 C8 H14 S8 H8 D12 C14 H4 S14 H9 C5 H3 D8 D14 S6 S4 C6 S13 S9".Split(' ');
		var suits = new Dictionary<char, string> { { 'S', "Spade" }, { 'H', "Heart" }, { 'D', "Diamond" }, { 'C', "Club" } };
		// The layout holds the cell (x, y) at x + 5y; the deal reaches it as card 5x + y.
		return "{\"board\":[" + string.Join(",", Enumerable.Range(0, 25).Select(i => deal[i % 5 * 5 + i / 5]).Select(c =>
			"{\"type\":\"" + suits[c[0]] + "\",\"cardValue\":" + c.Substring(1) + ",\"isRandom\":false}")) + "]}";
	}

	/// <summary>A button's box (120 by 80 pixels) centred on a viewport point, in the pixels of a UI root centred on the screen.</summary>
	static string At(float x, float y)
	{
		return FormattableString.Invariant($" BoxCollider.center={{\"x\":{(x - 0.5f) * Screen.width},\"y\":{(y - 0.5f) * Screen.height},\"z\":0}} BoxCollider.size={{\"x\":120,\"y\":80,\"z\":1}}");
	}

	/// <summary>NGUI's UIRoot scale, 2 / screen height: a UI root's children keep pixel coordinates on a screen 2 world units high.</summary>
	static string UIRoot()
	{
		return FormattableString.Invariant($" Transform.localScale={2f / Screen.height},{2f / Screen.height},{2f / Screen.height}");
	}

	/// <summary>A 1 s clip (JSON) whose end calls the named method on its object's scripts.</summary>
	static string Clip(string name, string call)
	{
		return "{\"name\":\"" + name + "\",\"events\":[{\"functionName\":\"" + call + "\",\"time\":1}]}";
	}

	/// <summary>The screens' own values for the social screens: the nav buttons their code looks up by key, and their prefabs.</summary>
	static string SocialValues(string screen)
	{
		switch (screen)
		{
			case "InviteScreen": return " createOrInviteButtonKey=CreateOrInvite UINavButtonsToShow=[{\"key\":\"CreateOrInvite\"}] friendsList=@Screens/InviteScreen/Friends";
			case "TableDetailsScreen": return " invitePlayersButtonKey=Invite UINavButtonsToShow=[{\"key\":\"Invite\"}] tableDetailsListItem=@RankRow grid=@Screens/TableDetailsScreen/Grid";
			case "RankScreen": return " rankScreenListItem=@RankRow animatedList=@Screens/RankScreen/List";
			case "LeaderboardScreen": return " leaderboardItemPrefab=@LeaderboardRow grid=@Screens/LeaderboardScreen/Grid";
			case "InboxScreen": return " notePrefab=@NoteRow grid=@Screens/InboxScreen/Grid";
			case "AwardScreen": return " awardPrefab=@AwardRow grid=@Screens/AwardScreen/Grid";
			default: return "";
		}
	}

	/// <summary>The social screens' parts: friend rows, menu items, the result and naming popups, the lists and the row prefabs they fill.</summary>
	static IEnumerable<string> SocialScene()
	{
		// The friends list waits disabled until its screen initializes it.
		yield return "Screens/InviteScreen/Friends: FacebookFriendsList = enabled=false usage=CreateNewTable friendItems=" +
			string.Join(",", Enumerable.Range(0, 6).Select(i => "@Screens/InviteScreen/Friends/Row" + i));
		for (int i = 0; i < 6; i++)
			yield return "Screens/InviteScreen/Friends/Row" + i + ": UIToggle FacebookFriendsListItem";
		yield return "Screens/HomeScreen/NewTable: NewTableButton";
		yield return "Screens/MainMenuScreen/FacebookInfo: FacebookInfoItem";
		// A round's result: the player's portrait, then one for each paid place; the first place sets off fireworks.
		yield return "TableWonPopup = fireworks=@TableWonPopup/Fireworks tableUsersItems=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@TableWonPopup/Player" + i));
		yield return "TableLostPopup = tableUsersItems=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@TableLostPopup/Player" + i));
		yield return "-TableWonPopup/Fireworks: Animation";
		for (int i = 0; i < 4; i++)
		{
			yield return "TableWonPopup/Player" + i + ": TableRankBarItem";
			yield return "TableLostPopup/Player" + i + ": TableRankBarItem";
		}
		// The naming popups: the text box and its helper, which submits only a name that is not empty.
		foreach (string popup in "Alias TableName".Split(' '))
		{
			yield return popup + "Popup = inputBox=@" + popup + "Popup/" + popup + "Input inputHelper=@" + popup + "Popup/" + popup + "Input";
			yield return popup + "Popup/" + popup + "Input: UIInput InputHelper";
		}
		yield return "Screens/TablesScreen/TableList: TableList = tableListItemPrefab=@TableRow joinPublicGameButtonPrefab=@JoinPublicGame grid=@Screens/TablesScreen/TableList/Grid";
		// The lists the screens fill with rows.
		foreach (string list in "TablesScreen/TableList TableDetailsScreen InboxScreen LeaderboardScreen AwardScreen".Split(' '))
			yield return "Screens/" + list + "/Grid: UIGrid";
		yield return "Screens/RankScreen/List: AnimatedList";
		yield return "Screens/TablesScreen/Refresh: RefreshTablesButton";
		// The rows the screens make (a picture shows on its own texture; a player row shows up to three powerup icons).
		yield return "-JoinPublicGame: JoinPublicGameButton";
		yield return "-TableRow: TableListItem = profilePicture=@TableRow/Picture";
		yield return "TableRow/Picture: UITexture ProfilePicture";
		yield return "-RankRow: RankScreenListItem = profilePicture=@RankRow/Picture powerupSprites=" + string.Join(",", Enumerable.Range(1, 3).Select(i => "@RankRow/Powerup" + i));
		yield return "RankRow/Picture: UITexture ProfilePicture";
		for (int i = 1; i <= 3; i++)
			yield return "RankRow/Powerup" + i + ": UISprite";
		yield return "-NoteRow: Notification";
		yield return "-AwardRow: AwardItem";
		// A leaderboard row's own rank and score labels (a placeholder label would be one shared by every copy of the row).
		yield return "-LeaderboardRow: LeaderboardListItem = rankLabel=@LeaderboardRow/Rank scoreLabel=@LeaderboardRow/Score powerupSprites=" +
			string.Join(",", Enumerable.Range(1, 3).Select(i => "@LeaderboardRow/Powerup" + i));
		yield return "LeaderboardRow/Rank: UILabel";
		yield return "LeaderboardRow/Score: UILabel";
		for (int i = 1; i <= 3; i++)
			yield return "LeaderboardRow/Powerup" + i + ": UISprite";
	}

	static readonly ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
	static bool quit;

	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
		RegisterScenes();
		Engine.LoadScene(0);

		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) typed.Enqueue(line); }) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		for (long frame = 0; !quit && !Engine.QuitRequested && frame * Step < seconds; frame++)
		{
			while (typed.TryDequeue(out string line))
				Send(line.Trim());
			Engine.RunFrames(1, Step);
			int wait = (int)((frame + 1) * Step * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0)
				Thread.Sleep(wait);
		}
		Engine.Quit();
		return 0;
	}

	/// <summary>Scene 0 holds the LevelLoader, which loads scene 1.</summary>
	internal static void RegisterScenes()
	{
		Engine.RegisterScene(0, () => Build(new[] { "LevelLoader" }));
		Engine.RegisterScene(1, () => Build(Scene1()));
	}

	/// <summary>Creates the objects (roots inactive), adds their components, fills their references, sets the table's values, then activates the roots in order.</summary>
	static void Build(IEnumerable<string> scene)
	{
		var made = new Dictionary<string, GameObject>();
		var roots = new List<GameObject>();
		var values = new List<KeyValuePair<GameObject, string>>();
		foreach (string entry in scene)
		{
			string[] parts = entry.Split('=', 2);
			string[] head = parts[0].Split(':');
			string path = head[0].Trim().TrimStart('-');
			int slash = path.LastIndexOf('/');
			var go = new GameObject(path.Substring(slash + 1));
			if (slash < 0)
			{
				go.SetActive(false);
				// A prefab: kept out of the scene, its copies come alive (as the engine treats a placeholder prefab).
				if (entry.StartsWith("-"))
					go.isPlaceholder = true;
				else
					roots.Add(go);
			}
			else
			{
				go.transform.SetParent(made[path.Substring(0, slash)].transform, false);
				go.SetActive(!entry.StartsWith("-"));
			}
			made[path] = go;
			foreach (string typeName in (head.Length > 1 ? head[1] : go.name).Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				Type type = FindType(typeName);
				if (type == null)
					Console.WriteLine("Player: no component type " + typeName);
				else
					go.AddComponent(type);
			}
			if (parts.Length > 1)
				values.Add(new KeyValuePair<GameObject, string>(go, parts[1]));
		}

		foreach (GameObject go in made.Values)
			foreach (Component c in go.GetComponents<Component>())
				Engine.FillReferences(c);

		foreach (var pair in values)
			foreach (string assignment in pair.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nv = assignment.Split('=', 2);
				Set(pair.Key, nv[0], nv[1], made);
			}

		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	/// <summary>
	/// Sets the named field or property on the first component of the object that has it; "a.b" is field b of field a,
	/// and a leading component type ("CardSwapComponent.enabled") picks that component.
	/// </summary>
	static void Set(GameObject go, string name, string text, Dictionary<string, GameObject> made)
	{
		string[] path = name.Split('.');
		Type only = path.Length > 1 ? FindType(path[0]) : null;
		foreach (Component c in go.GetComponents<Component>())
		{
			if (only != null && !only.IsInstanceOfType(c))
				continue;
			object target = c;
			MemberInfo member = Member(c.GetType(), path[only != null ? 1 : 0]);
			for (int i = only != null ? 2 : 1; i < path.Length && member != null; i++)
			{
				target = member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
				member = Member(target.GetType(), path[i]);
			}
			Type type = (member as FieldInfo)?.FieldType ?? (member as PropertyInfo)?.PropertyType;
			if (type == null)
				continue;
			object value = Value(text, type, made);
			if (member is FieldInfo field)
				field.SetValue(target, value);
			else
				((PropertyInfo)member).SetValue(target, value);
			return;
		}
		Console.WriteLine("Player: " + go.name + " has no member " + name);
	}

	static MemberInfo Member(Type type, string name)
	{
		MemberInfo member = type.GetMember(name, Members).FirstOrDefault();
		for (Type t = type.BaseType; member == null && t != null; t = t.BaseType)
			member = t.GetMember(name, Members).FirstOrDefault();
		return member;
	}

	/// <summary>
	/// A line "ComponentType Method [arg]" calls that method on the live object carrying the component, as a wired button would;
	/// "ComponentType/ObjectName" names the object where several carry it.
	/// </summary>
	internal static void Send(string line)
	{
		if (line.Length == 0)
			return;
		if (line == "quit")
		{
			quit = true;
			return;
		}
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		// "ComponentType/ObjectName" picks the one on that object where several are live.
		string[] named = words[0].Split('/', 2);
		Type type = words.Length > 1 ? FindType(named[0]) : null;
		Object target = type == null ? null : named.Length > 1
			? Object.FindObjectsOfType(type).FirstOrDefault(o => o.name == named[1]) : Object.FindObjectOfType(type);
		// Arguments are separated by spaces ("UICamera SendSimulatedClick 320,568 true"); a one-argument method takes the whole rest.
		string[] given = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
		// A public static method needs no live object (a plug-in's entry, such as "ParsePlugin Deliver note").
		MethodInfo method = type == null ? null : type.GetMethods(Members).FirstOrDefault(m => m.Name == words[1] && (target != null || m.IsStatic && m.IsPublic)
			&& m.GetParameters().Length >= given.Length && m.GetParameters().Count(p => !p.IsOptional) <= given.Length);
		if (method == null && type != null && given.Length > 1)
		{
			method = type.GetMethods(Members).FirstOrDefault(m => m.Name == words[1] && (target != null || m.IsStatic && m.IsPublic) && m.GetParameters().Length == 1);
			given = new[] { words[2] };
		}
		if (method == null)
		{
			Console.WriteLine("Player: no live " + (words.Length > 1 ? words[0] + " with a method " + words[1] : "object for \"" + line + "\"") + " (type: ComponentType Method [arg], or quit)");
			return;
		}
		object[] args;
		try
		{
			args = method.GetParameters().Select((p, i) => i < given.Length ? Parse(given[i], p.ParameterType) : p.DefaultValue).ToArray();
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
		{
			Console.WriteLine("Player: cannot read \"" + words[2] + "\" for " + method.Name + ": " + e.Message);
			return;
		}
		try
		{
			if (method.Invoke(method.IsStatic ? null : target, args) is IEnumerator routine)
				((MonoBehaviour)target).StartCoroutine(routine);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	/// <summary>"@path" is the object built there (or its component of that type, or a plain class holding that component), "@" none, "@a,@b" an array or List of them; else Parse.</summary>
	static object Value(string text, Type type, Dictionary<string, GameObject> made)
	{
		if (!text.StartsWith("@"))
			return Parse(text, type);
		if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			string[] items = text.Split(',');
			Array array = Array.CreateInstance(element, items.Length);
			for (int i = 0; i < items.Length; i++)
				array.SetValue(Value(items[i], element, made), i);
			return type.IsArray ? array : Activator.CreateInstance(type, array);
		}
		GameObject go = text.Length > 1 ? made[text.Substring(1)] : null;
		if (go != null && !typeof(Object).IsAssignableFrom(type))
		{
			object item = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
				f.SetValue(item, go.GetComponent(f.FieldType));
			return item;
		}
		return go == null || type == typeof(GameObject) ? go : go.GetComponent(type);
	}

	/// <summary>
	/// A value from text: an enum name, a number, a bool, a point "x,y[,z]"; for an array its length (blank elements) or a list of names
	/// "a,b" (one element a name: an asset so named, or a plain class whose asset fields hold one); for an asset its name;
	/// or JSON ("[...]", "{...}", read as Unity serializes: public members and [SerializeField] private fields).
	/// </summary>
	static object Parse(string text, Type type)
	{
		if (text.StartsWith("[") || text.StartsWith("{"))
			return JsonConvert.DeserializeObject(text, type, new JsonSerializerSettings { ContractResolver = new SerializedFields() });
		if (type.IsArray)
		{
			string[] names = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int count) ? new string[count] : text.Split(',');
			Array array = Array.CreateInstance(type.GetElementType(), names.Length);
			for (int i = 0; i < array.Length; i++)
				array.SetValue(type.GetElementType().IsEnum ? Parse(names[i], type.GetElementType()) : Named(type.GetElementType(), names[i]), i);
			return array;
		}
		if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			return Named(type, text);
		if (type == typeof(Vector3))
		{
			float[] xyz = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			return new Vector3(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0f);
		}
		return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static object Named(Type type, string name)
	{
		object item = Activator.CreateInstance(type);
		if (item is Object asset)
			asset.name = name;
		else if (name != null)
			foreach (FieldInfo f in type.GetFields().Where(f => typeof(Object).IsAssignableFrom(f.FieldType)))
				f.SetValue(item, Named(f.FieldType, name));
		return item;
	}

	/// <summary>Adds a type's [SerializeField] private fields to the members JSON sets.</summary>
	sealed class SerializedFields : Newtonsoft.Json.Serialization.DefaultContractResolver
	{
		protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			IList<Newtonsoft.Json.Serialization.JsonProperty> properties = base.CreateProperties(type, memberSerialization);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField), true)))
			{
				Newtonsoft.Json.Serialization.JsonProperty property = CreateProperty(field, memberSerialization);
				property.Readable = property.Writable = true;
				properties.Add(property);
			}
			return properties;
		}
	}

	/// <summary>A component type by name, from the game or the engine stand-in (UnityEngine and NGUI).</summary>
	static Type FindType(string name)
	{
		return typeof(GameManager).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
