//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
//  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------

// Declare public types
public enum ADCVideoZoneType
{
    /// <summary>
    /// None is zero, so an unset zone type reads as None.
    /// </summary>
    None,
    Interstitial,
    V4VC
}
