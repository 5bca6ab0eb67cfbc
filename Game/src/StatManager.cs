/*
 * Keeps static per-game statistics: counts per match type, wild and special-card use, pickup
 * counts and flags for timed effects. AddMatches and AddSpecialCard update the tallies as play
 * happens, and ClearStats resets them. StatsChanged is raised only by the NumOfSwaps setter and by
 * AddMatches. It goes through a guard that raises the event again, rather than nesting, when a
 * handler changes stats during the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class StatManager
{
    /// <summary>
    /// Holds an entry for every MatchType from the static constructor, so the increments in
    /// AddMatches never miss a key.
    /// </summary>
    public static readonly Dictionary<MatchType, int> MatchStats;

    public static int WildsUsed { get; set; }
    public static int SpecialCardsUsed { get; set; }

    public static int HotHandsCleared { get; set; }

    public static int LockCardsUsed { get; set; }
    public static int BatteryPickupsUsed { get; set; }
    public static int ClockPickupsUsed { get; set; }
    public static int ChipPickupsUsed { get; set; }
    public static int BombPickupsUsed { get; set; }
    public static int KeyPickupsUsed { get; set; }
    public static int BrickPickupsUsed { get; set; }

    /// <summary>
    /// Only this stat raises StatsChanged on assignment; the others are plain auto-properties.
    /// </summary>
    public static int NumOfSwaps
    {
        get { return _NumOfSwaps; }
        set
        {
            _NumOfSwaps = value;
            OnStatsChanged();
        }
    }

    public static int NumOfClears { get; set; }
    public static int NumOfPowerupsUsed { get; set; }
    public static int DeucesWildUsed { get; set; }

    public static int NumOfHandsClearedDuringAutoMatchClear { get; set; }
    /// <summary>
    /// While set, AddMatches also counts each match toward NumOfHandsClearedDuringAutoMatchClear;
    /// CardgasmActive works the same way for its counter.
    /// </summary>
    public static bool AutoMatchClearActive { get; set; }

    public static int NumOfCardsClearedDuringSuitDestroyer { get; set; }

    public static bool CardgasmActive { get; set; }
    public static int NumOfCardsClearedDuringCardgasm { get; set; }

    public static int ChipsEarnedInGame { get; set; }

    private static int _NumOfSwaps;
    private static bool isFiring;
    private static bool isDirty;
    public static event Action StatsChanged;
    
    static StatManager()
    {
        MatchStats = new Dictionary<MatchType, int>();
        isFiring = false;
        isDirty = false;
        foreach (MatchType type in Enum.GetValues(typeof (MatchType)))
        {
            MatchStats.Add(type, 0);
        }
    }

    /// <summary>
    /// NumOfPowerupsUsed restarts from PowerupManager.PowerupInventoryCount rather than from 0.
    /// </summary>
    public static void ClearStats()
    {
        foreach (MatchType type in Enum.GetValues(typeof (MatchType)))
        {
            MatchStats[type] = 0;
        }
        WildsUsed = 0;
        NumOfPowerupsUsed = PowerupManager.PowerupInventoryCount;
        HotHandsCleared = 0;
        LockCardsUsed = 0;
        // Writes the backing field, so a reset does not raise StatsChanged.
        _NumOfSwaps = 0;
        NumOfClears = 0;
        DeucesWildUsed = 0;
        NumOfHandsClearedDuringAutoMatchClear = 0;
        AutoMatchClearActive = false;
        NumOfCardsClearedDuringSuitDestroyer = 0;
        CardgasmActive = false;
        NumOfCardsClearedDuringCardgasm = 0;
        SpecialCardsUsed = 0;
        ChipPickupsUsed = 0;
        BatteryPickupsUsed = 0;
        ClockPickupsUsed = 0;
		BombPickupsUsed = 0;
        KeyPickupsUsed = 0;
        BrickPickupsUsed = 0;
        ChipsEarnedInGame = 0;
    }

    /// <summary>
    /// Each match adds one to its own type. A RoyalFlush also counts as StraightFlush, FiveKind and
    /// HandOfGod, and a StraightFlush also counts as FiveKind. Example: one RoyalFlush raises those
    /// four counts by one each.
    /// </summary>
    public static void AddMatches(IEnumerable<MatchBase> matches)
    {
        foreach (MatchBase match in matches)
        {
            ++MatchStats[match.Type];
            // Counts the matched cards that are WildCard instances.
            WildsUsed += match.MatchedCards.Count(card => card is WildCard);

            if (match.Type == MatchType.RoyalFlush)
            {
                ++MatchStats[MatchType.FiveKind];
                ++MatchStats[MatchType.HandOfGod];
                ++MatchStats[MatchType.StraightFlush];
            }
            else if (match.Type == MatchType.StraightFlush)
            {
                ++MatchStats[MatchType.FiveKind];
            }

            if (AutoMatchClearActive)
            {
                ++NumOfHandsClearedDuringAutoMatchClear;
            }

            if (CardgasmActive)
            {
                ++NumOfCardsClearedDuringCardgasm;
            }
        }

        // Runs once per call, however many matches were passed, including none.
        ++NumOfClears;
        OnStatsChanged();
    }

    /// <summary>
    /// Values 40 to 46 pick a pickup or card counter; any other value only adds to
    /// SpecialCardsUsed. No StatsChanged is raised here.
    /// </summary>
    public static void AddSpecialCard(Card specialCard)
    {
        switch (specialCard.CardValue)
        {
            case 40://"Battery":
                ++BatteryPickupsUsed;
                break;
            case 41://"Clock":
                ++ClockPickupsUsed;
                break;
            case 42://"Chip":
                ++ChipPickupsUsed;
                break;
            case 43://"Lock":
                ++LockCardsUsed;
                break;
			case 44://"Bomb":
                ++BombPickupsUsed;
                break;
            case 45://"Key":
                ++KeyPickupsUsed;
                break;
            case 46://"Brick":
                ++BrickPickupsUsed;
                break;
        }
        ++SpecialCardsUsed;
    }

    /// <summary>
    /// A stat change made inside a StatsChanged handler only sets isDirty. After the handlers
    /// return, the outer loop raises the event again, and it repeats until a pass changes nothing.
    /// Example: a handler that sets NumOfSwaps only on its first call gives two raises in total.
    /// </summary>
    private static void OnStatsChanged()
    {
        if (isFiring)
        {
            isDirty = true;
        }
        else do
        {
            isDirty = false;
            if (StatsChanged != null)
            {
                isFiring = true;
                StatsChanged();
                isFiring = false;
            }
        } while (isDirty);
    }
}
