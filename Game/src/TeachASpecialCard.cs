/*
 * Tutorial scenario for a player who has not yet passed the current level: it explains the card at
 * grid position (cardX, cardY) with the first popup, then moves to Disabled. A player who has
 * passed the level goes straight to Disabled.
 */
using UnityEngine;

public class TeachASpecialCard : Scenario
{
    private enum States
    {
        Explain,
        Disabled,
    }

    public TutorialPopup[] explainCardPopups;
    public int cardX = 1;
    public int cardY = 2;

    protected override void DeinitializeScenario()
    {
        this.StopAllCoroutines();

        for (int i = 0; i < this.explainCardPopups.Length; ++i)
        {
            this.explainCardPopups[i].Deactivate();
        }
    }

    protected override void SetupGameRules()
    {
        if (UserData.HasUserPassedCurrentLevel())
        {
            this.GotoState((int)States.Disabled);
        }
        else
        {
            this.GotoState((int)States.Explain);
        }
    }

    protected override void EndGameRules()
    {
        this.GotoState((int)States.Disabled);
    }

    protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.Explain:
                // Only explainCardPopups[0] is used, so the array needs at least one entry, while
                // DeinitializeScenario deactivates all of them.
                this.StartCoroutine(ExplainCardCoroutine(this.explainCardPopups[0], this.cardX, this.cardY, (int)States.Disabled));
                break;

            case States.Disabled:
                break;

            default:
                Debug.LogError("Invalid State: " + newState);
                break;
        }
    }
}
