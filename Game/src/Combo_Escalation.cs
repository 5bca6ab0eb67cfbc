/*
 * Scores runs of matches whose hand rank strictly rises, using GetMatchValue's order from TwoPair
 * (2) to FiveOfAKind (10). Each step up pays awardPoints times the current run count. Initialize
 * and Deinitialize clear the run.
 */
using UnityEngine;

public class Combo_Escalation : ComboWatcher
{
  public int awardPoints = 100;

  private int lastMatchValue;
  private int comboCount;
  private int points;
    
  protected override void Initialize()
  {
    lastMatchValue = -1;
    comboCount = 0;
  }
  
  protected override void Deinitialize()
  {
    lastMatchValue = -1;
    comboCount = 0;
  }
  
  private int GetMatchValue( MatchType type )
  {
    switch(type)
    {
      case MatchType.TwoPair: 
        return 2;
      
      case MatchType.ThreeOfAKind:
        return 3;
      
      case MatchType.Straight:
        return 4;
      
      case MatchType.Flush:
        return 5;
      
      case MatchType.FullHouse:
        return 6;
      
      case MatchType.FourOfAKind:
        return 7;
      
      case MatchType.StraightFlush:
        return 8;
      
      case MatchType.RoyalFlush:
        return 9;
      
      case MatchType.FiveOfAKind:
        return 10;
    }
    
    // Pair, None and any other unlisted type rank -1. They can neither extend a run nor start one.
    return -1;
  }
    
  protected override void CheckForCombo( MatchBase match )
  {
    int currMatchValue = GetMatchValue(match.Type);

    // lastMatchValue must be positive, so the first ranked match after a reset only sets the
    // baseline. For example, with 100 points, TwoPair then Flush pays 100, and a following
    // FullHouse pays 200.
    if ( currMatchValue > 0 && currMatchValue > lastMatchValue && lastMatchValue > 0 )
    {
      comboCount++;
      points = awardPoints * comboCount;
      TriggerDisplay(match, "ESCALATION", string.Format(Localization.Get("738"), points));
    }
    else
    {
      // Any match that does not rise clears the count. It still becomes the new baseline below, so
      // FullHouse, Straight, Flush pays 100 on the Flush.
      comboCount = 0;
    }

    //Update last match value
    lastMatchValue = currMatchValue;
  }

  protected override void Score()
  {
    GameManager.GameScore += points;
  }
}
