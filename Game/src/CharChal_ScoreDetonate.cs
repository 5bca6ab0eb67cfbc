/*
 * Resets the game score to zero whenever a bomb card detonates and shows a random character popup
 * from BOB up to but not including BOTH, since the integer Random.Range excludes its max.
 */
using UnityEngine;

public class CharChal_ScoreDetonate : Scenario
{
    protected override void SetupGameRules()
    {
        BombCard.BombCardDetonated += OnBombCardDetonate;
        GameplayScreen.InteractiveGameplayEnded += GameEnded;
    }

    void OnBombCardDetonate()
    {
        GameManager.GameScore = 0;
        CharacterPopup.Activate((CharacterPopup.Character)Random.Range((int)CharacterPopup.Character.BOB, (int)CharacterPopup.Character.BOTH));
    }

    protected override void DeinitializeScenario()
    {
        BombCard.BombCardDetonated -= OnBombCardDetonate;
        GameplayScreen.InteractiveGameplayEnded -= GameEnded;
    }

    void GameEnded()
    {
        BombCard.BombCardDetonated -= OnBombCardDetonate;
        GameplayScreen.InteractiveGameplayEnded -= GameEnded;
    }
}
