/*
 * Fills one UI row from the active challenge at index challengeNumber each time the row is
 * enabled. It sets the description, a colored progress/goal status and a done marker. Rows with no
 * challenge at their index hide all their children. TriggerTransitionIn activates the row,
 * refreshes it and plays the tween forward. TriggerTransitionOut plays the tween backward and
 * deactivates the row once it finishes.
 */
using UnityEngine;

public class ChallengeText : MonoBehaviour
{
    [SerializeField]
    private int challengeNumber = 0;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UILabel status;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private UISprite doneIndicator;
    [SerializeField]
    private Color lockedTint;
    [SerializeField]
    private Color newColor;
    [SerializeField]
    private Color percentColorComplete;
    [SerializeField]
    private Color percentColorIncomplete;

    public UISprite overlay;
    public UITweener tweener;
    
    private void Awake()
    {
        if(tweener != null)
        {
            // Puts the tween at its start pose so the first forward play begins from the
            // beginning.
            tweener.ResetToBeginning();
        }
    }
    
    private void OnEnable()
    {
        // When there are fewer active challenges than rows, the surplus rows take the else branch.
        // For example, with two challenges, row index 2 hides its children.
        if(challengeNumber < ScenarioManager.activeChallenges.Count)
        {
            SetChildrenActive(true);
            
            Challenge target = ScenarioManager.activeChallenges[challengeNumber];
            
            if(description != null)
                description.text = target.Text;
            
            if(status != null)
            {
                status.enabled = true;
                // The status starts in the incomplete color and switches only when the challenge
                // reports Completed.
                status.color = percentColorIncomplete;
                
                if(target.Completed)
                {
                    status.color = percentColorComplete;
                }
                
                // N0 prints whole numbers with the current culture's group separators, for example
                // "1,500/3,000".
                status.text = string.Format("{0:N0}/{1:N0}", target.GetProgress(), target.GetGoalAmount());
            }
                
            
            if(background != null)
                background.color = Color.white;
            
            if(doneIndicator != null)
            {
                doneIndicator.enabled = target.Completed;
            }
        }
        else
        {
            SetChildrenActive(false);
        }
    }
    
    private void OnDisable()
    {
        // Each time the row is disabled, the overlay is turned off.
        if(overlay != null)
            overlay.enabled = false;
    }
    
    public void TriggerTransitionIn()
    {
        gameObject.SetActive(true);
        // SetActive raises no OnEnable when the object is already active, so this explicit call
        // makes sure the labels refresh. When the object was inactive, the refresh runs twice.
        OnEnable();
        tweener.Play(true);
    }
    
    public void TriggerTransitionOut()
    {
        // The true flag registers the handler as one-shot, so a later forward play does not
        // deactivate the row.
        EventDelegate.Add(tweener.onFinished, OnTransitionOutDone, true);
        tweener.Play(false);
    }
    
    private void SetChildrenActive(bool enabled)
    {
        // Enumerating a Transform visits only its direct children.
        foreach(Transform child in transform)
        {
            child.gameObject.SetActive(enabled);
        }
    }
    
    private void OnTransitionOutDone()
    {
        gameObject.SetActive(false);
    }
}
