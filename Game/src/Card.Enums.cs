// Declare public types
public enum CardClearIntensityTypes
{
    Low,
    Medium,
    High,
    VeryHigh,
    HOTHAND
}

public enum CardClearSwipeDirections
{
    Up,
    Down,
    Left,
    Right
}

public enum CardClearTypes
{
    Swipe,
    Fall,
    Explode,
    Shrink,
    ExpandAndFade,
    FrontAndCenter,

    /// <summary>
    /// Num equals six, the count of real clear types before it, so it can serve as an exclusive
    /// upper bound when looping over or picking a type.
    /// </summary>
    Num
}

public enum CardFlags
{
    /// <summary>
    /// Each value is a single bit, so one card can carry several flags at once: combine them with |
    /// and test them with &amp;.
    /// </summary>
    Unmovable = 0x0001,
    Unclearable = 0x0002,
    ConsiderWild = 0x0004,
    FallingIntoPlace = 0x0008,
    BeingDealt = 0x0010,
    MakeDropSound = 0x0020,

    ScenarioDisabled = 0x0040,

    Static = 0x0080,

    /// <summary>
    /// Outside the low seven bits, like Static, so RemoveFromBoard keeps it.
    /// </summary>
    IgnoreSolver = 0x0100,

    /// <summary>
    /// The mask covers the seven lowest bits, 0x0001 through 0x0040, and leaves Static and
    /// IgnoreSolver outside it.
    /// </summary>
    TemporaryMask = Unmovable | Unclearable | ConsiderWild | FallingIntoPlace | BeingDealt | MakeDropSound | ScenarioDisabled
}

public enum CardType
{
    None,
    Club,
    Heart,
    Diamond,
    Spade,
    WildCard,
    SpecialCard,
	PowerupCard
}

public enum CardVFX
{
    Flame,
	
}
