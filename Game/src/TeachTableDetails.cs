/*
 * Shows a sequence of table-detail popups with an arrow once other popups have finished, then
 * shuts itself down. InitializeScenario enters WaitUntilReady, whose coroutine moves on to
 * ExplainTableDetails. The explanation coroutine then moves to Disabled, which calls
 * DeinitializeScenario to stop coroutines and hide the arrow and every popup in the sequence.
 */
using UnityEngine;

public class TeachTableDetails : Scenario
{
    private enum States
    {
        WaitUntilReady,
        ExplainTableDetails,
        Disabled
    }

	public ExplainData[] explainTableDetailsPopupSequence;
	public ArrowGraphic arrow;

	
	protected override void InitializeScenario()
    {
        GotoState((int) States.WaitUntilReady);
    }

    protected override void DeinitializeScenario()
    {
		StopAllCoroutines();
		
		arrow.Deactivate();
		for(int e = 0; e < explainTableDetailsPopupSequence.Length; e++)
			explainTableDetailsPopupSequence[e].popup.Deactivate();
    }
	
	protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.WaitUntilReady:
                StartCoroutine(WaitForAllPopupsToFinishCoroutine((int) States.ExplainTableDetails));
                break;
			case States.ExplainTableDetails:
				StartCoroutine(ExplainSequenceCoroutine(explainTableDetailsPopupSequence, arrow, true, (int) States.Disabled));
				break;
			case States.Disabled:
				// Tears the scenario down as soon as the sequence ends.
				DeinitializeScenario();
				break;
            default:
                Debug.LogError("Invalid State: " + newState);
                break;
        }
    }
	
	protected override void SetupGameRules()
    {
        
    }
	
	protected override void EndState(int oldState)
    {
        
    }
}
