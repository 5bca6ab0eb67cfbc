/*
 * Slides a header in and out with a TweenPosition and deactivates it once the outro finishes.
 * TransitionIn cancels a pending outro callback. Calling either method while the header is already
 * in the matching state just snaps the tween value.
 */
using UnityEngine;

public class Header : MonoBehaviour
{
    public TweenPosition tweener;

    public void TransitionIn()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            EventDelegate.Remove(tweener.onFinished, TransitionOutComplete);
            tweener.value = tweener.from;
            tweener.Play(true);
        }
        else
        {
            EventDelegate.Remove(tweener.onFinished, TransitionOutComplete);
            tweener.enabled = false;
            tweener.value = tweener.to;
        }
    }

    public void TransitionOut()
    {
        if (gameObject.activeInHierarchy)
        {
            EventDelegate.Add(tweener.onFinished, TransitionOutComplete);
            tweener.value = tweener.to;
            tweener.Play(false);
            // The first reverse Play sets the direction that ResetToBeginning uses to rewind to
            // the 'to' end; the second Play starts the outro from there.
            tweener.ResetToBeginning();
            tweener.Play(false);
        }
        else
        {
            tweener.value = tweener.from;
        }
    }

    private void TransitionOutComplete()
    {
        gameObject.SetActive(false);
    }
}
