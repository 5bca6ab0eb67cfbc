/*
 * Keeps a serializable local record of one table: its details copied from a PokerTableResponse,
 * its players, and a newest-first list of per-age results. Results come in through RecordResults
 * or RecordServerHistory, and each skips an age it has already recorded. RecordResults also keeps
 * a streak of placing results and reports each outcome to TableStatusPopup. Table details are
 * cached lazily, and a handler on TableManager.UpdateUserTablesSuccess fills them in if the table
 * isn't loaded yet. CreateTableFromHistory rebuilds a table one age past the newest result and
 * credits each first-place finish as a user win.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;

[Serializable]
public class TableHistory
{
  [Serializable]
  public class ResultData
  {
    public int Age = -1;
    public int Place = -1;
    public int[] TopPlacers;
    public int[] TopScores;
    public int UserScore;
    public int NumTop;
    public int Tier;
    public int Reward;
    public bool DidLocalUserPlace;

    public ResultData() { }

    /// <summary>
    /// Reward is set only when Place is at or below the tier's number of rewarded placers; Place -1
    /// does not count as placing.
    /// </summary>
    public ResultData(int age, int tier, int place, int numTop, int[] topPlacers, int[] topScores, int userScore)
    {
      Age = age;
      Tier = tier;
      NumTop = numTop;
      TopPlacers = topPlacers;
      TopScores = topScores;
      UserScore = userScore;
      DidLocalUserPlace = false;
      Place = place;
      Reward = 0;

      // The check uses <=, so with three rewarded placers the places 0, 1, 2 and 3 all pass.
      int numRewarded = Rewards.GetNumberOfPlacers(Tier);
      if (Place >= 0 && Place <= numRewarded) {
        DidLocalUserPlace = true;
        Reward = Rewards.GetRewardFromTierAndPlace(Tier, Place);
      }
    }

    /// <summary>
    /// This form is used for server history. It has no top placers or scores and NumTop is 0, but
    /// the reward rule is the same as in the full constructor.
    /// </summary>
    public ResultData(int age, int tier, int place) {
      Age = age;
      Tier = tier;
      NumTop = 0;
      TopPlacers = null;
      TopScores = null;
      UserScore = 0;
      DidLocalUserPlace = false;
      Place = place;
      Reward = 0;

      int numRewarded = Rewards.GetNumberOfPlacers(Tier);
      if (Place >= 0 && Place <= numRewarded) {
        DidLocalUserPlace = true;
        Reward = Rewards.GetRewardFromTierAndPlace(Tier, Place);
      }
    }

    /// <summary>
    /// ToArray gives the copy its own arrays, so replacing oldUserId never changes the source; null
    /// arrays stay null.
    /// </summary>
    public ResultData(ResultData other, int oldUserId, int newUserId)
    {
      this.Age = other.Age;
      if (other.TopPlacers != null) {
        this.TopPlacers = other.TopPlacers.ToArray();
        for (int i = 0; i < this.TopPlacers.Length; i++) {
          if (this.TopPlacers[i] == oldUserId) {
            this.TopPlacers[i] = newUserId;
          }
        }
      }
      if (other.TopScores != null) {
        this.TopScores = other.TopScores.ToArray();
      }
      this.NumTop = other.NumTop;
      this.Place = other.Place;
      this.Tier = other.Tier;
      this.UserScore = other.UserScore;
      this.Reward = other.Reward;
      this.DidLocalUserPlace = other.DidLocalUserPlace;
    }
  }

  [Serializable]
  public class PlayerData
  {
    public int userId = -1;
    public string facebookId = string.Empty;
  }

  public int id;
  public string name = string.Empty;
  public int score;
  public List<ResultData> results = new List<ResultData>();
  public string powerups = string.Empty;
  public int age;
  public bool isSynced = true;
  public int creatorId = -1;
  public DateTime createdDate = DateTime.UtcNow;
  public List<PlayerData> players = new List<PlayerData>();
  public int? lastWinner;
  /// <summary>
  /// Set once table details have been copied in, or forced for negative ids. CacheTableData() does
  /// nothing while this is true.
  /// </summary>
  public bool hasValidTableData = false;
  /// <summary>
  /// Counts results in a row where the local user placed. Only RecordResults changes it, and a
  /// non-placing result resets it to 0.
  /// </summary>
  public int consecutiveSPWins = 0;

  public TableHistory() { }

  public TableHistory(PokerTableResponse table)
  {
    CacheTableData(table);
  }

  /// <summary>
  /// consecutiveSPWins is not copied, so the copy starts at 0.
  /// </summary>
  public TableHistory(TableHistory other, int oldUserId, int newUserId)
  {
    this.id = other.id;
    this.name = other.name;
    this.score = other.score;
    this.powerups = other.powerups;
    this.age = other.age;
    this.isSynced = other.isSynced;
    this.creatorId = other.creatorId;
    this.createdDate = other.createdDate;
    this.lastWinner = other.lastWinner;
    this.hasValidTableData = other.hasValidTableData;

    for (int i = 0; i < other.players.Count; i++) {
      this.players.Add(new PlayerData { facebookId = other.players[i].facebookId, userId = other.players[i].userId });
    }
    for (int i = 0; i < other.results.Count; i++) {
      this.results.Add(new ResultData(other.results[i], oldUserId, newUserId));
    }
  }

  /// <summary>
  /// topPlacers and scores must hold at least numTop entries, because the debug loop below reads
  /// that many.
  /// </summary>
  public void RecordResults(int recordAge, int tier, int place, int numTop, int[] topPlacers, int[] scores, int userScore)
  {
    CacheTableData();

    // If this age is already recorded, the call returns before the streak or the popup is touched.
    for (int i = 0; i < results.Count; i++) {
      if (results[i].Age == recordAge)
        return;
    }

    // Inserting at index 0 keeps the newest age first, and the lines below read that entry.
    results.Insert(0, new ResultData(recordAge, tier, place, numTop, topPlacers, scores, userScore));
    if (results[0].DidLocalUserPlace) {
      consecutiveSPWins++;
      TableStatusPopup.RegisterWin(id, results[0].Tier, results[0].Place, results[0].TopPlacers, results[0].TopScores, userScore);
    } else {
      consecutiveSPWins = 0;
      TableStatusPopup.RegisterLoss(id, results[0].Tier, results[0].Place, results[0].TopPlacers, results[0].TopScores, userScore);
    }

    string debugStr = "TableHistory::RecordResults - Table " + id + ", Age - " + recordAge + ":";
    for (int i = 0; i < numTop; i++)
      debugStr += " (ID" + topPlacers[i] + ", SC" + scores[i] + ")";
    Debug.Log(debugStr);
  }

  public void RecordServerHistory(int recordAge, int tier, int place, int score)
  {
    CacheTableData();

    for (int i = 0; i < results.Count; i++) {
      if (results[i].Age == recordAge)
        return;
    }

    // Unlike RecordResults, this leaves consecutiveSPWins alone and makes no popup call.
    results.Insert(0, new ResultData(recordAge, tier, place));
  }

  private void CacheTableData()
  {
    if (!hasValidTableData) {
      if (TableManager.IsTableLoaded(id)) {
        CacheTableData(TableManager.GetTableByID(id));
      } else {
        // A negative id is treated as a single-player table that TableManager won't load, so the
        // flag is forced here and no handler is added.
        if (id < 0) {
          Debug.Log("TableHistory::CacheTableData - Had to force valid data tag onto single player table.");
          hasValidTableData = true;
        } else {
          // Removing before adding keeps at most one subscription, even when this runs many times
          // before tables arrive.
          TableManager.UpdateUserTablesSuccess -= TableLoadedHandler;
          TableManager.UpdateUserTablesSuccess += TableLoadedHandler;
        }
      }
    }
  }

  /// <summary>
  /// Overwrites the cached fields and appends the table's users to players.
  /// </summary>
  private void CacheTableData(PokerTableResponse table)
  {
    id = table.TableId;
    name = table.Name;
    age = table.Age;
    creatorId = table.CreatorUserId;
    createdDate = table.CreatedDate;
    lastWinner = table.lastWinner;
    hasValidTableData = true;

    foreach (var u in table.Users) {
      players.Add(new PlayerData { facebookId = u.FacebookId, userId = u.UserId });
    }
  }

  private void TableLoadedHandler()
  {
    // The handler unsubscribes first, so it runs once per registration. If the table is still
    // missing, it stays uncached until the next CacheTableData() call registers again.
    TableManager.UpdateUserTablesSuccess -= TableLoadedHandler;
    if (TableManager.IsTableLoaded(id)) {
      CacheTableData(TableManager.GetTableByID(id));
    }
  }

  public PokerTableResponse CreateTableFromHistory(DateTime resetDate, List<PokerTableUserResponse> users)
  {
    // This raises the stored age to the largest recorded age. For example, with age 5 and results
    // at ages 7 and 6, age becomes 7 and the new table gets Age 8.
    for (int i = 0; i < results.Count; i++) {
      if (results[i].Age > age)
        age = results[i].Age;
    }

    var table = new PokerTableResponse { Name = name, TableId = id, Age = age + 1, CreatedDate = createdDate, CreatorUserId = creatorId, ResetDate = resetDate, Users = users, lastWinner = lastWinner };
    for (int i = 0; i < results.Count; i++) {
      // Only results with top placers count, and TopPlacers[0] is taken as the winner.
      // Server-history results have NumTop 0, so they add no wins.
      if (results[i].NumTop <= 0)
        continue;

      foreach (var u in table.Users) {
        if (results[i].TopPlacers[0] == u.UserId) {
          u.NumWins++;
          break;
        }
      }
    }
    return table;
  }
}
