/*
 * Scenario subclass that adds nothing to the base Scenario behaviour.
 */
using UnityEngine;

public class TeachHandsAsChallenges : Scenario
{

}
