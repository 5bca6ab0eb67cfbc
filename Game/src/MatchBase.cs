/*
 * Base for a detected match of board cards. It scores the match from gameplay heuristics and
 * stacked multipliers, maps that score to a clear intensity, and manages the match's outline and
 * flame effect. Subclasses call AddOutline and RegisterForEvents. AddOutline must run first, since
 * the handlers read outline. Card move events then keep the outline visible only while no matched
 * card moves and the match isn't hidden, and hot hand events keep the flames on only while the
 * outline shows and the running hot hand counts as this match. Cleanup unhooks the events,
 * releases the outline and turns the effect off.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MatchBase
{
    public bool IsHotHand;
    private bool isHidden;

    protected GameObject outline;
    protected MatchOutline outlineBehavior;
    
    private bool IsHotHandEffectEnabled;

    /// <summary>
    /// Number of matched cards currently moving; the outline is shown only while this is zero.
    /// </summary>
    private int cardsMoving;

    public MatchType Type { get; protected set; }
    public List<Card> MatchedCards { get; protected set; }

    private static Dictionary<int, CardClearIntensityTypes> scoreToIntensityMap;
    private int finalClearedScore; // used by drop chains

    public CardClearIntensityTypes Intensity { get; private set; }

    public bool IsVertical
    {
        // Needs at least two cards and compares only the first two.
        get { return MatchedCards[0].Position.x == MatchedCards[1].Position.x; }
    }

    public bool IsHidden
    {
        get { return isHidden; }
    }

    public float SpecialCardTier
    {
        get
        {
            MatchHeuristicsData heuristics = ScenarioManager.GameplaySettings.GetMatchData(Type);
            // Yields 0 when the gameplay settings have no data for this match type.
            return (heuristics != null ? heuristics.SpecialCardTier : 0);
        }
    }

    public int FinalClearedScore
    {
        get { return finalClearedScore; }
        private set
        {
            finalClearedScore = value;

            // Picks the first key, in enumeration order, that the score does not exceed. With the
            // keys enumerated in the order they were added, a score of 400 gives Medium and 1200
            // gives VeryHigh.
            foreach (int score in scoreToIntensityMap.Keys)
            {
                if (finalClearedScore <= score)
                {
                    Intensity = scoreToIntensityMap[score];
                    break;
                }
            }
        }
    }

    static MatchBase()
    {
        scoreToIntensityMap = new Dictionary<int, CardClearIntensityTypes>();

        // NOTE: keys are defined as what's considered on the "low end" of medium, high, very high
        // key values encompass (last key, current key]
        scoreToIntensityMap.Add(100, CardClearIntensityTypes.Low);
        scoreToIntensityMap.Add(500, CardClearIntensityTypes.Medium);
        scoreToIntensityMap.Add(1000, CardClearIntensityTypes.High);
        scoreToIntensityMap.Add(int.MaxValue, CardClearIntensityTypes.VeryHigh);
    }

    /// <summary>
    /// Lists the other types each match type also counts as, so a RoyalFlush satisfies Is for
    /// Straight, Flush and StraightFlush. Every MatchType used as Type needs a key here, or the
    /// lookup in Is throws.
    /// </summary>
    private Dictionary<MatchType, MatchType[]> countsAs = new Dictionary<MatchType, MatchType[]>()
    {
        { MatchType.None, new MatchType[] {} },
        { MatchType.Pair, new MatchType[] {} },
        { MatchType.TwoPair, new MatchType[] {} },
        { MatchType.ThreeOfAKind, new MatchType[] {} },
        { MatchType.FourOfAKind, new MatchType[] {} },
        { MatchType.FiveOfAKind, new MatchType[] {} },
        { MatchType.Flush, new MatchType[] {} },
        { MatchType.Straight, new MatchType[] {} },
        { MatchType.FullHouse, new MatchType[] {} },
        { MatchType.StraightFlush, new MatchType[] { MatchType.Straight, MatchType.Flush } },
        { MatchType.RoyalFlush, new MatchType[] { MatchType.Straight, MatchType.Flush, MatchType.StraightFlush } }
    };

    public bool Is(MatchType otherType)
    {
        if (Type == otherType)
        {
            return true;
        }

        for (int i = 0; i < countsAs[Type].Length; i++)
        {
            if (countsAs[Type][i] == otherType)
            {
                return true;
            }
        }

        return false;
    }

    public void Cleanup()
    {
        if (outline != null)
        {
            // Events are unhooked only while an outline is held.
            UnregisterForEvents();
            MatchOutlineManager.ReleaseOutline(outline, this);
            outline = null;
            outlineBehavior = null;
        }
        if (IsHotHandEffectEnabled)
        {
            IsHotHandEffectEnabled = false;
            SetHotHandEffect(IsHotHandEffectEnabled);
        }
        IsHotHand = false;
    }

    public int CalculateScore()
    {
        MatchHeuristicsData heuristics = ScenarioManager.GameplaySettings.GetMatchData(Type);
        if (heuristics == null)
        {
            return 0;
        }

        float score = heuristics.PointValue;
                
        // accumulate multipliers
        int multiplier = GameManager.MultiplierManager.Multiplier;

        if (GameManager.ScoreMultiplier > 1f)
        {
            // The integer part of the score multiplier is added, and only when it is above 1.
            multiplier += ((int)GameManager.ScoreMultiplier);
        }

        // The hot hand bonus applies only while a hot hand runs and this match counts as its hand.
        if (Is(HotHand.ActiveHand) && HotHand.IsActive)
        {
            multiplier += HotHand.Multiplier;
        }

        for (int i = 0; i < MatchedCards.Count; i++)
        {
            // Card multipliers of 1 or less add nothing.
            if (MatchedCards[i].Multiplier > 1)
            {
                multiplier += MatchedCards[i].Multiplier;
            }
        }

        // Example: a PointValue of 50 and a manager multiplier of 1, plus 2 from a ScoreMultiplier
        // of 2.5, 2 from a matching hot hand with Multiplier 2, and 3 from one card with
        // Multiplier 3, gives 50 * 8 = 400.
        score *= multiplier;
        FinalClearedScore = (int)score;
        return FinalClearedScore;
    }

    public void SetHidden(bool isHidden)
    {
        this.isHidden = isHidden;

        // outline must already exist, so AddOutline has to run before this.
        bool wasActive = outline.activeSelf;
        bool shouldBeActive = !isHidden && cardsMoving == 0;
        // The outline is toggled and the flame effect re-evaluated only when visibility changes; a
        // visible outline always has its thickness refreshed from the score.
        if (shouldBeActive != wasActive)
        {
            outline.SetActive(shouldBeActive);
            UpdateHotHandEffect();
        }

        if (shouldBeActive)
        {
            UpdateOutlineProperties();
        }
    }

    public void UpdateOutlineProperties()
    {
        MatchOutlineManager.ResetThicknessFromScore(outlineBehavior, this);
    }

    public int CardsInCommon(MatchBase otherMatch)
    {
        int count = 0;
        // Matches with different orientations report zero. Otherwise each pair of cards at the
        // same position counts once, so two horizontal matches overlapping at two positions return
        // 2.
        if (IsVertical == otherMatch.IsVertical)
        {
            for (int i = 0; i < MatchedCards.Count; i++)
            {
                for (int j = 0; j < otherMatch.MatchedCards.Count; j++)
                {
                    if (MatchedCards[i].Position == otherMatch.MatchedCards[j].Position)
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    protected void AddOutline()
    {
        outline = MatchOutlineManager.CreateNewOutline(this);
        outlineBehavior = outline.GetComponent<MatchOutline>();

        UpdateHotHandEffect();
        // Sets FinalClearedScore, and through it Intensity, as soon as the outline exists.
        CalculateScore();

        isHidden = false;
    }

    protected void RegisterForEvents()
    {
        // Seeds the counter with cards that are already moving, since their move-start events have
        // already fired.
        cardsMoving = 0;

        for (int i = 0; i < MatchedCards.Count; i++)
        {
            if (MatchedCards[i].IsMoving)
            {
                cardsMoving++;
            }

            MatchedCards[i].MoveStateChanged += MoveStateChangedHandler;
        }
        
        HotHand.HotHandStarted += HotHandStateChanged;
        HotHand.HotHandEnded += HotHandStateChanged;
    }
    
    protected void UnregisterForEvents()
    {
        for (int i = 0; i < MatchedCards.Count; i++)
        {
            MatchedCards[i].MoveStateChanged -= MoveStateChangedHandler;
        }
        
        HotHand.HotHandStarted -= HotHandStateChanged;
        HotHand.HotHandEnded -= HotHandStateChanged;
    }

    private void SetHotHandEffect(bool enabled)
    {
        for (int i = 0; i < MatchedCards.Count; i++)
        {
            MatchedCards[i].EnableVisualEffect(CardVFX.Flame, enabled);
        }
    }
    
    private void UpdateHotHandEffect()
    {
        bool wasEnabled = IsHotHandEffectEnabled;
        // Flames show only while the outline exists and is active and the running hot hand counts
        // as this match.
        bool shouldBeEnabled = outline != null
            && outline.activeSelf
            && HotHand.IsActive
            && Is(HotHand.ActiveHand);

        if (shouldBeEnabled != wasEnabled)
        {
            IsHotHandEffectEnabled = shouldBeEnabled;
            SetHotHandEffect(IsHotHandEffectEnabled);
        }

        CalculateScore();
    }

    public void MoveStateChangedHandler(bool isMoving)
    {
        // A start event adds one and a stop event subtracts one; the outline reappears when the
        // count returns to zero and the match isn't hidden.
        cardsMoving += isMoving ? 1 : -1;

        bool wasActive = outline.activeSelf;
        bool shouldBeActive = (cardsMoving == 0 && !isHidden);
        if (shouldBeActive != wasActive)
        {
            outline.SetActive(shouldBeActive);
            UpdateHotHandEffect();
        }
    }
    
    private void HotHandStateChanged()
    {
        CalculateScore();
        UpdateHotHandEffect();
    }
}
