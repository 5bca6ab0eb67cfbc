//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum PowerupType : byte
{
    AutoMatchClear,
    BatteryBoost,
    CardgasmExtender,
    ClockCraze,
    DeucesWild,
    HotSuit,
    MultiplierDoubler,
    PowerMeterFreeze,
    PureMultiplier,
    RapidFire,
    HotterHand,
    ReverseScoring,
    SuitDestroyer,
    TimeFreeze,
    WildParty,
	KeyBoost,
    /// <summary>
    /// Num stays last and equals the powerup count, 16; byte backing allows 256 values.
    /// </summary>
    Num
}
