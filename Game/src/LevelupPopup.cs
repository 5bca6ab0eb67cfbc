/*
 * Shows a single level-up popup. Activate cancels any earlier showing, stores a callback and
 * starts a coroutine. The coroutine waits until the gameplay screen is left, shows the dark input
 * blocker, plays a sound and fireworks, and tweens the popup in. It then waits for the Done button
 * and tweens the popup out. Deactivate fires the callback once, removes the blocker, stops
 * coroutines and hides the popup. The share button posts to Facebook, asking the player to log in
 * first if Facebook is not initialized.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class LevelUpPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject root = null;

    [SerializeField]
    private TweenPosition tween = null;

    [SerializeField]
    private UILabel UnlockEarnedName = null;

    [SerializeField]
    private UISprite UnlockEarnedSprite = null;

    [SerializeField]
    private UIButton ShareButton = null;

    [SerializeField] 
    private Animation[] Fireworks;

    [SerializeField] 
    private GameObject[] Explosions;
    
    [SerializeField]
    private DarkInputBlocker secondaryInputBlocker;
    
    [SerializeField]
    private GameObject shareButton;
    
    /// <summary>
    /// Index into Fireworks of the firework currently shown.
    /// </summary>
    private int counter = 0;

    /// <summary>
    /// Activate and IsActive both work through this reference, so the popup must exist in the scene
    /// before either is used.
    /// </summary>
    private static LevelUpPopup instance;
    
    private void Awake()
    {
        if(instance != null)
        {
            Debug.LogError("LevelUpPopup::Awake - More than one instance of the Level Up Pop Up in the heirarchy.");
        }
        
        instance = this;
    }
    
    public static void Activate(Action callback = null)
    {
        // Deactivating first stops any earlier coroutine and fires the earlier callback before it
        // is replaced.
        instance.Deactivate();
        instance.callback = callback;
        instance.StartCoroutine( instance.UpdateCoroutine(UserData.PlayerLevel) );
    }
    
    public static bool IsActive
    {
        get { return instance.root.activeSelf; }
    }
    
    private IEnumerator UpdateCoroutine(int level)
    {
        // The popup never appears over gameplay. It waits, frame by frame, until another screen is
        // current.
        while(ScreenManager.CurrentScreen == GameScreenType.Gameplay)
        {
            yield return null;
        }
        
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, true);
        
        // Cleared so that a click from an earlier showing cannot skip the wait below.
        doneButtonClicked = false;
        
        GameManager.SoundManager.PlaySound("LevelUpPopup");

        root.gameObject.SetActive(true);

        StartAnimationsAndFireworks();
        
        //Start Tweener stuff to show the it.
        tween.Play(true);
        
        //Wait for the animations to finish
        while(tween.enabled)
            yield return null;
        
        //Wait for player to hit the Done button
        while(!doneButtonClicked)
            yield return null;
        
        //Start Tweener stuff to hide it.
        tween.Play(false);
        
        //Wait for the animations to finish
        while(tween.enabled)
            yield return null;
        
        //Finally, disable everything under it.
        Deactivate();
    }

    private void StartAnimationsAndFireworks()
    {
        counter = 0;
        // Only the first firework starts here. StartNextExplosion moves the chain along from
        // there.
        Fireworks[0].gameObject.SetActive(true);
        GameManager.SoundManager.PlaySound("LevelUpFireworks");
    }
    
    private void Deactivate()
    {
        // The field is cleared before the call, so the callback fires at most once per activation
        // even if Deactivate runs again.
        Action cachedCallback = callback;
        callback = null;
        
        if(cachedCallback != null)
        {
            cachedCallback();
        }
        
        UIManager.ToggleUIElement(UIElement.InputBlockerDark, false);
        
        // When Activate calls this, it cancels a running showing. At the end of UpdateCoroutine,
        // it ends the coroutine itself.
        StopAllCoroutines();
        
        for(int i = 0; i < Explosions.Length; i++)
        {
            Explosions[i].SetActive(false);
        }
        
        root.gameObject.SetActive(false);
    }

    public void StartNextExplosion()
    {
        // Hides the current firework before moving on, so only one is active at a time.
        Fireworks[counter].gameObject.SetActive(false);
        
        counter++;
        
        // After the last firework, the chain wraps to the first and the sound plays again. For
        // example, with 3 fireworks the order is 0, 1, 2, then 0 with sound.
        if(counter >= Fireworks.Count())
        {
            counter = 0;
            GameManager.SoundManager.PlaySound("LevelUpFireworks");
        }
        
        Fireworks[counter].gameObject.SetActive(true);
    }
    
    private bool doneButtonClicked;
    public void DoneButtonClicked()
    {
        doneButtonClicked = true;
    }
    
    private Action callback;
    public void ShareButtonClicked()
    {
        if(SocialMediaManager.FacebookHasBeenInitialized)
        {
            PostLevelupMessageToFacebook();
        }
        else
        {
            PromptToLogin();
        }
    }
    
    private void PromptToLogin()
    {
        FacebookLoginPrompt.PromptComplete += LoginPromptComplete;
        
        ReferenceManager.Object.FacebookLoginPrompt.Show();
    }
    
    private void LoginPromptComplete(FacebookLoginPrompt.Result result)
    {
        // Unsubscribing at once means each prompt reaches this handler only once.
        FacebookLoginPrompt.PromptComplete -= LoginPromptComplete;
        
        // Any result other than Login ends the share attempt. If the last retrieve switched to a
        // different player, the popup closes through DoneButtonClicked instead of posting.
        if(result == FacebookLoginPrompt.Result.Login)
        {
            if(UserData.DidChangePlayerOnLastRetrieve)
            {
                DoneButtonClicked();
            }
            else
            {
                PostLevelupMessageToFacebook();
            }
        }
    }
    
    private void PostLevelupMessageToFacebook()
    {
        secondaryInputBlocker.Show();
        // The button stays disabled after a successful post, and only the failure handler turns it
        // back on.
        ShareButton.isEnabled = false;
        
        string messageText = string.Format(Localization.Get("374"), ScenarioManager.CurrentScenarioNumber);
        
        SocialMediaManager.PostMessageToFacebook(messageText, SocialMediaManager.FacebookPostType.Levelup, PostMessageToFacebookSuccessHandler, PostMessageToFacebookFailureHandler);
    }
    
    private void PostMessageToFacebookSuccessHandler()
    {
        secondaryInputBlocker.Hide();
        
        AnalyticsManager.LogFacebookShare
        (
            ScreenManager.CurrentScreen,
            UserData.HighScore,
            UserData.PlayerLevel
        );
    }
    
    private void PostMessageToFacebookFailureHandler()
    {
        secondaryInputBlocker.Hide();
        ShareButton.isEnabled = true;
        
        string errorMessage = SocialMediaManager.LastPostingError;
        
        // An error popup appears only when there is an error message to show.
        if(!string.IsNullOrEmpty(errorMessage))
        {
            MessagePopup.Activate(Localization.Get("288"), errorMessage);           
        }
    }
}
