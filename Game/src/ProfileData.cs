/*
 * Holds one player's saved profile as public fields with defaults. The parameterless constructor
 * reads the dev-service flag and the starting life count. The second constructor builds a profile
 * for a server user id from an existing profile, copying most fields and re-keying table histories
 * from the old id to the new one.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using BradaNo.SwapDrop.Web.Contracts;

public class ProfileData
{
    public bool IsSynced = true;

    public int UserId = -1;
    public string LastPlayedVersion;
    public bool IsFirstTimePlayer = true;

    public int HighScore;

    public int LastHighScoreFromServer;

    public int ChipDeltaSinceLastSync;

    public int Chips = 2000;

    public string Alias = string.Empty;

    public bool HasBeenToLeaderboard;

    public string PowerupsUsedString = string.Empty;

    public long SyncNumber = 1;

    public int TotalGamesPlayed;

    public bool SyncTableHistory = true;

    public List<LevelData> LevelProgress = new List<LevelData>();

    public List<TableHistory> TableHistories = new List<TableHistory>();

    public FacebookUser FacebookData;

    public uint IncentivesUsed;

    public int CoinsBought;

    public int CoinsSpent;

    public bool IsDevProfile;

    public int GamesForPopup;

    public int Lives;

    public int LifeDeltaSinceLastSync;

    public DateTime LastRechargeTime = DateTime.UtcNow;

    public List<FriendRequestData> SentFriendRequests = new List<FriendRequestData>();

    public List<FriendRequestData> ReceivedFriendRequests = new List<FriendRequestData>();

    public ProfileData()
    {
        IsDevProfile = WebServiceManager.useDevService;

        Lives = ProgressionManager.NumStartLivesPerAccount;
    }

    /// <summary>
    /// This constructor does not chain to the parameterless one. Fields it leaves unassigned keep
    /// their initializers: IsSynced, IsFirstTimePlayer and SyncTableHistory are true, SyncNumber is
    /// 1, the sync deltas and LastHighScoreFromServer are 0, and the friend request lists are
    /// empty. FacebookData comes from SocialMediaManager, not from other.
    /// </summary>
    public ProfileData(int serverUserId, ProfileData other)
    {
        LastPlayedVersion = other.LastPlayedVersion;
        UserId = serverUserId;
        HighScore = other.HighScore;
        Chips = other.Chips;
        Alias = other.Alias;
        HasBeenToLeaderboard = other.HasBeenToLeaderboard;
        PowerupsUsedString = other.PowerupsUsedString;
        TotalGamesPlayed = other.TotalGamesPlayed;
        FacebookData = SocialMediaManager.MyFacebookProfile;
        IncentivesUsed = other.IncentivesUsed;
        CoinsBought = other.CoinsBought;
        CoinsSpent = other.CoinsSpent;
        IsDevProfile = other.IsDevProfile;
        GamesForPopup = other.GamesForPopup;
        Lives = other.Lives;
        LastRechargeTime = other.LastRechargeTime;

        for (int i = 0; i < other.TableHistories.Count; i++)
        {
            TableHistories.Add(new TableHistory(other.TableHistories[i], other.UserId, serverUserId));
        }

        // Builds new LevelData objects holding Stars, Score and Powerups, so the two lists do not
        // share LevelData instances.
        LevelProgress = other.LevelProgress.Select((LevelData d) => { return new LevelData() { Stars = d.Stars, Score = d.Score, Powerups = d.Powerups }; }).ToList();
    }
}
