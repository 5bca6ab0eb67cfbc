/*
 * Flip-book animation for a UISprite. Update advances a clock by playbackRate, and SetFrame maps
 * the clock's 0–1 progress through curve to a frame name. Each token sends a message to
 * eventReciever and/or plays a sound when the clock passes its time. onAnimOver fires when the
 * clock reaches totalTime; after that a looping animation replays after loopDelay and any other
 * stops. Play resets the clock and every token so that each can fire again.
 */
using System;
using UnityEngine;

public class SpriteAnimation : MonoBehaviour
{
    [Serializable]
    public class TokenData
    {
        public float time;

        public string function = string.Empty;

        public string audioCue = string.Empty;

        public bool playAudio;

        /// <summary>
        /// Lets each token fire at most once per play; Play clears it through Reset.
        /// </summary>
        private bool isTriggered;

        public void Reset()
        {
            isTriggered = false;
        }

        public void Trigger(GameObject eventReceiver)
        {
            if (!isTriggered)
            {
                isTriggered = true;

                if (eventReceiver != null && function != string.Empty)
                {
                    eventReceiver.SendMessage(function);
                }

                if (playAudio)
                {
                    GameManager.SoundManager.PlaySound(audioCue);
                }
            }
        }
    }

    [SerializeField]
    private bool playOnAwake;

    [SerializeField]
    private bool isLooping;

    [SerializeField]
    private float loopDelay;

    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private GameObject eventReciever;

    public UISprite sprite;

    [SerializeField]
    private string[] frames;

    [SerializeField]
    private TokenData[] tokens;

    [SerializeField]
    private TokenData onAnimOver;

    private float currentTime;

    [SerializeField]
    private float totalTime = 1;

    private float playbackRate = 1;

    public bool IsPlaying { get; private set; }

    private void SetFrame()
    {
        if (frames == null || frames.Length < 1)
        {
            Debug.LogError("SpriteAnimation::SetFrame - Frame array is null.");
            return;
        }

        // The curve output is scaled by the frame count and clamped: with 4 frames, 0.5 gives
        // frame 2, and 1.0 gives 4, which is clamped to frame 3.
        int frameIndex = (int)(curve.Evaluate(currentTime / totalTime) * frames.Length);
        frameIndex = Mathf.Clamp(frameIndex, 0, frames.Length - 1);

        if (sprite.spriteName != frames[frameIndex])
        {
            sprite.spriteName = frames[frameIndex];
        }
    }

    private void Awake()
    {
        if (playOnAwake)
        {
            Play();
        }
        else
        {
            IsPlaying = false;
        }
    }

    private void Update()
    {
        if (!IsPlaying)
        {
            return;
        }

        float prevTime = currentTime;

        currentTime += playbackRate * Time.deltaTime;

        bool isDone = currentTime >= totalTime;

        SetFrame();

        if (tokens != null)
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                // A token fires when its time falls in [previous, current) for this frame, so a
                // token at 0 fires on the first update after Play.
                if ((tokens[i].time >= prevTime) && (tokens[i].time < currentTime))
                {
                    tokens[i].Trigger(eventReciever);
                }
            }
        }

        bool overJustNow = (prevTime < totalTime) && isDone;

        if (overJustNow)
        {
            onAnimOver.Trigger(eventReciever);
        }

        if (isDone)
        {
            if (isLooping)
            {
                // During the delay the clock keeps running past totalTime; once it reaches
                // totalTime + loopDelay, Play restarts at the same rate.
                if (currentTime >= totalTime + loopDelay)
                {
                    Play(playbackRate);
                }
            }
            else
            {
                IsPlaying = false;
            }
        }
    }

    public void Play(float rate = 1)
    {
        IsPlaying = true;

        SetPlaybackRate(rate);

        currentTime = 0;

        SetFrame();

        sprite.enabled = true;

        onAnimOver.Reset();

        if (tokens != null)
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                tokens[i].Reset();
            }
        }
    }

    /// <summary>
    /// Hides the sprite but leaves the clock where it is; Play restarts it from 0.
    /// </summary>
    public void Stop()
    {
        IsPlaying = false;
        sprite.enabled = false;
    }

    /// <summary>
    /// Negative rates become 0.01, while 0 is kept and freezes the clock.
    /// </summary>
    public void SetPlaybackRate(float rate)
    {
        playbackRate = rate >= 0 ? rate : 0.01f;
    }
}
