/*
 * Adds no behaviour: its only override, InitializeScenario, is empty.
 */
using UnityEngine;

public class CharChal_PairsScoreZero : Scenario
{
    #region Base Class Overrides
    protected override void InitializeScenario()
    {}
    #endregion
}
