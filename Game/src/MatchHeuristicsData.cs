using System;

/// <summary>
/// Score, multiplier step and a level value for one poker hand, as listed in
/// ScenarioSettings.GameplaySettings.MatchHeuristicData.
/// </summary>
[Serializable]
public class MatchHeuristicsData
{
    public MatchType Type;
    /// <summary>Base score of the hand, before multipliers.</summary>
    public int PointValue;
    /// <summary>Added to the multiplier meter when the hand clears.</summary>
    public float MeterBonus;
    /// <summary>1 to 10; sets what Clock, Gold and Battery cards give for this hand.</summary>
    public float SpecialCardTier;

    public MatchHeuristicsData()
    {
    }

    public MatchHeuristicsData(MatchType type, int pointValue, float meterBonus, float specialCardTier)
    {
        Type = type;
        PointValue = pointValue;
        MeterBonus = meterBonus;
        SpecialCardTier = specialCardTier;
    }
}
