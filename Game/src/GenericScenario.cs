/*
 * Overrides the base scenario's initialize step with an empty method.
 */
using UnityEngine;

public class GenericScenario : Scenario
{
    protected override void InitializeScenario()
    {

    }
}
