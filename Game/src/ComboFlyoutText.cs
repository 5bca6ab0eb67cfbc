/*
 * Shows combo titles and awards on screen one match at a time. It uses a static queue and a single
 * static instance that holds the labels and tweens. Display merges every combo for the same match
 * into one queued entry and updates the labels at once if that entry is already on screen. The
 * head entry is shown with all tweens restarted. TweenPositionFinished drops the head and either
 * shows the next entry or hides root. The queue is static, so it outlives any instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboFlyoutText : MonoBehaviour
{
    /// <summary>
    /// Holds one match's combos. The titles and awards lists are kept in parallel, one pair per
    /// combo. IsShowing becomes true only through Show.
    /// </summary>
    class QueuedData
    {
        private const string FORMAT = "{0}";
        private MatchBase match;
        private List<string> titles = new List<string>();
        private List<string> awards = new List<string>();
        
        public QueuedData(MatchBase match, string title, string award)
        {
            this.match = match;
            titles.Add(title);
            awards.Add(award);
            
            IsShowing = false;
        }
        
        public MatchBase Match
        {
            get { return match; }
        }
        
        public bool IsShowing
        {
            get; private set;
        }
        
        public string TitleText
        {
            get
            {
                if(titles.Count == 1)
                {
                    return titles[0];
                }
                else
                {
                    // Joins the pieces with " + " between them, so titles "COLOR MATCH" and
                    // "ENCORE" become "COLOR MATCH + ENCORE".
                    string text = string.Empty;
                    for(int i = 0; i < titles.Count; i++)
                    {
                        text += string.Format(FORMAT, titles[i]) + ((i+1 < titles.Count) ? " + " : string.Empty);
                    }
                    return text;
                }
            }
        }
        
        public string AwardText
        {
            get
            {
                if(awards.Count == 1)
                {
                    return awards[0];
                }
                else
                {
                    string text = string.Empty;
                    for(int i = 0; i < awards.Count; i++)
                    {
                        text += string.Format(FORMAT, awards[i]) + ((i + 1 < awards.Count) ? " + " : string.Empty);
                    }
                    return text;
                }
            }
        }
        
        public void Add(string title, string award)
        {
            titles.Add(title);
            awards.Add(award);
        }
        
        public void Show(UILabel titleLabel, UILabel shadowLabel, UILabel awardLabel)
        {
            titleLabel.text = TitleText;
            // The shadow label copies the title so the two always match.
            shadowLabel.text = titleLabel.text;
            awardLabel.text = AwardText;
            IsShowing = true;
        }
    }
    
    public GameObject root;
    public UILabel titleLabel, titleShadowLabel, awardLabel;
    
    private UITweener[] tweens;
    
    private static List<QueuedData> queue = new List<QueuedData>();
    
    private static ComboFlyoutText instance;
    
    private void Awake()
    {
        if(instance != null)
        {
            Debug.LogError("ComboFlyoutText::Awake - More then one instance in the hierarchy. Should only be 1");
        }
        
        // The newest instance wins. Display and the static queue work through this reference.
        instance = this;
        
        // The true argument also collects tweens on inactive children.
        tweens = gameObject.GetComponentsInChildren<UITweener>(true);
    }
    
    private void OnDestroy()
    {
        // A head entry that is showing would never get TweenPositionFinished once this instance is
        // gone. Left in place, it would block Display from ever starting the next entry.
        if(instance == this && queue.Count > 0 && queue[0].IsShowing)
        {
            queue.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// A linear search for the entry already queued for this match. Returns null when there is
    /// none.
    /// </summary>
    private static QueuedData GetDataByMatch(MatchBase match)
    {
        for(int i = 0; i < queue.Count; i++)
        {
            if(queue[i].Match == match)
            {
                return queue[i];
            }
        }
        return null;
    }
    
    private void DisplayInternal()
    {
        if(queue.Count > 0)
        {
            root.SetActive(true);
            queue[0].Show(titleLabel, titleShadowLabel, awardLabel);
            
            for(int i = 0; i < tweens.Length; i++)
            {
                // Rewinding before playing restarts every tween from its start, even one still
                // running.
                tweens[i].ResetToBeginning();
                tweens[i].PlayForward();
            }
        }
        else
        {
            Debug.LogWarning("ComboFlyoutText::DisplayInternal - Trying to display when queue is empty.");
            root.SetActive(false);
        }
    }
    
    public static void Display(MatchBase match, string title, string award)
    {
        QueuedData data = GetDataByMatch(match);
        
        // A second combo on the same match joins the existing entry instead of queuing a new
        // flyout.
        if(data != null)
        {
            data.Add(title, award);
            // When that entry is already on screen, its labels are rewritten in place to show the
            // joined text.
            if(data.IsShowing)
            {
                data.Show(instance.titleLabel, instance.titleShadowLabel, instance.awardLabel);
            }
        }
        else
        {
            queue.Add(new QueuedData(match, title, award));
        }
        
        // Starts showing only when no entry is on screen. Otherwise TweenPositionFinished
        // advances the queue.
        if(queue.Count > 0 && !queue[0].IsShowing)
        {
            instance.DisplayInternal();
        }
    }
    
    public void TweenPositionFinished()
    {
        // The head is the entry that just finished showing.
        queue.RemoveAt(0);
        if(queue.Count > 0)
        {
            DisplayInternal();
        }
        else
        {
            root.SetActive(false);
        }
    }
}
