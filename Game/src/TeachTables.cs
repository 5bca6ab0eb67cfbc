/*
 * Explains tables through a popup sequence shown over a fading screen, choosing one of two
 * sequences by whether the user is an online player. The states run WaitUntilReady, then
 * ExplainTables, then Disabled. Disabled calls DeinitializeScenario, which turns the fader off,
 * hides the arrow and every popup in both sequences, and clears the static isActive flag that
 * InitializeScenario set.
 */
using UnityEngine;

public class TeachTables : Scenario 
{
    private enum States
    {
        WaitUntilReady,
        ExplainTables,
        Disabled
    }
    
    /// <summary>
    /// Static, so it shows whichever instance last initialized or deinitialized.
    /// </summary>
    public static bool isActive = false;

    public ExplainData[] explainSequenceWithFacebook;
    public ExplainData[] explainSequenceWithoutFacebook;
	public ArrowGraphic arrow;
    public GameObject screenFader;
    TweenAlpha faderTween;
    UISprite faderSprite;
    
    void TurnOnFader()
    {
        // The components are looked up on every call and cached in fields, which TurnOffFader
        // depends on.
        faderTween = screenFader.GetComponent<TweenAlpha>();
        faderSprite = screenFader.GetComponent<UISprite>();
        faderSprite.enabled = true;
        faderTween.PlayForward();
    }

    void TurnOffFader()
    {
        // faderSprite stays null until TurnOnFader has run, so deinitializing before ExplainTables
        // leaves the fader alone.
        if (faderSprite != null)
        {
            faderSprite.enabled = false;
        }
    }

	
	protected override void InitializeScenario()
    {
        GotoState((int) States.WaitUntilReady);
        isActive = true;
    }
    
    protected override void DeinitializeScenario()
    {
        TurnOffFader();
		arrow.Deactivate();
		StopAllCoroutines();
		for(int e = 0; e < explainSequenceWithFacebook.Length; e++)
			explainSequenceWithFacebook[e].popup.Deactivate();
        for (int e = 0; e < explainSequenceWithoutFacebook.Length; e++)
			explainSequenceWithoutFacebook[e].popup.Deactivate();
        isActive = false;
	}
	
	protected override void SetupGameRules()
    {
        
    }
	
	protected override void StartState(int newState)
    {
        switch ((States)newState)
        {
            case States.WaitUntilReady:
                StartCoroutine(WaitForAllPopupsToFinishCoroutine((int) States.ExplainTables));
                break;
			case States.ExplainTables:
                TurnOnFader();
                // Online players get explainSequenceWithoutFacebook; everyone else gets
                // explainSequenceWithFacebook.
                if (UserData.IsOnlinePlayer)
                {
                    StartCoroutine(ExplainSequenceCoroutine(explainSequenceWithoutFacebook, arrow, false,
                        (int) States.Disabled));
                }
                else
                {
                    StartCoroutine(ExplainSequenceCoroutine(explainSequenceWithFacebook, arrow, false,
                        (int) States.Disabled));
                }

                break;
			case States.Disabled:
				DeinitializeScenario();
				break;
            default:
                Debug.LogError("Invalid State: " + newState);
                break;
        }
    }
	
	protected override void EndState(int oldState)
    {
        
    }
}
