/*
 * Completes after timeToPlayInSeconds of play. Time builds up in Update only while the challenge
 * is active, the gameplay screen is current, gameplay is in its play state and the game is not
 * paused. InitializeInternal restarts the clock from zero.
 */
using UnityEngine;

public class ChallengePlayForXTime : Challenge
{
    public float timeToPlayInSeconds = 60.0f;
    
    private float timePlayed = 0.0f;
    
    private bool isActive = false;
    
    private void Awake()
    {
        Text = string.Format(Localization.Get("736"), timeToPlayInSeconds);
    }
    
    protected override void InitializeInternal()
    {
        isActive = true;
        timePlayed = 0.0f;
    }
    
    protected override void DeinitializeInternal()
    {
        isActive = false;
    }
    
    private void Update()
    {
        if(isActive && ScreenManager.CurrentScreen == GameScreenType.Gameplay && GameplayScreen.IsInGamePlayState && !GameManager.TimeManager.IsGamePaused)
        {
            timePlayed += Time.deltaTime;
            
            if(timePlayed >= timeToPlayInSeconds)
            {
                // Clamping makes progress read exactly the goal rather than the overshoot: 59.98 +
                // 0.033 becomes 60. Clearing isActive stops Update from adding time or calling
                // Complete again.
                timePlayed = timeToPlayInSeconds;
                isActive = false;
                Complete();
            }
        }
    }
    
    public override int GetProgress()
    {
        // Truncates, so 59.9 seconds shows as 59.
        return (int)timePlayed;
    }
    
    public override int GetGoalAmount()
    {
        return (int)timeToPlayInSeconds;
    }
}
