/*
 * Builds and reads plain-text notifications, each a keyword followed by comma-separated values.
 * The Create methods format these strings. To read one, call ParseNote with an empty list: it
 * splits the note into tokens, removes the keyword and returns the matching type. Then pass that
 * same list to the matching ParseXxx method, which reads the values by position. The ParseXxx
 * methods never throw; on a bad or missing value they return false and add the exception message
 * as the last token. Tokenizing depends on the shared static separators array, which decides where
 * tokens break and which tokens are dropped.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public static class NotificationParser { 
	#region Strings
	/// <summary>
	/// Each value is written as ", " plus the value, and both commas and spaces are stripped on
	/// parsing. A value that itself contains a separator or a space therefore comes back as several
	/// tokens.
	/// </summary>
	private const string TABLE_END_NOTE = "table_ended {0}, {1}";
	private const string TABLE_RESULTS_NOTE = "table_results_note {0}, {1}, {2}, {3}, {4}";
	private const string TABLE_REMINDER_NOTE = "table_reminder {0}, {1}";
	private const string USER_SCORE_WAS_BEAT_NOTE = "user_score_beat {0}, {1}, {2}";
	private const string TABLE_INVITATION_NOTE = "table_invitation {0}, {1}";
	private const string USER_NUDGED_NOTE = "user_nudged {0}, {1}";
	private const string TABLE_ABOUT_TO_DIE = "table_about_to_die {0}";
	private const string FRIEND_REQUEST_NOTE = "friend_request {0}, {1}, {2}, {3}";
	private const string GRANT_FRIEND_REQUEST_NOTE = "grant_friend_request {0}, {1}, {2}, {3}";
	private const string DEBUGGING_NOTE = "debug_note {0}";
	private const string CLEAR_USER_DATA_CHEAT_NOTE = "clear_user_data_cheat";
	private const string FRIEND_REQUEST_CHEAT_NOTE = "friend_request_cheat {0}, {1}";
	private const string SEND_SELF_DEBUG_CHEAT = "send_self_debug";
	private const string FORCE_TABLE_TO_EXPIRE_CHEAT = "force_table_to_expire {0}";
	private const string FORCE_TABLE_TO_BE_PUBLIC_CHEAT = "force_table_to_be_public {0}";
	#endregion
	#region Message Generators
	public static string CreateTableEndNote(int tableId, int age)
	{
		return string.Format(TABLE_END_NOTE, tableId, age);
	}
	
	/// <summary>
	/// The arrays must have at least numTop elements, or indexing throws. Example: (7, 2, 1, 3, 2,
	/// [11,12], [500,400], 300) gives "table_results_note 7, 2, 1, 3, 2, 11, 500, 12, 400, 300".
	/// </summary>
	public static string CreateTableResultsNote(int tableId, int age, int tier, int place, int numTop, int[] topPlayerIDs, int[] topScores, int userScore)
	{
		var returnVal = string.Format(TABLE_RESULTS_NOTE, tableId, age, tier, place, numTop);
			// Scores are interleaved as player, score pairs after numTop. ParseTableResultsNote
			// reads them back at tokens 5+2i and 6+2i.
			for (var n = 0; n < numTop; n++)
			{
				returnVal += ", " + topPlayerIDs[n] + ", " + topScores[n];
			}
			returnVal += ", " + userScore;
			return returnVal;
	}
	
	public static string CreateTableReminderNote(int tableId, int age)
	{
		return string.Format(TABLE_REMINDER_NOTE, tableId, age);
	}
	
	public static string CreateUserScoreWasBeatNote(int tableId, string otherFacebookUserId, int age)
	{
		return string.Format(USER_SCORE_WAS_BEAT_NOTE, tableId, otherFacebookUserId, age);
	}
	
	public static string CreateTableInvitationNote(int tableId, string otherFacebookUserId)
	{
		return string.Format(TABLE_INVITATION_NOTE, tableId, otherFacebookUserId);
	}
	
	public static string CreateUserNudgedNote(int tableId, string otherFacebookUserId)
	{
		return string.Format(USER_NUDGED_NOTE, tableId, otherFacebookUserId);
	}
	
	/// <summary>
	/// msg is inserted as is. ParseDebuggingNote returns only its first token, so "a b" is read
	/// back as "a".
	/// </summary>
	public static string CreateDebuggingNote(string msg)
	{
		return string.Format(DEBUGGING_NOTE, msg);
	}
	
	public static string CreateTableAboutToDieNote(int tableId)
	{
		return string.Format(TABLE_ABOUT_TO_DIE, tableId);
	}
	
	public static string CreateFriendRequestNote(string requesterFacebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
	{
		// The enum is written as its integer value, and the parse side casts that number back to
		// RequestTypes.
		return string.Format(FRIEND_REQUEST_NOTE, requesterFacebookId, requestId, (int)requestType, itemId);
	}
	
	public static string CreateGrantFriendRequestNote(string granterFacebookId, int requestId, FriendRequestData.RequestTypes requestType, int itemId)
	{
		return string.Format(GRANT_FRIEND_REQUEST_NOTE, granterFacebookId, requestId, (int)requestType, itemId);
	}
	
	public static string CreateClearUserDataCheatNote()
	{
		return CLEAR_USER_DATA_CHEAT_NOTE;
	}
	
	public static string CreateSendSelfDebugCheatNote()
	{
		return SEND_SELF_DEBUG_CHEAT;
	}
	
	public static string CreateForceTableToExpireCheatNote(int tableId)
	{
		return string.Format(FORCE_TABLE_TO_EXPIRE_CHEAT, tableId);
	}
	
	public static string CreateForceTableToBePublicCheatNote(int tableId)
	{
		return string.Format(FORCE_TABLE_TO_BE_PUBLIC_CHEAT, tableId);
	}
	
	public static string CreateFriendRequestCheatNote(string requesterFacebookId, int requestId)
	{
		return string.Format(FRIEND_REQUEST_CHEAT_NOTE, requesterFacebookId, requestId);
	}
	#endregion
	#region Parsing
	/// <summary>
	/// ParseNote maps a note's keyword to one of the members from TableEndNote through
	/// ForceTableToBePublicCheatNote. Any other keyword maps to Unknown.
	/// </summary>
	public enum NotificationTypes {
		Unknown,
		TableEndNote,
		TableResultsNote,
		TableReminder,
		UserScoreWasBeat,
		TableInvitation,
		UserNudged,
		TableAboutToDie,
		FriendRequest,
		GrantFriendRequest,
		DebuggingNote,
		ClearUserDataCheatNote,
		FriendRequestCheatNote,
		SendSelfDebugCheatNote,
		ForceTableToExpireCheatNote,
		ForceTableToBePublicCheatNote,
		// Named by the client's note lists only; ParseNote returns none of these.
		RandomTableInvite,
		TableInviteAccepted,
		UnknownUserNudged,
		UserBet,
		CurrentServerTime
	}
	
	static List<string> notificationTokens = new List<string>();
	static char[] separators = {'"', ',', '<', '>', '(', ')', '{', '}', '[', ']', ':',';','#','%','$','*','@'};
	
	/// <summary>
	/// tokens is cleared and refilled, and it is left holding only the values after the keyword. An
	/// empty note leaves the list empty, so tokens[0] throws ArgumentOutOfRangeException. Example:
	/// "table_ended 5, 3" returns TableEndNote and leaves ["5","3"].
	/// </summary>
	public static NotificationTypes ParseNote(string note, List<string> tokens) 
	{
		Parse(note, tokens);
		var noteType = tokens[0];
		tokens.RemoveAt(0);
		switch(noteType) {
		case "table_ended":
			return NotificationTypes.TableEndNote;
		case "table_results_note":
			return NotificationTypes.TableResultsNote;
		case "table_reminder":
			return NotificationTypes.TableReminder;
		case "user_score_beat":
			return NotificationTypes.UserScoreWasBeat;
		case "table_invitation":
			return NotificationTypes.TableInvitation;
		case "user_nudged": 
			return NotificationTypes.UserNudged;
		case "table_about_to_die":
			return NotificationTypes.TableAboutToDie;
		case "friend_request":
			return NotificationTypes.FriendRequest;
		case "grant_friend_request":
			return NotificationTypes.GrantFriendRequest;
		case "debug_note":
			return NotificationTypes.DebuggingNote;
		// The two notes with no values are matched by their whole constant, since the constant is
		// the entire keyword token.
		case CLEAR_USER_DATA_CHEAT_NOTE:
			return NotificationTypes.ClearUserDataCheatNote;
		case SEND_SELF_DEBUG_CHEAT:
			return NotificationTypes.SendSelfDebugCheatNote;
		case "force_table_to_expire":
			return NotificationTypes.ForceTableToExpireCheatNote;
		case "force_table_to_be_public":
			return NotificationTypes.ForceTableToBePublicCheatNote;
		case "friend_request_cheat":
			return NotificationTypes.FriendRequestCheatNote;
		default:
			return NotificationTypes.Unknown;
		}
	}
	
	/// <summary>
	/// If age fails to parse, tableId keeps the value already read and age stays -1. The later
	/// Parse methods behave the same way: out values read before the failure are kept.
	/// </summary>
	public static bool ParseTableEndNote(List<string> tokens, out int tableId, out int age)
	{
		tableId = age = -1;
		try
		{
			tableId = Convert.ToInt32(tokens[0]);
			age = Convert.ToInt32(tokens[1]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseTableResultsNote(List<string> tokens, out int tableId, out int age, out int tier, out int place, out int numTop, out int[] topPlacers, out int[] topScores, out int userScore)
	{
			// When numTop is 0 or less, topPlacers and topScores stay null rather than empty, so
			// callers must check for null.
			tableId = age = tier = place = numTop = userScore = 0;
		topPlacers = null;
		topScores = null;
			try
			{
				tableId = Convert.ToInt32(tokens[0]);
				age = Convert.ToInt32(tokens[1]);
				tier = Convert.ToInt32(tokens[2]);
				place = Convert.ToInt32(tokens[3]);
				numTop = Convert.ToInt32(tokens[4]);
				if (numTop > 0)
				{
					topPlacers = new int[numTop];
					topScores = new int[numTop];
					for (var i = 0; i < numTop; i++)
					{
						topPlacers[i] = Convert.ToInt32(tokens[5 + i * 2]);
						topScores[i] = Convert.ToInt32(tokens[6 + i * 2]);
					}
				}
				// userScore is optional. With numTop 2, the pairs fill tokens 5 to 8, and the
				// score is read from token 9 only if Count exceeds 9. Otherwise it stays 0.
				if (tokens.Count > (5 + numTop * 2))
				{
					userScore = Convert.ToInt32(tokens[5 + numTop * 2]);
				}
			}
			catch (Exception e)
		{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseTableReminderNote(List<string> tokens, out int tableId, out int age)
	{
		tableId = age = -1;
			try
			{
				tableId = Convert.ToInt32(tokens[0]);
				age = Convert.ToInt32(tokens[1]);
			}
		catch (Exception e)
			{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseUserScoreWasBeatNote(List<string> tokens, out int tableId, out string otherFacebookUserId, out int age)
	{
			tableId = age = -1;
			otherFacebookUserId = string.Empty;
			try
			{
				tableId = Convert.ToInt32(tokens[0]);
				otherFacebookUserId = tokens[1];
				age = Convert.ToInt32(tokens[2]);
			}
		catch (Exception e)
			{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseTableInvitationNote(List<string> tokens, out int tableId, out string otherFacebookUserId)
	{
			tableId = -1;
			otherFacebookUserId = string.Empty;
			try
			{
				tableId = Convert.ToInt32(tokens[0]);
				otherFacebookUserId = tokens[1];
			}
			catch (Exception e)
			{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseUserNudgedNote(List<string> tokens, out int tableId, out string otherFacebookUserId)
	{
			tableId = -1;
			otherFacebookUserId = string.Empty;
			try
			{
				tableId = Convert.ToInt32(tokens[0]);
				otherFacebookUserId = tokens[1];
			}
			catch (Exception e)
			{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseDebuggingNote(List<string> tokens, out string msg)
	{
			msg = string.Empty;
			try
			{
				msg = tokens[0];
			}
			catch (Exception e)
			{
				tokens.Add(e.Message);
				return false;
			}
			return true;
		}
	
	public static bool ParseTableAboutToDieNote(List<string> tokens, out int tableId)
	{
		// Unlike the table end and reminder parsers, which start at -1, this one and the two table
		// cheat parsers default tableId to 0 on failure.
		tableId = 0;
		try
		{
			tableId = Convert.ToInt32(tokens[0]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseFriendRequestNote(List<string> tokens, out string requesterFacebookId, out int requestId, out FriendRequestData.RequestTypes requestType, out int itemId)
	{
		requesterFacebookId = string.Empty;
		requestType = FriendRequestData.RequestTypes.Lives;
		requestId = itemId = -1;
		try
		{
			requesterFacebookId = tokens[0];
			requestId = Convert.ToInt32(tokens[1]);
			// Casting an int to an enum does not check that the value is defined, so any integer
			// is accepted here. Lives is used only as the value returned on failure.
			requestType = (FriendRequestData.RequestTypes)Convert.ToInt32(tokens[2]);
			itemId = Convert.ToInt32(tokens[3]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseGrantFriendRequestNote(List<string> tokens, out string granterFacebookId, out int requestId, out FriendRequestData.RequestTypes requestType, out int itemId)
	{
		granterFacebookId = string.Empty;
		requestType = FriendRequestData.RequestTypes.Lives;
		requestId = itemId = -1;
		try
		{
			granterFacebookId = tokens[0];
			requestId = Convert.ToInt32(tokens[1]);
			requestType = (FriendRequestData.RequestTypes)Convert.ToInt32(tokens[2]);
			itemId = Convert.ToInt32(tokens[3]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseForceTableToExpireCheatNote(List<string> tokens, out int tableId)
	{
		tableId = 0;
		try
		{
			tableId = Convert.ToInt32(tokens[0]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseForceTableToBePublicCheatNote(List<string> tokens, out int tableId)
	{
		tableId = 0;
		try
		{
			tableId = Convert.ToInt32(tokens[0]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	public static bool ParseFriendRequestCheatNote(List<string> tokens, out string requesterFacebookId, out int requestId)
	{
		requesterFacebookId = string.Empty;
		requestId = -1;
		try
		{
			requesterFacebookId = tokens[0];
			requestId = Convert.ToInt32(tokens[1]);
		}
		catch (Exception e)
		{
			tokens.Add(e.Message);
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only printable ASCII counts as a token character. A space, any control character and any
	/// non-ASCII character end the current token.
	/// </summary>
	static bool IsTokenCharacterValid(char c)
	{
		// '!' through '~' covers the printable ASCII range, excluding space.
		if (c >= '!' && c <= '~')
		{
			return true;
		}
		return false;
	}
	
	static bool IsTokenCharacterASeparator(char c)
	{
		for (var i = 0; i < separators.Length; i++)
		{
			if (separators[i] == c)
				return true;
		}
		return false;
	}
	
	static bool IsNumeric(string text)
	{
		try
		{
			var val = Convert.ToSingle(text);
		}
		catch
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Scans from startIndex and stops at a separator, at a character that isn't a token character,
	/// or at the end of segment. currentIndex is left on the character that stopped the scan, which
	/// Tokenize then emits. It returns false only when startIndex is out of range, and that is what
	/// ends Tokenize's loop. A null segment throws when its Length is read.
	/// </summary>
	static bool GetNextToken(ref string segment, int startIndex, out string token, out int currentIndex)
	{
		token = string.Empty;
		currentIndex = startIndex;
		if (currentIndex < 0 || currentIndex >= segment.Length)
			return false;
		if (segment == string.Empty) 
			return false;
		{
		while (currentIndex < segment.Length && IsTokenCharacterValid(segment[currentIndex]))
		{
				// The separator itself is not consumed, so Tokenize can add it as its own
				// one-character token.
				if(IsTokenCharacterASeparator(segment[currentIndex]))
					return true;
			token = token + segment[currentIndex];
			currentIndex++;
			}
		}
		return true;
	}

	/// <summary>
	/// Emits word tokens and every stopping character as separate tokens. Example: "table_ended 5,
	/// 3" gives ["table_ended"," ","5",","," ","3"]. Underscores, '-' and '.' are not separators,
	/// so keywords and negative numbers stay whole.
	/// </summary>
	public static void Tokenize(string sentence, List<string> tokens)
	{
		tokens.Clear();
		if (sentence == string.Empty)
			return;
		var currentIndex = 0;
		var subString = string.Empty;
		while (GetNextToken(ref sentence, currentIndex, out subString, out currentIndex))
		{
			// A scan that stops at once, as on the space after a comma, yields an empty token, and
			// the empty token is skipped.
			if (subString != string.Empty)
				tokens.Add(subString);
			// The scan reached the end, so no stopping character remains to emit. The next
			// GetNextToken call returns false and ends the loop.
			if (currentIndex >= sentence.Length)
			{
				continue;
			}
			subString = string.Empty;
			subString += sentence[currentIndex];
			tokens.Add(subString);
			currentIndex++;
		}
	}

	/// <summary>
	/// Only a plain space and single-character separator tokens are removed. Any other stopping
	/// character, such as a tab, stays in the list as its own token.
	/// </summary>
	public static void RemoveSeparators(List<string> tokens)
	{
		for (var i = 0; i < tokens.Count; i++)
		{
			if (tokens[i] == " " ) {
				tokens.RemoveAt(i);
				// RemoveAt shifts the next element into index i, so i is stepped back to examine
				// that element too.
				i--;
				continue;
			}
			var strToCompare = tokens[i];
			for (var w = 0; w < separators.Length; w++)
			{
				var tokToCompare = separators[w].ToString();
				if (strToCompare == tokToCompare)
				{
					tokens.RemoveAt(i);
					i--;
					break;
				}
			}
		}
	}
	
	public static void Parse(string sentence, List<string> tokens) {
		Tokenize(sentence, tokens);
		RemoveSeparators(tokens);
	}
	#endregion
	
	/// <summary>
	/// Keeps only tokens that convert to a number. Example: "1, x, 2" tokenizes to ["1","x","2"]
	/// and returns [1, 2].
	/// </summary>
	public static List<int> ParseCommaDelimitedInts(string items) {
		var tokens = new List<string>();
		Tokenize(items, tokens);
		RemoveSeparators(tokens);
		var parsed = new List<int>();
		foreach (var s in tokens) {
			if (IsNumeric(s)) {
				parsed.Add(Convert.ToInt32(s));
			}
		}
		return parsed;
	} 
} }
