// Stand-in for the game's server: users, poker tables, friend requests and notes kept in memory and computed from the commands.
using System;
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using BradaNo.SwapDrop.Web.Contracts.Responses;

namespace GameServer
{
	/// <summary>The data of one server process. Handle answers one command; a Refusal becomes a 500 with an ErrorDto.</summary>
	public class GameState
	{
		public class Refusal : Exception { public Refusal(string message) : base(message) { } }

		const int MaxPlayersOnTable = 50;
		const int LivesRequestAmount = 1;
		const int FriendRequestCooldownInHours = 24;
		static readonly TimeSpan TableLife = TimeSpan.FromDays(7);
		static readonly string[] PowerupNames = { "AutoMatchClear", "BatteryBoost", "CardgasmExtender", "ClockCraze", "DeucesWild", "HotSuit", "MultiplierDoubler", "PowerMeterFreeze", "PureMultiplier", "RapidFire", "HotterHand", "ReverseScoring", "SuitDestroyer", "TimeFreeze", "WildParty", "KeyBoost" };
		static readonly int[] PowerupPrices = { 750, 450, 500, 450, 600, 500, 200, 450, 300, 500, 500, 500, 550, 400, 200, 100 };
		static readonly decimal[] ProductPrices = { 0.99m, 2.99m, 4.99m, 9.99m, 19.99m, 49.99m, 2.99m, 2.99m, 0.99m, 1.99m, 4.99m };

		/// <summary>A player, or a Facebook id that was invited or asked before it played (Registered false).</summary>
		class User
		{
			public RetrieveUserResponse Data;
			public bool Registered;
			public string Name, Language, ParseObjectId, DeviceType, DeviceToken;
			public int CoinsBought, CoinsSpent;
			public List<NotificationResponse> Notes = new List<NotificationResponse>();
			public List<GetTableHistoryResponse.TableHistoryData> History = new List<GetTableHistoryResponse.TableHistoryData>();
		}

		/// <summary>One friend request; each side sees it with the other side's Facebook id.</summary>
		class Request
		{
			public int Id, FromUserId, ItemId;
			public string FromFacebookId, ToFacebookId;
			public FriendRequestData.RequestTypes Type;
			/// <summary>The asked side's state (Sent, Seen, Granted); AskerState is the asking side's, moved only by its own client.</summary>
			public FriendRequestData.RequestStates State, AskerState;
			public DateTime Date;
			public FriendRequestData View(bool sent)
			{
				return new FriendRequestData { requestId = Id, facebookId = sent ? ToFacebookId : FromFacebookId, requestType = Type, itemId = ItemId, state = sent ? AskerState : State, date = Date };
			}
		}

		readonly Dictionary<int, User> users = new Dictionary<int, User>();
		readonly Dictionary<string, User> usersByFacebookId = new Dictionary<string, User>();
		readonly Dictionary<int, PokerTableResponse> tables = new Dictionary<int, PokerTableResponse>();
		readonly List<Request> requests = new List<Request>();
		readonly Random random = new Random();
		int lastUserId, lastTableId, lastRequestId;

		public DtoBase Handle(DtoBase command)
		{
			DateTime now = DateTime.UtcNow;
			ExpireTables(now);
			switch (command)
			{
				case CreateOrRetrieveUserCommand c:
				{
					if (string.IsNullOrEmpty(c.FacebookId))
						throw new Refusal("A Facebook id is needed.");
					User u = UserByFacebookId(c.FacebookId);
					RetrieveUserResponse d = u.Data;
					d.IsNewUser = !u.Registered;
					d.UpgradeNecessary = c.Version != SaveUserCommand.GAME_VERSION;
					d.LeaderboardRank = Rank(u);
					d.sentRequests = requests.Where(r => r.FromUserId == d.ID).Select(r => r.View(true)).ToList();
					d.receivedRequests = requests.Where(r => r.ToFacebookId == d.FacebookID).Select(r => r.View(false)).ToList();
					u.Registered = true;
					return d;
				}
				case SaveUserCommand c:
				{
					User u = UserById(c.Id);
					RetrieveUserResponse d = u.Data;
					d.HighScore = Math.Max(d.HighScore, c.HighScore);
					d.NumberOfCoins = c.NumberOfCoins;
					d.PowerupsUsed = c.PowerupsUsed;
					d.Level = c.Level;
					d.Progression = c.Progression;
					d.ChallengeTier = c.ChallengeTier;
					d.DoneChallengesAtCurrentTier = c.DoneChallengesAtCurrentTier;
					d.Lives = c.Lives;
					u.Language = c.Language;
					u.CoinsBought = c.CoinsBought;
					u.CoinsSpent = c.CoinsSpent;
					u.Registered = true;
					d.SyncNumber++;
					return new SaveUserResponse { Success = true, UpgradeNecessary = c.Version != SaveUserCommand.GAME_VERSION, SyncNumber = d.SyncNumber, LeaderboardRank = Rank(u) };
				}
				case SaveUserLevelProgressCommand c:
				{
					List<LevelData> stored = UserById(c.Id).Data.LevelProgress;
					for (int i = 0; c.LevelProgress != null && i < c.LevelProgress.Count; i++)
					{
						LevelData sent = c.LevelProgress[i];
						if (i == stored.Count)
							stored.Add(new LevelData());
						stored[i].Stars = Math.Max(stored[i].Stars, sent.Stars);
						if (sent.Score > stored[i].Score)
						{
							stored[i].Score = sent.Score;
							stored[i].Powerups = sent.Powerups;
						}
					}
					return new DtoBase();
				}
				case CreateAliasCommand c:
				{
					User u = UserById(c.ID);
					string alias = (c.Alias ?? string.Empty).Trim();
					string reason = alias.Length == 0 ? "it is empty"
						: users.Values.Any(o => o != u && string.Equals(o.Data.Alias, alias, StringComparison.OrdinalIgnoreCase)) ? "another player has it" : null;
					if (reason == null)
						u.Data.Alias = alias;
					return new CreateAliasResponse { Alias = alias, WasAccepted = reason == null, RejectReason = reason };
				}
				case GetGameDataCommand _:
					return new GetGameDataResponse
					{
						ServerVersion = "GameServer stand-in", ServerTime = now, EnableBannerAds = true, EnableInterstitialAds = true, EnableKiip = true,
						PowerupData = PowerupNames.Select((n, i) => new GetGameDataResponse.PowData { id = n, price = PowerupPrices[i] }).ToList(),
						DiscountedPowerups = new List<int> { now.DayOfYear % 14, (now.DayOfYear + 7) % 14 },
						LivesRequestAmount = LivesRequestAmount, MaxPlayerCountOnTables = MaxPlayersOnTable, FriendRequestCooldownInHours = FriendRequestCooldownInHours
					};
				case RetrieveProductPriceDataCommand _:
					return new RetrieveProductPriceDataResponse { Products = ProductPrices.Select((p, i) => new ProductPriceDataResponse { Code = "com.belrolix.pokerpuzzle.product_" + (i + 1), PriceInUSD = p }).ToList() };
				case DetermineFacebookUsersWhoPlayCommand c:
				{
					User u;
					return new DetermineFacebookUsersWhoPlayResponse { Users = (c.FacebookUserIds ?? new List<string>()).Distinct().ToDictionary(id => id, id => usersByFacebookId.TryGetValue(id, out u) && u.Registered) };
				}
				case RetrieveLeaderboardCommand c:
				{
					IEnumerable<User> players = users.Values.Where(u => u.Registered && (!c.justFriends || (c.facebookFriendIds != null && c.facebookFriendIds.Contains(u.Data.FacebookID))))
						.OrderByDescending(u => u.Data.HighScore).ThenBy(u => u.Data.ID).ToList();
					return new RetrieveLeaderboardResponse
					{
						totalNumberOfPlayers = players.Count(),
						leaderboard = players.Skip(Math.Max(c.startIndex, 0)).Take(Math.Max(c.pageSize, 0)).Select(u => new RetrieveUserResponse
						{
							ID = u.Data.ID, FacebookID = u.Data.FacebookID, HighScore = u.Data.HighScore, Level = u.Data.Level, Alias = u.Data.Alias, PowerupsUsed = u.Data.PowerupsUsed, LeaderboardRank = Rank(u)
						}).ToList()
					};
				}
				case CreatePokerTableCommand c:
				{
					User creator = UserById(c.CreatorUserId);
					creator.Name = c.CreatorName;
					PokerTableResponse t = new PokerTableResponse { TableId = ++lastTableId, Name = c.Name, CreatorUserId = creator.Data.ID, CreatedDate = now, ResetDate = now + TableLife, Age = 1, Users = new List<PokerTableUserResponse>() };
					Seat(t, creator);
					Invite(t, creator, c.FacebookUserIds);
					tables[t.TableId] = t;
					return View(t);
				}
				case InvitePlayerCommand c:
				{
					PokerTableResponse t = TableById(c.tableId);
					User inviter = Seats(t).Select(s => users[s.UserId]).FirstOrDefault(u => u.Name == c.name);
					Invite(t, inviter ?? UserById(t.CreatorUserId), c.FacebookUserIds);
					return View(t);
				}
				case JoinRandomGameCommand c:
				{
					User u = UserById(c.userId);
					u.Name = c.name;
					if (tables.Values.Any(t => t.IsPublic && SeatOf(t, u) != null))
						return new JoinRandomGameResponse { joinSuccessful = false };
					List<PokerTableResponse> open = tables.Values.Where(t => t.IsPublic && Seats(t).Count < MaxPlayersOnTable).ToList();
					PokerTableResponse table = open.Count > 0 ? open[random.Next(open.Count)] : null;
					if (table == null)
					{
						table = new PokerTableResponse { TableId = ++lastTableId, Name = "Public Table", IsPublic = true, CreatedDate = now, ResetDate = now + TableLife, Age = 1, Users = new List<PokerTableUserResponse>() };
						tables[table.TableId] = table;
					}
					Seat(table, u);
					return new JoinRandomGameResponse { joinSuccessful = true };
				}
				case SaveTableUserCommand c:
				{
					PokerTableResponse t = TableById(c.TableId);
					User u = UserById(c.UserId);
					PokerTableUserResponse seat = SeatOf(t, u);
					if (seat == null)
						throw new Refusal("User " + c.UserId + " is not on table " + c.TableId + ".");
					u.Name = c.Name ?? u.Name;
					seat.LastPlayedDate = now;
					int previous = seat.HighScore;
					if (c.HighScore > previous)
					{
						seat.HighScore = c.HighScore;
						seat.PowerupsUsed = c.PowerupsUsed;
						foreach (PokerTableUserResponse other in Seats(t).Where(s => s != seat && s.HighScore > 0 && s.HighScore >= previous && s.HighScore < c.HighScore))
							AddNote(users[other.UserId], NotificationParser.CreateUserScoreWasBeatNote(t.TableId, u.Data.FacebookID, t.Age));
					}
					return new SavePokerTableResponse
					{
						TableId = t.TableId, ResetDate = t.ResetDate,
						Users = Seats(t).Select(s => new SavePokerTableUserResponse { UserId = s.UserId, HighScore = s.HighScore, FacebookId = s.FacebookId, PowerupsUsed = s.PowerupsUsed }).ToList()
					};
				}
				case LeaveTableCommand c:
				{
					PokerTableResponse t = TableById(c.TableId);
					if (Seats(t).RemoveAll(s => s.UserId == c.UserId) == 0)
						throw new Refusal("User " + c.UserId + " is not on table " + c.TableId + ".");
					if (Seats(t).Count == 0)
						tables.Remove(t.TableId);
					return new DtoBase();
				}
				case RetrievePokerTablesCommand c:
					return new RetrievePokerTablesResponse { PokerTables = TablesOf(UserById(c.UserId)) };
				case UpdateTablesCommand c:
				{
					User u = UserById(c.UserId);
					return new UpdateTablesResponse { PokerTables = TablesOf(u), Results = Unread(u) };
				}
				case GetTableHistoryCommand c:
					return new GetTableHistoryResponse { TableHistory = UserById(c.UserId).History };
				case NudgeUserCommand c:
				{
					PokerTableResponse t = TableById(c.tableId);
					User from = UserById(c.fromUserId);
					foreach (PokerTableUserResponse s in Seats(t).Where(s => s.UserId != from.Data.ID && s.HighScore <= 0))
					{
						s.NudgedOnThisTable = true;
						AddNote(users[s.UserId], NotificationParser.CreateUserNudgedNote(t.TableId, from.Data.FacebookID));
					}
					return new DtoBase();
				}
				case GetUnreadMessageCountCommand c:
					return Unread(UserById(c.UserId));
				case CollectNotificationsCommand c:
				{
					User u = UserById(c.userId);
					CollectNotificationsResponse reply = new CollectNotificationsResponse { notifications = u.Notes.Select(n => new NotificationResponse { Text = n.Text, Date = n.Date, Read = n.Read }).ToList() };
					u.Notes.ForEach(n => n.Read = true);
					return reply;
				}
				case FriendRequestCommand c:
				{
					User from;
					if (!users.TryGetValue(c.fromUserId, out from))
						return new FriendRequestResponse { overallStatus = FriendRequestResponse.Status.NoUser };
					if (c.toFacebookIds == null || c.toFacebookIds.Count == 0)
						return new FriendRequestResponse { overallStatus = FriendRequestResponse.Status.EmptyFriendList };
					from.Name = c.name;
					FriendRequestResponse reply = new FriendRequestResponse { individualStatus = new List<FriendRequestResponse.Status>(), requests = new List<FriendRequestData>() };
					foreach (string to in c.toFacebookIds)
					{
						List<Request> earlier = requests.Where(r => r.FromUserId == from.Data.ID && r.ToFacebookId == to && r.Type == c.requestType).ToList();
						FriendRequestResponse.Status status = FriendRequestResponse.Status.Successful;
						if (earlier.Any(r => r.ItemId == c.itemId && r.State < FriendRequestData.RequestStates.Granted))
							status = FriendRequestResponse.Status.OpenRequest;
						else if (earlier.Any(r => now - r.Date < TimeSpan.FromHours(FriendRequestCooldownInHours)))
							status = FriendRequestResponse.Status.TooSoon;
						else
						{
							Request r = new Request { Id = ++lastRequestId, FromUserId = from.Data.ID, FromFacebookId = from.Data.FacebookID, ToFacebookId = to, Type = c.requestType, ItemId = c.itemId, Date = now };
							requests.Add(r);
							AddNote(UserByFacebookId(to), NotificationParser.CreateFriendRequestNote(r.FromFacebookId, r.Id, r.Type, r.ItemId));
							reply.requests.Add(r.View(true));
						}
						reply.individualStatus.Add(status);
					}
					return reply;
				}
				case GrantFriendRequestCommand c:
				{
					User granter = UserById(c.fromUserId);
					granter.Name = c.name;
					Request r = requests.FirstOrDefault(x => x.Id == c.requestId && x.ToFacebookId == granter.Data.FacebookID);
					if (r == null)
						throw new Refusal("No request " + c.requestId + " to user " + c.fromUserId + ".");
					if (r.State >= FriendRequestData.RequestStates.Granted)
						return new GrantFriendRequestResponse();
					Grant(r);
					return new GrantFriendRequestResponse { request = r.View(false) };
				}
				case UpdateFriendRequestCommand c:
				{
					Request r = requests.FirstOrDefault(x => x.Id == c.requestId);
					if (r == null)
						throw new Refusal("No request " + c.requestId + ".");
					// The asked side reads it (Sent to Seen); the asking side reads the grant (a powerup is then held, a life
					// taken at once) and uses the powerup later. Until then it sees its request as sent, as its client does.
					if (c.facebookId == r.ToFacebookId && r.State == FriendRequestData.RequestStates.Sent)
						r.State = FriendRequestData.RequestStates.Seen;
					else if (c.facebookId == r.FromFacebookId && r.State >= FriendRequestData.RequestStates.Granted && r.AskerState < FriendRequestData.RequestStates.Consumed)
						r.AskerState = r.AskerState < FriendRequestData.RequestStates.Granted && r.Type == FriendRequestData.RequestTypes.Powerup
							? FriendRequestData.RequestStates.Granted : FriendRequestData.RequestStates.Consumed;
					return new DtoBase();
				}
				case DebugCheatCommand c:
					Cheat(UserById(c.userId), c.command, now);
					return new DtoBase();
				case LogExceptionCommand c:
					Console.WriteLine("Client exception report: " + c.Data);
					return new DtoBase();
				case LogOutCommand c:
					Console.WriteLine("User " + UserById(c.UserId).Data.ID + " logged out.");
					return new DtoBase();
				case SaveParseObjectIdCommand c:
					UserById(c.UserId).ParseObjectId = c.ObjectId;
					return new DtoBase();
				case CreateInstallationCommand c:
				{
					User u = UserById(c.UserId);
					u.DeviceType = c.DeviceType;
					u.DeviceToken = c.DeviceToken;
					return new DtoBase();
				}
				default:
					throw new Refusal(command.GetType().Name + " is not served by this stand-in.");
			}
		}

		/// <summary>Acts on a cheat note that NotificationParser made.</summary>
		void Cheat(User u, string note, DateTime now)
		{
			List<string> tokens = new List<string>();
			int tableId, requestId;
			string facebookId;
			switch (string.IsNullOrEmpty(note) ? NotificationParser.NotificationTypes.Unknown : NotificationParser.ParseNote(note, tokens))
			{
				case NotificationParser.NotificationTypes.ClearUserDataCheatNote:
					u.Data = NewUserData(u.Data.ID, u.Data.FacebookID);
					u.Registered = false;
					u.Notes.Clear();
					u.History.Clear();
					break;
				case NotificationParser.NotificationTypes.SendSelfDebugCheatNote:
					AddNote(u, NotificationParser.CreateDebuggingNote("server_time_" + now.ToString("HHmmss")));
					break;
				case NotificationParser.NotificationTypes.ForceTableToExpireCheatNote:
					NotificationParser.ParseForceTableToExpireCheatNote(tokens, out tableId);
					TableById(tableId).ResetDate = now;
					ExpireTables(now);
					break;
				case NotificationParser.NotificationTypes.ForceTableToBePublicCheatNote:
					NotificationParser.ParseForceTableToBePublicCheatNote(tokens, out tableId);
					TableById(tableId).IsPublic = true;
					break;
				case NotificationParser.NotificationTypes.FriendRequestCheatNote:
					NotificationParser.ParseFriendRequestCheatNote(tokens, out facebookId, out requestId);
					Request r = requests.FirstOrDefault(x => x.Id == requestId && x.FromFacebookId == facebookId);
					if (r == null)
						throw new Refusal("No request " + requestId + " from " + facebookId + ".");
					if (r.State < FriendRequestData.RequestStates.Granted)
						Grant(r);
					break;
				default:
					throw new Refusal("Unknown cheat: " + note);
			}
		}

		/// <summary>
		/// Ends every round whose reset date has passed: each player gets an end note and, when anyone scored, a results
		/// note (tier and places from Rewards) and a history entry; the winner's NumWins goes up; scores restart for the next age.
		/// </summary>
		void ExpireTables(DateTime now)
		{
			foreach (PokerTableResponse t in tables.Values.Where(t => t.ResetDate <= now).ToList())
			{
				List<PokerTableUserResponse> ranked = Seats(t).Where(s => s.HighScore > 0).OrderByDescending(s => s.HighScore).ThenBy(s => s.LastPlayedDate).ToList();
				int tier = Rewards.GetTier(t);
				int numTop = Math.Min(Rewards.GetNumberOfPlacers(tier), ranked.Count);
				int[] topPlacers = ranked.Take(numTop).Select(s => s.UserId).ToArray();
				int[] topScores = ranked.Take(numTop).Select(s => s.HighScore).ToArray();
				foreach (PokerTableUserResponse s in Seats(t))
				{
					User u = users[s.UserId];
					// Players who did not score get a place after every paid one.
					int place = s.HighScore > 0 ? ranked.IndexOf(s) + 1 : Math.Max(ranked.Count, Rewards.GetNumberOfPlacers(tier)) + 1;
					AddNote(u, NotificationParser.CreateTableEndNote(t.TableId, t.Age));
					if (numTop > 0)
					{
						AddNote(u, NotificationParser.CreateTableResultsNote(t.TableId, t.Age, tier, place, numTop, topPlacers, topScores, s.HighScore));
						u.History.Add(new GetTableHistoryResponse.TableHistoryData { TableId = t.TableId, Age = t.Age, Tier = tier, Name = t.Name, Place = place, Score = s.HighScore });
					}
				}
				if (ranked.Count > 0)
				{
					ranked[0].NumWins++;
					t.lastWinner = ranked[0].UserId;
				}
				foreach (PokerTableUserResponse s in Seats(t))
				{
					s.LastHighScore = s.HighScore;
					s.LastPowerupsUsed = s.PowerupsUsed;
					s.HighScore = 0;
					s.PowerupsUsed = string.Empty;
					s.NudgedOnThisTable = false;
				}
				t.Age++;
				t.ResetDate = now + TableLife;
			}
		}

		void Invite(PokerTableResponse t, User inviter, List<string> facebookIds)
		{
			List<User> invited = (facebookIds ?? new List<string>()).Where(id => !string.IsNullOrEmpty(id)).Distinct().Select(UserByFacebookId).Where(u => SeatOf(t, u) == null).ToList();
			if (Seats(t).Count + invited.Count > MaxPlayersOnTable)
				throw new Refusal("A table holds at most " + MaxPlayersOnTable + " players.");
			foreach (User u in invited)
			{
				Seat(t, u);
				AddNote(u, NotificationParser.CreateTableInvitationNote(t.TableId, inviter.Data.FacebookID));
			}
		}

		void Grant(Request r)
		{
			r.State = FriendRequestData.RequestStates.Granted;
			AddNote(UserById(r.FromUserId), NotificationParser.CreateGrantFriendRequestNote(r.ToFacebookId, r.Id, r.Type, r.ItemId));
		}

		static List<PokerTableUserResponse> Seats(PokerTableResponse t) { return (List<PokerTableUserResponse>)t.Users; }

		static PokerTableUserResponse SeatOf(PokerTableResponse t, User u) { return Seats(t).FirstOrDefault(s => s.UserId == u.Data.ID); }

		static void Seat(PokerTableResponse t, User u) { Seats(t).Add(new PokerTableUserResponse { UserId = u.Data.ID, FacebookId = u.Data.FacebookID, PowerupsUsed = string.Empty }); }

		/// <summary>The table with each player's current alias and level.</summary>
		PokerTableResponse View(PokerTableResponse t)
		{
			foreach (PokerTableUserResponse s in Seats(t))
			{
				s.Alias = users[s.UserId].Data.Alias;
				s.Level = users[s.UserId].Data.Level;
			}
			return t;
		}

		List<PokerTableResponse> TablesOf(User u) { return tables.Values.Where(t => SeatOf(t, u) != null).Select(View).ToList(); }

		static GetUnreadMessageCountResponse Unread(User u)
		{
			return new GetUnreadMessageCountResponse { NumTotal = u.Notes.Count, UnreadMessages = u.Notes.Where(n => !n.Read).Select(n => n.Text).ToList() };
		}

		static void AddNote(User u, string text) { u.Notes.Add(new NotificationResponse { Text = text, Date = DateTime.UtcNow }); }

		/// <summary>1 + the number of players with a higher best score.</summary>
		long Rank(User u) { return 1 + users.Values.Count(o => o.Registered && o.Data.HighScore > u.Data.HighScore); }

		User UserById(int id)
		{
			User u;
			if (!users.TryGetValue(id, out u))
				throw new Refusal("No user " + id + ".");
			return u;
		}

		User UserByFacebookId(string facebookId)
		{
			User u;
			if (!usersByFacebookId.TryGetValue(facebookId, out u))
			{
				u = new User { Data = NewUserData(++lastUserId, facebookId) };
				users[u.Data.ID] = usersByFacebookId[facebookId] = u;
			}
			return u;
		}

		static RetrieveUserResponse NewUserData(int id, string facebookId)
		{
			return new RetrieveUserResponse { ID = id, FacebookID = facebookId, PowerupsUsed = string.Empty, DoneChallengesAtCurrentTier = "none", LevelProgress = new List<LevelData>() };
		}

		PokerTableResponse TableById(int id)
		{
			PokerTableResponse t;
			if (!tables.TryGetValue(id, out t))
				throw new Refusal("No table " + id + ".");
			return t;
		}
	}
}
