/*
 * Shows a tutorial panel with intro and outro animations, tracks whether it has finished, and
 * keeps a static count of popups that are shown and not yet done. Activate plays the intro, and
 * ButtonPressed or PlayOutro starts the outro. Update then calls Deactivate once the outro stops
 * playing, which hides the object and sets IsDone. The count goes up only when a done popup is
 * activated, and goes down only in Deactivate or OnDestroy on a popup that is not done. Off the
 * gameplay screen, the buy-chips button is hidden while a popup is active.
 */
using UnityEngine;

public class TutorialPopup : MonoBehaviour 
{
    public Animation animator;
    public AnimationClip introAnim;
    public AnimationClip outroAnim;
	public string tutorialAnalytics = string.Empty;
    
    private bool isDone = true;
    public bool IsDone
    {
        get { return isDone; }
        private set { isDone = value; }
    }
    
    private bool isOutroPlaying;

    private static int instancesActive = 0;
    public static bool IsAnInstanceActive { get { return instancesActive > 0; } }
    
	void Awake()
	{
        IsDone = true;
	}

    void OnDestroy()
    {
        if (!IsDone)
        {
            IsDone = true;
            instancesActive--;
        }
    }

    public void Activate()
    {
        if (IsDone)
            instancesActive++;
		// Analytics logs true when the popup is shown and false when its button is pressed.
		if(string.IsNullOrEmpty(tutorialAnalytics) == false)
			AnalyticsManager.LogTutorialPopupReached(tutorialAnalytics, true);
        gameObject.SetActive(true);
        IsDone = false;
        isOutroPlaying = false;
        animator.Play(introAnim.name);
        // when this tutorial comes up on screens other then the gameplay screen, we need to hide the shop button
        if( ScreenManager.CurrentScreen != GameScreenType.Gameplay )
        {
            UIManager.ToggleUIElement(UIElement.BuyChipsButton, false);
        }
    }

    public void PlayOutro()
    {
        isOutroPlaying = true;
        animator.Play(outroAnim.name);
    }

    public void Deactivate()
    {
        if (!IsDone)
        {
            IsDone = true;
            isOutroPlaying = false;
            gameObject.SetActive(false);
            instancesActive--;
            if (ScreenManager.CurrentScreen != GameScreenType.Gameplay)
            {
                UIManager.ToggleUIElement(UIElement.BuyChipsButton, true);
            }
        }
    }
	
	public void ButtonPressed()
	{
        if(string.IsNullOrEmpty(tutorialAnalytics) == false)
			AnalyticsManager.LogTutorialPopupReached(tutorialAnalytics, false);
		PlayOutro();
	}

    void Update()
    {
        if (!IsDone && !animator.isPlaying && isOutroPlaying)
        {
            Deactivate();
        }
    }
}
