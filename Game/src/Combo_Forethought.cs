using UnityEngine;

/// <summary>
/// Counts consecutive scoring hands, neither Pair nor None, since the last card swap. From the
/// second hand on it pays awardPoints times one less than the count, so with 100 the second pays
/// 100 and the third 200.
/// </summary>
public class Combo_Forethought : ComboWatcher
{
  public int awardPoints = 100;

  private int comboCount;
  private int points;
    
  protected override void Initialize()
  {
    comboCount = 0;
    
    // Swaps reset the run, and they are listened for only during interactive gameplay.
    GameManager.CardManager.CardsHaveBeenSwapped += CardsHaveBeenSwapped;
  }
  
  protected override void Deinitialize()
  {
    comboCount = 0;
    
    GameManager.CardManager.CardsHaveBeenSwapped -= CardsHaveBeenSwapped;
  }

  private void CardsHaveBeenSwapped(Card a, Card b)
  {
    comboCount = 0;
  }
    
  protected override void CheckForCombo( MatchBase match )
  {
    // Pair and None matches neither extend the run nor reset it.
    if (match.Type == MatchType.Pair || match.Type == MatchType.None)
    {
      return;
    }

    comboCount++;
    
    if (comboCount >= 2)
    {
      points = awardPoints * (comboCount - 1);
      TriggerDisplay(match, "FORETHOUGHT", string.Format(Localization.Get("738"), points));
    }
  }

  protected override void Score()
  {
    GameManager.GameScore += points;
  }
}
