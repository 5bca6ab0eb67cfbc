/*
 * Round-trip tests for the notification strings, plus table checks of reward tiers and payouts and
 * of DTO discovery. Each row of Notes holds three things: a note built by one NotificationParser
 * Create method, the kind ParseNote must report for it, and a reader lambda. The reader runs the
 * matching Parse method on the tokens ParseNote filled and returns that method's success flag and
 * out values. The theory compares those values with the values the note was created from. The
 * Rewards tests pin tiers, per-place rewards, totals and placer counts to fixed numbers, including
 * counts, tiers and places outside the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using Xunit;
using NP = BradaNo.SwapDrop.Web.Contracts.NotificationParser;
using Kind = BradaNo.SwapDrop.Web.Contracts.NotificationParser.NotificationTypes;
using RequestType = BradaNo.SwapDrop.Web.Contracts.FriendRequestData.RequestTypes;

namespace Game.Tests.LibraryTests
{
	public class ContractsTests
	{
		/// <summary>
		/// Packs one theory row in the parameter order of the theory method. The params values
		/// become the expected array, so a row that passes no values, like the cheat notes, expects
		/// an empty array.
		/// </summary>
		static object[] Row(string note, Kind kind, Func<List<string>, (bool, object[])> read, params object[] values)
		{
			return new object[] { note, kind, read, values };
		}

		public static IEnumerable<object[]> Notes()
		{
			yield return Row(NP.CreateTableEndNote(12, 3), Kind.TableEndNote, t => (NP.ParseTableEndNote(t, out var a, out var b), new object[] { a, b }), 12, 3);
			yield return Row(NP.CreateTableResultsNote(7, 3, 1, 2, 2, new[] { 11, 12 }, new[] { 500, 450 }, 300), Kind.TableResultsNote, ReadResults, 7, 3, 1, 2, 2, new[] { 11, 12 }, new[] { 500, 450 }, 300);
			// Empty id and score arrays are expected to read back as null, not as empty arrays, so
			// an empty results list does not round-trip to an equal value.
			yield return Row(NP.CreateTableResultsNote(8, 4, 0, 5, 0, new int[0], new int[0], 250), Kind.TableResultsNote, ReadResults, 8, 4, 0, 5, 0, null, null, 250);
			yield return Row(NP.CreateTableReminderNote(21, 6), Kind.TableReminder, t => (NP.ParseTableReminderNote(t, out var a, out var b), new object[] { a, b }), 21, 6);
			yield return Row(NP.CreateUserScoreWasBeatNote(33, "100002", 9), Kind.UserScoreWasBeat, t => (NP.ParseUserScoreWasBeatNote(t, out var a, out var b, out var c), new object[] { a, b, c }), 33, "100002", 9);
			yield return Row(NP.CreateTableInvitationNote(44, "100003"), Kind.TableInvitation, t => (NP.ParseTableInvitationNote(t, out var a, out var b), new object[] { a, b }), 44, "100003");
			yield return Row(NP.CreateUserNudgedNote(55, "100004"), Kind.UserNudged, t => (NP.ParseUserNudgedNote(t, out var a, out var b), new object[] { a, b }), 55, "100004");
			yield return Row(NP.CreateTableAboutToDieNote(66), Kind.TableAboutToDie, t => (NP.ParseTableAboutToDieNote(t, out var a), new object[] { a }), 66);
			yield return Row(NP.CreateFriendRequestNote("100005", 77, RequestType.Powerup, 8), Kind.FriendRequest, t => (NP.ParseFriendRequestNote(t, out var a, out var b, out var c, out var d), new object[] { a, b, c, d }), "100005", 77, RequestType.Powerup, 8);
			yield return Row(NP.CreateGrantFriendRequestNote("100006", 78, RequestType.Lives, 9), Kind.GrantFriendRequest, t => (NP.ParseGrantFriendRequestNote(t, out var a, out var b, out var c, out var d), new object[] { a, b, c, d }), "100006", 78, RequestType.Lives, 9);
			yield return Row(NP.CreateDebuggingNote("hello"), Kind.DebuggingNote, t => (NP.ParseDebuggingNote(t, out var a), new object[] { a }), "hello");
			// This note has no arguments, so its reader only checks that ParseNote left no tokens
			// and yields no values.
			yield return Row(NP.CreateClearUserDataCheatNote(), Kind.ClearUserDataCheatNote, t => (t.Count == 0, new object[0]));
			yield return Row(NP.CreateSendSelfDebugCheatNote(), Kind.SendSelfDebugCheatNote, t => (t.Count == 0, new object[0]));
			yield return Row(NP.CreateForceTableToExpireCheatNote(88), Kind.ForceTableToExpireCheatNote, t => (NP.ParseForceTableToExpireCheatNote(t, out var a), new object[] { a }), 88);
			yield return Row(NP.CreateForceTableToBePublicCheatNote(99), Kind.ForceTableToBePublicCheatNote, t => (NP.ParseForceTableToBePublicCheatNote(t, out var a), new object[] { a }), 99);
			yield return Row(NP.CreateFriendRequestCheatNote("100007", 101), Kind.FriendRequestCheatNote, t => (NP.ParseFriendRequestCheatNote(t, out var a, out var b), new object[] { a, b }), "100007", 101);
		}

		/// <summary>
		/// Reads all eight out values of ParseTableResultsNote in creation order, so both results
		/// rows share one reader.
		/// </summary>
		static (bool, object[]) ReadResults(List<string> t)
		{
			bool ok = NP.ParseTableResultsNote(t, out var id, out var age, out var tier, out var place, out var numTop, out var ids, out var scores, out var userScore);
			return (ok, new object[] { id, age, tier, place, numTop, ids, scores, userScore });
		}

		/// <summary>
		/// Expected and parsed arrays are compared element by element. xUnit compares the nested
		/// int arrays of the results rows by content.
		/// </summary>
		[Theory]
		[MemberData(nameof(Notes))]
		public void EveryCreatedNoteParsesBackToItsKindAndValues(string note, Kind kind, Func<List<string>, (bool, object[])> read, object[] values)
		{
			// A fresh list per row, because ParseNote writes the note's argument tokens into it
			// for the reader to consume.
			var tokens = new List<string>();
			Assert.Equal(kind, NP.ParseNote(note, tokens));
			var (ok, parsed) = read(tokens);
			// The note string is the failure message, so a failing row shows which note did not
			// parse.
			Assert.True(ok, note);
			Assert.Equal(values, parsed);
		}

		[Fact]
		public void UnknownWordAndUnreadableArgumentsAreReported()
		{
			var tokens = new List<string>();
			// A leading word that names no kind gives Unknown.
			Assert.Equal(Kind.Unknown, NP.ParseNote("table_exploded 1, 2", tokens));

			// The kind comes from the leading word alone, so a note whose first argument is not a
			// number still reports TableEndNote. Only the typed parse fails, and it sets both outs
			// to -1 even though "3" alone would parse.
			Assert.Equal(Kind.TableEndNote, NP.ParseNote("table_ended twelve, 3", tokens));
			Assert.False(NP.ParseTableEndNote(tokens, out int tableId, out int age));
			Assert.Equal((-1, -1), (tableId, age));
			// The same list is passed to both ParseNote calls, and the count of 3 is what it holds
			// after the failed parse.
			Assert.Equal(3, tokens.Count);
		}

		/// <summary>
		/// The rows show that a player count clamps to the ends of the tier table. For example, -3
		/// and 2 both give tier 0 "B League", and 99 and 500 both give tier 10 "Platinum League".
		/// </summary>
		[Theory]
		[InlineData(-3, 0, "B League")]
		[InlineData(2, 0, "B League")]
		[InlineData(3, 1, "A League")]
		[InlineData(10, 2, "AA League")]
		[InlineData(11, 3, "AAA League")]
		[InlineData(99, 10, "Platinum League")]
		[InlineData(500, 10, "Platinum League")]
		public void TierByPlayerCountIsTheFirstRowThatHoldsThem(int players, int tier, string name)
		{
			Assert.Equal(name, Rewards.GetRewardTier(players).name);
			Assert.Equal(tier, Rewards.GetTierFromNumActivePlayers(players));
		}

		[Theory]
		[InlineData(3, 2, 1, "A League", 500, 500)]
		[InlineData(7, 4, 2, "AA League", 900, 600)]
		[InlineData(0, 3, 0, "B League", 50, 50)]
		public void TableCountsOnlyPlayersWhoScored(int scorers, int idlers, int tier, string name, int total, int first)
		{
			// Users 1..scorers get HighScore 100·i and the rest get 0. For example, 3 scorers and
			// 2 idlers must give tier 1, the same tier as 3 players in the count table, so idlers
			// are not counted.
			var users = Enumerable.Range(1, scorers + idlers).Select(i => new PokerTableUserResponse { UserId = i, HighScore = i <= scorers ? 100 * i : 0 });
			var table = new PokerTableResponse { Users = users.ToList() };
			Assert.Equal(name, Rewards.GetRewardTier(table).name);
			Assert.Equal(tier, Rewards.GetTier(table));
			// At tier 2 the total of 900 is 600 for first place plus the 300 that place 2 pays at
			// 10 players.
			Assert.Equal(total, Rewards.GetTotalPayout(table));
			Assert.Equal(first, Rewards.GetReward(table, 1));
		}

		/// <summary>
		/// At 12 players, places 1 and 3 pay 800 and 200, the same as tier 3 pays in
		/// RewardFromTierAndPlace. Place 4 and place 0 get nothing.
		/// </summary>
		[Theory]
		[InlineData(12, 1, 800)]
		[InlineData(12, 3, 200)]
		[InlineData(12, 4, 0)]
		[InlineData(12, 0, 0)]
		[InlineData(10, 2, 300)]
		[InlineData(1, 1, 50)]
		public void RewardPerPlaceIsPaidOnlyToPlacers(int players, int place, int reward)
		{
			Assert.Equal(reward, Rewards.GetReward(players, place));
		}

		/// <summary>
		/// Unlike player counts, tiers outside 0..10 do not clamp: tier 11 and tier -1 pay 0.
		/// </summary>
		[Theory]
		[InlineData(3, 1, 800)]
		[InlineData(3, 3, 200)]
		[InlineData(3, 4, 0)]
		[InlineData(10, 10, 100)]
		[InlineData(11, 1, 0)]
		[InlineData(-1, 1, 0)]
		[InlineData(0, 0, 0)]
		public void RewardFromTierAndPlace(int tier, int place, int reward)
		{
			Assert.Equal(reward, Rewards.GetRewardFromTierAndPlace(tier, place));
		}

		/// <summary>
		/// Tiers outside the table, as well as tier 0, give a single placer.
		/// </summary>
		[Theory]
		[InlineData(0, 1)]
		[InlineData(3, 3)]
		[InlineData(10, 10)]
		[InlineData(11, 1)]
		[InlineData(-1, 1)]
		public void NumberOfPlacersPerTier(int tier, int placers)
		{
			Assert.Equal(placers, Rewards.GetNumberOfPlacers(tier));
		}

		/// <summary>
		/// Response, error and command types are discovered, while FriendRequestData and LevelData
		/// are not.
		/// </summary>
		[Fact]
		public void KnownTypesAreTheDtosOfTheContractsAssembly()
		{
			var known = DtoBase.GetKnownTypes().ToList();
			Assert.Contains(typeof(PokerTableResponse), known);
			Assert.Contains(typeof(ErrorDto), known);
			Assert.Contains(typeof(SaveUserCommand), known);
			Assert.DoesNotContain(typeof(FriendRequestData), known);
			Assert.DoesNotContain(typeof(LevelData), known);
		}
	}
}
