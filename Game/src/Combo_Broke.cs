/*
 * Pays comboValue times the run length when consecutive cleared matches repeat the same non-Pair
 * type.
 */
using UnityEngine;

public class Combo_Broke : ComboWatcher 
{
    public int comboValue;
    private int comboLength;
	
    private MatchType previousMatch = MatchType.None;
    
    private int score;
	
    protected override void Initialize()
    {
        comboLength = 0;
        previousMatch = MatchType.None;
    }
    
    protected override void CheckForCombo(MatchBase match)
    {
        // A Pair scores nothing and becomes the previous type, so the next non-Pair match resets
        // the run.
        if(match.Type == MatchType.Pair)
        {
            previousMatch = MatchType.Pair;
            return;
        }
        else if(previousMatch == match.Type)
        {
            comboLength++;            
        }
        else
        {
            comboLength = 0;
        }
        
        if(comboLength > 0)
        {
            // For example, with comboValue 50, three Flushes in a row pay 50 on the second and 100
            // on the third. The value is stored for Score to add.
            score = comboValue * comboLength;
        
            TriggerDisplay(match, "ENCORE", string.Format(Localization.Get("738"), score));
        }
		
        previousMatch = match.Type;        
    }
    
    protected override void Score()
    {
        GameManager.GameScore += score;
    }
}
