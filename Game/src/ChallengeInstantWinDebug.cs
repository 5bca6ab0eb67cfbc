using UnityEngine;

/// <summary>
/// Debug tool to insta-complete challenges(s)
/// Put this on a NGUI Button on one of the Main Menu screens and set "solveThisChallenge" to the challenge index
/// (i.e. 0,1,2) you'd like to solve on that screen
/// </summary>
public class ChallengeInstantWinDebug : MonoBehaviour
{
    public int solveThisChallenge;
    public bool solveAllChallenges;

    void OnClick()
    {
        // Each CompleteThisChallenge call works only in the editor.
        if (solveAllChallenges)
        {
            foreach (Challenge challenge in ScenarioManager.activeChallenges)
            {
                challenge.CompleteThisChallenge();
            }
        }
        // Runs even after solving all. solveThisChallenge must be a valid index into
        // activeChallenges.
        ScenarioManager.activeChallenges[solveThisChallenge].CompleteThisChallenge();
    }
}
