/*
 * Base for combo detectors. While combos are allowed, it passes each cleared match to
 * CheckForCombo, which subclasses override. TriggerDisplay calls Score before queuing the flyout,
 * so a subclass must work out its award in CheckForCombo before calling it. Initialize and
 * Deinitialize run at the start and end of interactive gameplay, and subclasses use them to reset
 * run state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboWatcher : MonoBehaviour
{
    protected virtual void CheckForCombo(MatchBase match)
    {
        
    }
    
    protected virtual void Initialize()
    {
        
    }
    
    protected virtual void Deinitialize()
    {
        
    }
    
    protected virtual void Score()
    {
        
    }
    
    protected virtual void Reset()
    {
        
    }
    
    protected void TriggerDisplay(MatchBase match, string titleText, string awardText)
    {
        // Score runs first and uses values that CheckForCombo has just stored.
        Score();
        ComboFlyoutText.Display(match, titleText, awardText);
    }
    
    protected void CardsHaveBeenCleared(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        if(matches != null)
        {
            // Both flags are checked again on every clear, not only when the handlers are
            // subscribed.
            if(ScenarioManager.GameplaySettings.Game.AllowCombos && GameManager.AllowCombos)
            {
                foreach(MatchBase match in matches)
                {
                    CheckForCombo(match);
                }
            }
        }
    }
    
    private void OnEnable()
    {
        // If combos are off when the object is enabled, nothing is subscribed, and Initialize and
        // Deinitialize never run until the next enable.
        if(ScenarioManager.GameplaySettings.Game.AllowCombos && GameManager.AllowCombos)
        {
            GameplayScreen.InteractiveGameplayStarted += Initialize;
            GameplayScreen.InteractiveGameplayEnded += Deinitialize;
            GameManager.CardManager.CardsHaveBeenCleared += CardsHaveBeenCleared;
        }
    }
    
    private void OnDisable()
    {
        GameplayScreen.InteractiveGameplayStarted -= Initialize;
        GameplayScreen.InteractiveGameplayEnded -= Deinitialize;

        // Removing a handler that was never added leaves a C# event unchanged, so this is harmless
        // after an enable that subscribed nothing.
        if(GameManager.CardManager != null)
        {
            GameManager.CardManager.CardsHaveBeenCleared -= CardsHaveBeenCleared;
        }
    }
}
