/*
 * Plays the game's online features through whole sessions: each test runs one or more fresh games
 * one after another, and later games read what earlier ones saved on the server. Passing the same
 * prefs file to two games makes them one device, which is how the sync and life tests return to an
 * earlier device. SignIn, GoTo, WaitFor, NewTable and SaveToServer are the shared steps. SignIn
 * ends only when the account is online and loaded, WaitFor adds a second after a screen is
 * reached, and NewTable needs a signed-in player with friends and ends on the new table's details.
 */
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Facebook account, tables, inbox, leaderboard, save and sync, against the server stand-in.
	/// Each test has Facebook ids of its own (the server lives for the whole run); "id:name" lists are the friends.
	/// </summary>
	public class SocialTests
	{
		/// <summary>
		/// Starts the game as this Facebook user; a device with no account yet goes Home (a new player would first play the
		/// tutorial) and signs in with the Home screen's button, or with the one given.
		/// </summary>
		static void SignIn(string prefs, string user, string friends = null, string button = "HomeScreen SignIntoFacebookButtonPressed")
		{
			// The game starts with the given prefs file, Facebook id and friends list; a device
			// that is already online, or still downloading its data, skips the button.
			GameHarness.Start(prefs, user, friends);
			if (!UserData.IsOnlinePlayer && !UserData.IsUserDataDownloading)
			{
				// A Home-screen button needs that screen first; any other button, such as the
				// Welcome one, is pressed wherever the game started.
				if (button.StartsWith("Home"))
				{
					ScreenManager.GoToScreen(GameScreenType.Home);
					WaitFor(GameScreenType.Home);
				}
				GameHarness.Press(button);
			}
			// Online alone is not enough: the wait also needs the data loaded and no download
			// running, within 10 s. The failure message names the user.
			Assert.True(GameHarness.RunUntil(() => UserData.IsOnlinePlayer && UserData.IsUserDataLoaded && !UserData.IsUserDataDownloading, 10), "signed in as " + user);
		}

		/// <summary>A component field that the scene set (the game keeps them private).</summary>
		static T Field<T>(object owner, string name)
		{
			// Non-public instance fields only; a name that is not found makes GetField return
			// null, so the next call throws.
			return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
		}

		static void GoTo(GameScreenType screen)
		{
			ScreenManager.GoToScreen(screen);
			WaitFor(screen);
		}

		/// <summary>Until the screen is current and its slide in (0.7 s at most) has finished.</summary>
		static void WaitFor(GameScreenType screen)
		{
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == screen, 5), "reached " + screen + ", at " + ScreenManager.CurrentScreen);
			// One more second covers the slide-in after the screen becomes current.
			GameHarness.Run(1);
		}

		/// <summary>
		/// Creates a table from the Invite screen with every friend (the Facebook dialog invites them all), named as typed into
		/// the naming popup; ends on the table's details.
		/// </summary>
		static PokerTableResponse NewTable(string name)
		{
			// Callers already on Invite, such as after NewTableButton, skip the navigation.
			if (ScreenManager.CurrentScreen != GameScreenType.Invite)
				GoTo(GameScreenType.Invite);
			GameHarness.Press("InviteScreen InviteFromFacebook");
			// The dialog's result is in once the selection count reaches the friends list size
			// plus one.
			Assert.True(GameHarness.RunUntil(() => ScreenManager.InviteScreen.friendsList.NumSelectedFriends == SocialMediaManager.FriendsList.Count + 1, 5));
			GameHarness.Press("InviteScreen CreateTableOrInvitePlayers");
			// The name is typed into the input, then submitted the way the popup's InputHelper
			// does.
			GameHarness.Press("UIInput/TableNameInput set_value " + name);
			GameHarness.Press("InputHelper/TableNameInput OnSubmit");
			WaitFor(GameScreenType.TableDetails);
			Assert.Equal(name, GameManager.CurrentTable.Name);
			return GameManager.CurrentTable;
		}

		static void SaveToServer()
		{
			// The save is asynchronous: the wait ends when saving stops, and only then is the
			// synced flag checked.
			UserData.SaveUserData();
			Assert.True(GameHarness.RunUntil(() => !UserData.IsUserDataSaving, 10));
			Assert.True(UserData.IsSynced);
		}

		[Fact]
		public void SignedInPlayerIsCreatedSavedAndTheFresherServerCopyWinsOnTheOtherDevice()
		{
			// The first device saves 1234 chips; a new device loads them and saves 777; the first
			// device, which still holds 1234 locally, must end with 777.
			string firstDevice = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(SocialTests), nameof(CreateAndSave), firstDevice);
			GameHarness.InFreshGame(typeof(SocialTests), nameof(RetrieveOnSecondDeviceAndSave), GameHarness.NewPrefsFile());
			GameHarness.InFreshGame(typeof(SocialTests), nameof(LoadFirstDeviceAgain), firstDevice);
		}

		static void CreateAndSave(string prefs)
		{
			// A new device starts on Welcome, so the Welcome button is pressed without moving to
			// Home.
			SignIn(prefs, "7100001", null, "WelcomeScreen SignIntoFacebookButtonPressed");
			// A positive id shows the server created the account.
			Assert.True(UserData.UserID > 0);
			Assert.Equal("7100001", UserData.FacebookData.Id);
			UserData.Chips = 1234;
			SaveToServer();
		}

		static void RetrieveOnSecondDeviceAndSave(string prefs)
		{
			SignIn(prefs, "7100001");
			Assert.Equal(1234, UserData.Chips);
			UserData.Chips = 777;
			SaveToServer();
		}

		static void LoadFirstDeviceAgain(string prefs)
		{
			// The device still holds 1234 under an older sync number; the returning player signs in on his own.
			GameHarness.Start(prefs, "7100001");
			// There is no button press here, so the wait is for the load itself rather than going
			// through SignIn.
			Assert.True(GameHarness.RunUntil(() => UserData.IsUserDataLoaded && !UserData.IsUserDataLoading, 10));
			Assert.True(UserData.IsOnlinePlayer);
			Assert.Equal(777, UserData.Chips);
		}

		[Fact]
		public void TableCreatedByOneUserAndJoinedByAnotherShowsBothAndPaysTheWinnerAfterExpiry()
		{
			// The two games use two ids that list each other as friends, so the second one finds
			// the first one's invitation.
			GameHarness.InFreshGame(typeof(SocialTests), nameof(CreateTableInvitingAFriend));
			GameHarness.InFreshGame(typeof(SocialTests), nameof(JoinFromTheInboxPlayAndWin));
		}

		static void CreateTableInvitingAFriend()
		{
			SignIn(null, "7100011", "7100012:Bob Friend");
			// This button opens Invite, so NewTable skips its own navigation.
			GameHarness.Press("NewTableButton OnClick");
			WaitFor(GameScreenType.Invite);
			NewTable("Friday Game");
			// The ids are sorted so the check does not depend on the order the server returns them
			// in.
			Assert.Equal(new[] { "7100011", "7100012" }, GameManager.CurrentTable.Users.Select(u => u.FacebookId).OrderBy(id => id));
		}

		static void JoinFromTheInboxPlayAndWin()
		{
			SignIn(null, "7100012", "7100011:Ann Creator");
			ScreenManager.GoToScreen(GameScreenType.Inbox);
			// The screen alone is not enough: the invitation's notification must have arrived too.
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Inbox && Object.FindObjectOfType<Notification>() != null, 5));
			GameHarness.Press("Notification Selected");
			WaitFor(GameScreenType.TableDetails);
			PokerTableResponse table = GameManager.CurrentTable;
			Assert.Equal("Friday Game", table.Name);
			// One rank row is expected for each of the two members.
			Assert.Equal(2, Object.FindObjectsOfType<RankScreenListItem>().Length);

			// Saves this player's score of 4321 on the table; the chips are read only once the
			// table updates finish.
			TableManager.SaveTableUser(table.TableId, table.Age, 4321, string.Empty);
			Assert.True(GameHarness.RunUntil(() => !TableManager.UserTablesBeingUpdated, 5));
			int chips = UserData.Chips;
			// The first-place reward is read before expiry, since the expected chip count is the
			// old count plus this value.
			int reward = Rewards.GetReward(table, 1);
			// The press waits for the server's debug command to be answered before running on.
			GameHarness.PressAndAwaitServer("CheatManager ForceCurrentTableToExpire", "DebugCheatCommand");
			Assert.True(GameHarness.RunUntil(() => UserData.Chips == chips + reward, 15), "chips " + UserData.Chips + ", expected " + (chips + reward));
			TableHistory history = UserData.TableHistories.Single(h => h.id == table.TableId);
			Assert.Equal(1, history.results[0].Place);
			// The trophy: one placed award beside the four empty ones.
			GoTo(GameScreenType.Award);
			// Of the award items shown, exactly one has a name starting "award_A_".
			Assert.Single(Object.FindObjectsOfType<AwardItem>(), a => a.name.StartsWith("award_A_"));
		}

		[Fact]
		public void SignInWithTheServerDownFailsAndLeavesThePlayerOffline()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(SignInWithServerDown));
		}

		static void SignInWithServerDown()
		{
			GameHarness.Start(null, "7100021");
			// Binding port 0 makes the system pick a free port. The listener is stopped after its
			// port goes into the server URL, so nothing answers there.
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			System.Environment.SetEnvironmentVariable("SWAPDROP_SERVER_URL", "http://localhost:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/");
			probe.Stop();
			bool failed = false;
			// The handler is added before the press, so a quick failure is not missed.
			UserData.UserDataLoadFailure += () => failed = true;
			GameHarness.Press("WelcomeScreen SignIntoFacebookButtonPressed");
			Assert.True(GameHarness.RunUntil(() => failed, 15));
			Assert.False(UserData.IsOnlinePlayer);
			// A failed load must also leave no valid Facebook session.
			Assert.False(Prime31.FacebookAndroid.isSessionValid());
		}

		[Fact]
		public void AliasIsTakenOnceAndATakenOrEmptyAliasIsRefused()
		{
			// Three players: the first takes an alias, the second asks for that same alias and
			// keeps none, and the third submits an empty one and keeps none.
			GameHarness.InFreshGame(typeof(SocialTests), nameof(ChooseAlias), "7100031", "Ace7100031", "Ace7100031");
			GameHarness.InFreshGame(typeof(SocialTests), nameof(ChooseAlias), "7100032", "Ace7100031", "");
			GameHarness.InFreshGame(typeof(SocialTests), nameof(ChooseAlias), "7100033", "", "");
		}

		/// <summary>From the menu's Facebook item: types the alias and submits it as the popup's text box does.</summary>
		static void ChooseAlias(string user, string alias, string expected)
		{
			SignIn(null, user);
			GoTo(GameScreenType.MainMenu);
			GameHarness.Press("FacebookInfoItem AliasPressed");
			AliasPopup popup = Object.FindObjectOfType<AliasPopup>();
			// The submit button is the one the popup's InputHelper disables while the input is
			// empty.
			UIButton submit = Field<UIButton>(Field<InputHelper>(popup, "inputHelper"), "disableWhenEmpty");
			// An empty alias leaves the input untouched.
			if (alias.Length > 0)
				GameHarness.Press("UIInput/AliasInput set_value " + alias);
			// Submit is enabled exactly when an alias was typed.
			Assert.Equal(alias.Length > 0, submit.isEnabled);
			GameHarness.Press("InputHelper/AliasInput OnSubmit");
			GameHarness.Run(2);
			Assert.Equal(expected, UserData.Alias);
			// The rejection label shows only when a typed alias was refused, which is when the
			// expected alias is empty.
			if (alias.Length > 0)
				Assert.Equal(expected.Length == 0, Field<UILabel>(popup, "rejectionLabel").enabled);
		}

		[Fact]
		public void LogOutUnloadsTheAccountAndItsTables()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(LogOut));
		}

		static void LogOut()
		{
			SignIn(null, "7100041", "7100042:Bob Friend");
			// A table is made first, so the check that the table list is empty after logout has
			// something to clear.
			NewTable("Log Out");
			GoTo(GameScreenType.MainMenu);
			GameHarness.Press("FacebookInfoItem LogoutButtonPressed");
			GameHarness.Run(1);
			Assert.False(UserData.IsOnlinePlayer);
			Assert.False(UserData.IsUserDataLoaded);
			Assert.Empty(TableManager.UserTables);
			Assert.False(Prime31.FacebookAndroid.isSessionValid());
		}

		[Fact]
		public void JoinedRandomTableOpensAndIsListedWithItsPayout()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(JoinRandomAndOpen));
		}

		/// <summary>Signs in and joins a random public table from the Tables screen, which opens its details.</summary>
		static void JoinRandom(string user, string friends)
		{
			SignIn(null, user, friends);
			GameHarness.Press("HomeScreen MultiplayerButtonPressed");
			WaitFor(GameScreenType.Tables);
			GameHarness.Press("JoinPublicGameButton ButtonPressedCallback");
			WaitFor(GameScreenType.TableDetails);
			// The joined table must be public and list this player among its users.
			Assert.True(GameManager.CurrentTable.IsPublic);
			Assert.Contains(GameManager.CurrentTable.Users, u => u.UserId == UserData.UserID);
		}

		static void JoinRandomAndOpen()
		{
			JoinRandom("7100051", null);
			// The details screen shows the payout as Rewards computes it, as plain integer text.
			string payout = Rewards.GetTotalPayout(GameManager.CurrentTable).ToString();
			Assert.Equal(payout, Field<UILabel>(ScreenManager.TableDetailsScreen, "payoutLabel").text);
			// The list shows the table instead of the join button.
			GoTo(GameScreenType.Tables);
			Assert.True(GameHarness.RunUntil(() => !TableManager.UserTablesBeingUpdated, 5));
			// Once the updates finish, the list holds the table and the join button is gone.
			Assert.Null(Object.FindObjectOfType<JoinPublicGameButton>());
			// Exactly one row is expected, since this player has joined just the one table.
			TableListItem row = Object.FindObjectsOfType<TableListItem>().Single();
			Assert.Equal(payout, Field<UILabel>(row, "payoutLabel").text);
			GameHarness.Press("TableListItem PlayTable");
			WaitFor(GameScreenType.TableDetails);
			Assert.Equal(row.Table.TableId, GameManager.CurrentTable.TableId);
		}

		[Fact]
		public void LeaderboardOpensForAPlayerWhoOpenedATableWithAnotherPlayer()
		{
			// A first player joins a random table, so the second player, a friend of the first,
			// has someone to meet.
			GameHarness.InFreshGame(typeof(SocialTests), nameof(JoinRandom), "7100181", null);
			GameHarness.InFreshGame(typeof(SocialTests), nameof(LeaderboardAfterATable));
		}

		static void LeaderboardAfterATable()
		{
			JoinRandom("7100182", "7100181:Ann Joiner");
			// Another member of the table must be in the Facebook user cache.
			Assert.Contains(GameManager.CurrentTable.Users, u => u.UserId != UserData.UserID && SocialMediaManager.FacebookUserCache.ContainsKey(u.FacebookId));
			GoTo(GameScreenType.Leaderboard);
			// The first visit opens the alias popup, which is dismissed.
			GameHarness.Press("AliasPopup CancelButtonClicked");
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<LeaderboardListItem>().Length >= 2, 5));
		}

		[Fact]
		public void OfflinePlayerAskingForLivesSignsInThroughThePromptAndTheRequestIsSent()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(AskForLivesThroughThePrompt));
		}

		static void AskForLivesThroughThePrompt()
		{
			GameHarness.Start(null, "7100191", "7100192:Bob Friend");
			// Started without a button press, the player is still offline.
			Assert.False(UserData.IsOnlinePlayer);
			GameHarness.Press("OutOfLivesPopup AskFriendsForLives");
			GameHarness.Run(1);
			Assert.True(Object.FindObjectOfType<FacebookLoginPrompt>().IsPopupActive);
			GameHarness.Press("FacebookLoginPrompt LoginButtonClicked");
			// Signed in, the prompt's callback asks the friend (the Facebook dialog sends to all), and the server takes the request.
			System.Reflection.PropertyInfo profile = typeof(UserData).GetProperty("profile", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			// The wait ends when the player is online and exactly one friend request has been
			// sent, addressed to the friend's id.
			Assert.True(GameHarness.RunUntil(() => UserData.IsOnlinePlayer && ((ProfileData)profile.GetValue(null)).SentFriendRequests.Count == 1, 10));
			Assert.Equal("7100192", ((ProfileData)profile.GetValue(null)).SentFriendRequests[0].facebookId);
		}

		[Fact]
		public void TableGameIsSavedAndTheRankScreenShowsIt()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(PlayTableGame));
		}

		static void PlayTableGame()
		{
			SignIn(null, "7100071", "7100072:Bob Friend");
			PokerTableResponse table = NewTable("Play Me");
			// This walks from the table's details through its powerup screen into play.
			GameHarness.Press("TableDetailsScreen GoToNextScreen");
			WaitFor(GameScreenType.MultPowerupSelection);
			GameHarness.Press("MultiplayerPowerupSelectionScreen StartGame");
			Assert.True(GameHarness.RunUntil(() => GameplayScreen.IsInGamePlayState, 20));
			// The bonus score is added, then the game runs on to the Rank screen, allowing up to
			// 300 s.
			GameHarness.Press("CheatManager AddBonusScore 3210");
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Rank, 300));
			Assert.True(GameHarness.RunUntil(() => !TableManager.UserTablesBeingUpdated, 5));
			// The high score saved on the table is exactly the added bonus.
			Assert.Equal(3210, TableManager.GetTableByID(table.TableId).Users.Single(u => u.UserId == UserData.UserID).HighScore);
			Assert.Equal(2, Object.FindObjectsOfType<RankScreenListItem>().Length);
		}

		[Fact]
		public void LeavingATableRemovesIt()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(LeaveTable));
		}

		static void LeaveTable()
		{
			SignIn(null, "7100081", "7100082:Bob Friend");
			PokerTableResponse table = NewTable("Leave Me");
			GameHarness.Press("TableDetailsScreen LeaveTableButtonPressed");
			GameHarness.Run(1);
			// The leave action asks for confirmation, which the message popup's OK gives.
			GameHarness.Press("MessagePopup OkButtonCallback");
			Assert.True(GameHarness.RunUntil(() => ScreenManager.CurrentScreen == GameScreenType.Tables && !TableManager.UserTablesBeingUpdated, 5));
			// The table is gone locally, and still gone after the tables are fetched again from
			// the server.
			Assert.False(TableManager.IsTableLoaded(table.TableId));
			TableManager.RetrieveUserTables();
			Assert.True(GameHarness.RunUntil(() => !TableManager.UserTablesBeingUpdated, 5));
			Assert.False(TableManager.IsTableLoaded(table.TableId));
		}

		[Fact]
		public void RefreshingTheTablesShowsScoresOthersSaved()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(RefreshTables));
		}

		static void RefreshTables()
		{
			SignIn(null, "7100091", "7100092:Bob Friend");
			PokerTableResponse table = NewTable("Refresh Me");
			// The server gets a score for the friend that this device has not seen.
			GameHarness.PressAndAwaitServer("CheatManager GenerateRandomScoresForEditorUsersAtCurrentTable", "SaveTableUserCommand");
			GameHarness.Run(1);
			GoTo(GameScreenType.Tables);
			// Until a refresh, this device still holds the friend's score as 0.
			Assert.Equal(0, TableManager.GetTableByID(table.TableId).Users.Single(u => u.FacebookId == "7100092").HighScore);
			GameHarness.Press("RefreshTablesButton OnClick");
			Assert.True(GameHarness.RunUntil(() => !TableManager.UserTablesBeingUpdated, 5));
			// After the refresh, the first user listed is the friend, with a score from 10000 to
			// 19999.
			Assert.InRange(TableManager.GetTableByID(table.TableId).Users.First().HighScore, 10000, 19999);
			Assert.Equal("7100092", TableManager.GetTableByID(table.TableId).Users.First().FacebookId);
		}

		[Fact]
		public void NudgedFriendFindsTheNudgeInTheInboxAndItOpensTheTable()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(Nudge));
			GameHarness.InFreshGame(typeof(SocialTests), nameof(ReadNudge));
		}

		static void Nudge()
		{
			SignIn(null, "7100101", "7100102:Bob Friend");
			PokerTableResponse table = NewTable("Nudge Me");
			GameHarness.Press("NudgeConfirmationPopup Show");
			// Confirming sets the nudged flag on every user of the table.
			GameHarness.Press("NudgeConfirmationPopup NudgeUsers");
			GameHarness.Run(2);
			Assert.All(table.Users, u => Assert.True(u.NudgedOnThisTable));
		}

		static void ReadNudge()
		{
			SignIn(null, "7100102", "7100101:Ann Friend");
			// The invitation and the nudge are unread.
			Assert.True(GameHarness.RunUntil(() => InboxScreen.UnreadMessageCount == 2, 5), "unread " + InboxScreen.UnreadMessageCount);
			GoTo(GameScreenType.Inbox);
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<Notification>().Length == 2, 5));
			// Opening the inbox marks both messages read.
			Assert.Equal(0, InboxScreen.UnreadMessageCount);
			// Newest first: the nudge.
			GameHarness.Press("Notification/notification0000 Selected");
			WaitFor(GameScreenType.TableDetails);
			Assert.Equal("Nudge Me", GameManager.CurrentTable.Name);
		}

		[Fact]
		public void FriendGrantsTheLifeAskedFor()
		{
			// The asker's prefs file is kept, so the third game reopens the asker's device.
			string asker = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(SocialTests), nameof(AskForLife), asker);
			GameHarness.InFreshGame(typeof(SocialTests), nameof(GrantLife));
			GameHarness.InFreshGame(typeof(SocialTests), nameof(ReceiveLife), asker);
		}

		static void AskForLife(string prefs)
		{
			SignIn(prefs, "7100111", "7100112:Bob Friend");
			// Lives are set to 5 and saved, so the expected total later is 5 plus
			// RequestLivesAmount.
			UserData.Lives = 5;
			SaveToServer();
			UserData.AskFriendForLives();
			GameHarness.Run(2);
		}

		static void GrantLife()
		{
			SignIn(null, "7100112", "7100111:Ann Friend");
			GoTo(GameScreenType.Inbox);
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectOfType<Notification>() != null, 5));
			// Selecting the request grants the life.
			GameHarness.Press("Notification Selected");
			GameHarness.Run(2);
		}

		static void ReceiveLife(string prefs)
		{
			GameHarness.Start(prefs, "7100111", "7100112:Bob Friend");
			// Receiving is checked on the asker's device, which has 5 lives until the grant
			// arrives.
			Assert.True(GameHarness.RunUntil(() => UserData.Lives == 5 + ProgressionManager.RequestLivesAmount, 10), "lives " + UserData.Lives);
		}

		[Fact]
		public void PushNotificationMakesTheInboxFetchItsNewNote()
		{
			GameHarness.InFreshGame(typeof(SocialTests), nameof(Push));
		}

		static void Push()
		{
			SignIn(null, "7100121");
			GameHarness.Run(1);
			Assert.Equal(0, InboxScreen.UnreadMessageCount);
			// The server writes a note to the player, then its push arrives.
			GameHarness.PressAndAwaitServer("CheatManager SendSelfDebugCommand", "DebugCheatCommand");
			GameHarness.Run(1);
			Assert.Equal(0, InboxScreen.UnreadMessageCount);
			// The push payload is a debugging note made by NotificationParser.
			GameHarness.Press("ParsePlugin Deliver " + NotificationParser.CreateDebuggingNote("hello"));
			Assert.True(GameHarness.RunUntil(() => InboxScreen.UnreadMessageCount == 1, 5));
			GoTo(GameScreenType.Inbox);
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectOfType<Notification>() != null, 5));
		}

		[Fact]
		public void LeaderboardPagesAllPlayersAndFriends()
		{
			// Three players are given high scores; the first two become friends of the leaderboard
			// viewer, the third does not.
			GameHarness.InFreshGame(typeof(SocialTests), nameof(SetHighScore), "7100132", 900000001);
			GameHarness.InFreshGame(typeof(SocialTests), nameof(SetHighScore), "7100133", 900000002);
			// Not a friend.
			GameHarness.InFreshGame(typeof(SocialTests), nameof(SetHighScore), "7100134", 900000003);
			GameHarness.InFreshGame(typeof(SocialTests), nameof(Leaderboard));
		}

		static void SetHighScore(string user, int score)
		{
			SignIn(null, user);
			UserData.HighScore = score;
			SaveToServer();
		}

		static void Leaderboard()
		{
			SignIn(null, "7100131", "7100132:Bob Friend,7100133:Cy Friend");
			GoTo(GameScreenType.Leaderboard);
			// The first visit asks for an alias.
			GameHarness.Press("AliasPopup CancelButtonClicked");
			// Everyone who played so far in this run, best first.
			int[] scores = Object.FindObjectsOfType<LeaderboardListItem>().OrderBy(r => int.Parse(r.rankLabel.text)).Select(r => int.Parse(r.scoreLabel.text.Replace(",", ""))).ToArray();
			// The range covers the three seeded players plus the viewer, with room for players
			// from other tests in the same run.
			Assert.InRange(scores.Length, 4, 20);
			Assert.Equal(scores.OrderByDescending(x => x), scores);
			// The all-players view includes the non-friend.
			Assert.Contains(900000003, scores);
			GameHarness.Press("LeaderboardScreen JustFriendsButtonClicked");
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<LeaderboardListItem>().Length == 3, 5));
			// The friends view holds the two friends and then the viewer, whose high score is 0.
			Assert.Equal(new[] { "900,000,002", "900,000,001", "0" }, Object.FindObjectsOfType<LeaderboardListItem>().OrderBy(r => int.Parse(r.rankLabel.text)).Select(r => r.scoreLabel.text));
			GameHarness.Press("LeaderboardScreen NextPageButtonClicked");
			// The next page is empty, and the previous page brings the three rows back.
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<LeaderboardListItem>().Length == 0, 5));
			GameHarness.Press("LeaderboardScreen PreviousPageButtonClicked");
			Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<LeaderboardListItem>().Length == 3, 5));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CrashReportIsSentOnlyWhenEnabled(bool enabled)
		{
			var output = new System.IO.StringWriter();
			System.IO.TextWriter console = System.Console.Out;
			// Console output is captured through a synchronized writer and restored in finally,
			// even if the game throws.
			System.Console.SetOut(System.IO.TextWriter.Synchronized(output));
			try { GameHarness.InFreshGame(typeof(SocialTests), nameof(Crash), enabled ? 1 : 0); }
			finally { System.Console.SetOut(console); }
			// A report counts as sent only when both its heading and the exception's message are
			// in the output.
			Assert.Equal(enabled, output.ToString().Contains("Client exception report") && output.ToString().Contains("crash-7100141"));
		}

		static void Crash(int enabled)
		{
			GameHarness.Start();
			// The scene's switch for sending exceptions to the developer.
			typeof(GameManager).GetField("sendExceptionsToServer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(Object.FindObjectOfType<GameManager>(), enabled == 1);
			// The message carries a marker that the test then searches the captured output for.
			Debug.LogException(new System.InvalidOperationException("crash-7100141"));
			GameHarness.Run(2);
		}
	}
}
