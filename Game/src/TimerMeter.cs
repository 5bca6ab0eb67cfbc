/*
 * Each frame, fills the meter sprites from moves used in move mode, or from the time manager's
 * percentage and colour otherwise.
 */
using UnityEngine;

public class TimerMeter : MonoBehaviour {

    public UISprite[] meterSprites;

    private void Update() {
        if (ScenarioManager.GameplaySettings.MoveMode.enabled) {
            // Example: 20 moves with 15 left gives 0.25, so the meter is a quarter full and a
            // quarter of the way from blue to red.
            float fillAmount = 1 - ((float)GameManager.MovesRemaining / (float)ScenarioManager.GameplaySettings.MoveMode.numMoves);

            for (int i = 0; i < meterSprites.Length; i++) {
                meterSprites[i].fillAmount = fillAmount;
                meterSprites[i].color = Color.Lerp(Color.blue, Color.red, fillAmount);
            }            
        } else {
            for (int i = 0; i < meterSprites.Length; i++) {
                meterSprites[i].fillAmount = GameManager.TimeManager.TimerMeterPercentage;
                meterSprites[i].color = GameManager.TimeManager.TimerMeterColor;
            }
        }                
    }
}
