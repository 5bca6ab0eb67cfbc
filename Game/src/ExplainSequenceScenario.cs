/*
 * Runs an explanation sequence only for players who have not passed the current level, driven by
 * the Scenario state machine. SetupGameRules enters Explain or Disabled. Entering Explain starts
 * ExplainSequenceCoroutine with the configured popups and arrow, and leaving it deactivates every
 * popup and the arrow. Disabled has no start or end work. Deinitializing stops coroutines and
 * hides the same objects.
 */
using UnityEngine;

public class ExplainSequenceScenario : Scenario
{

    public enum States
    {
        Explain,
        Disabled,
    }

    public Scenario.ExplainData[] explainSequence;
    public ArrowGraphic arrow;

    protected override void DeinitializeScenario()
    {
        StopAllCoroutines();

        for(int i = 0; i < explainSequence.Length; ++i)
        {
            explainSequence[i].popup.Deactivate();
        }

        // The arrow is optional; a null reference is skipped.
        if(arrow != null)
        {
            arrow.Deactivate();
        }
    }

    protected override void SetupGameRules()
    {
        if(UserData.HasUserPassedCurrentLevel())
            GotoState((int)States.Disabled);
        else
            GotoState((int)States.Explain);
    }

    protected override void StartState(int newState)
    {
        switch(newState)
        {
        case (int)States.Explain:
            StartCoroutine(ExplainSequenceCoroutine(explainSequence, arrow, false, 1));
            break;
        }
    }

    protected override void EndState(int oldState)
    {
        switch(oldState)
        {
        case (int)States.Explain:
            for(int i = 0; i < explainSequence.Length; ++i)
            {
                explainSequence[i].popup.Deactivate();
            }
            
            if(arrow != null)
            {
                arrow.Deactivate();
            }
            break;
        }
    }

}
