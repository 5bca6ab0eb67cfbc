/*
 * Overrides the base scenario's initialize and deinitialize steps with empty methods.
 */
using UnityEngine;

public class ForceUserToHomeScreen : Scenario
{

    protected override void InitializeScenario()
    {
    }

    protected override void DeinitializeScenario()
    {
    }
}
