/*
 * Shows an animated hand gesture hint at a world position, with an optional localized instruction
 * label. Awake maps each AnimNames value to its assigned clip and sets ping-pong wrapping.
 * Activate then positions the object, enables it, plays the mapped clip and updates the label.
 * Move repositions the hand without restarting the animation, and Deactivate stops playback and
 * hides the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandGraphic : MonoBehaviour
{
    public enum AnimNames
    {
        Tap,
        Press,
        Swipe2Horiz,
        Swipe3Horiz,
        Swipe4Horiz,
        Swipe5Horiz,
        Swipe2Vert,
        Swipe3Vert,
        Swipe4Vert,
        Swipe5Vert,
    }
    
    public Animation animator;
    public AnimationClip tapAnim;
    public AnimationClip pressAnim;
    public AnimationClip swipe2HorizAnim;
    public AnimationClip Swipe3HorizAnim;
    public AnimationClip Swipe4HorizAnim;
    public AnimationClip Swipe5HorizAnim;
    public AnimationClip Swipe2VertAnim;
    public AnimationClip swipe3VertAnim;
    public AnimationClip Swipe4VertAnim;
    public AnimationClip Swipe5VertAnim;
    public UILabel infoLabel;

    /// <summary>
    /// Built in Awake, so Activate works only after Awake has run; names whose clip was left
    /// unassigned are absent.
    /// </summary>
    Dictionary<AnimNames, AnimationClip> clipSet;
    
    void AddClip(AnimNames animName, AnimationClip clip)
    {
        if (clip != null)
        {
            clipSet.Add(animName, clip);
        }
    }
    
    void Awake()
    {
        // PingPong makes each played clip run forward and backward repeatedly instead of stopping
        // at its end.
        animator.wrapMode = WrapMode.PingPong;
        clipSet = new Dictionary<AnimNames, AnimationClip>();
        
		AddClip(AnimNames.Tap, tapAnim);
        AddClip(AnimNames.Press, pressAnim);
        AddClip(AnimNames.Swipe2Horiz, swipe2HorizAnim);
        AddClip(AnimNames.Swipe3Horiz, Swipe3HorizAnim);
        AddClip(AnimNames.Swipe4Horiz, Swipe4HorizAnim);
        AddClip(AnimNames.Swipe5Horiz, Swipe5HorizAnim);
        AddClip(AnimNames.Swipe2Vert, Swipe2VertAnim);
        AddClip(AnimNames.Swipe3Vert, swipe3VertAnim);
        AddClip(AnimNames.Swipe4Vert, Swipe4VertAnim);
        AddClip(AnimNames.Swipe5Vert, Swipe5VertAnim);
    }
    
    public void Activate(AnimNames anim, Vector3 location)
    {
        // Converts the world position into the parent's local space and zeroes z, so the hand sits
        // on the parent's plane; a parent transform is required.
        Vector3 localPos = transform.parent.InverseTransformPoint(location);
        localPos.z = 0;
        transform.localPosition = localPos;
        gameObject.SetActive(true);
        
        // Throws KeyNotFoundException when the clip for this name was left unassigned, because
        // AddClip skipped it.
        animator.clip = clipSet[anim];
        animator.Play();
        
        if(infoLabel!=null)
        {
            // Every swipe variant, horizontal or vertical and of any length, shares one label key;
            // only tap and press have their own.
            switch(anim)
            {
                case AnimNames.Tap:
                    infoLabel.text = Localization.Get("807");
                    break;
                case AnimNames.Press:
                    infoLabel.text = Localization.Get("808");
                    break;
                case AnimNames.Swipe2Horiz: 
                case AnimNames.Swipe3Horiz: 
                case AnimNames.Swipe4Horiz: 
                case AnimNames.Swipe5Horiz: 
                case AnimNames.Swipe2Vert: 
                case AnimNames.Swipe3Vert: 
                case AnimNames.Swipe4Vert: 
                case AnimNames.Swipe5Vert:
                    infoLabel.text = Localization.Get("809");
                    break;
            }
        }
    }
    
    public void Deactivate()
    {
        animator.Stop();
        gameObject.SetActive(false);
    }
    
    public void Move(Vector3 location)
    {
        // Same placement as in Activate, without touching the animation or active state.
        Vector3 localPos =  transform.parent.InverseTransformPoint(location);
        localPos.z = 0;
        transform.localPosition = localPos;
    }
}
