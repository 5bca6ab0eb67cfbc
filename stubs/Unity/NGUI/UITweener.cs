// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha, TweenRotation): advance over their duration and run onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a factor from 0 to 1 (or back) over duration seconds after delay while enabled, applies it
/// through Sample, and runs onFinished when a Once tween reaches its end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	/// <summary>
	/// The tween whose onFinished list is running.
	/// </summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	/// <summary>
	/// The object that is sent callWhenFinished (with this tween) after onFinished, as a scene wires it.
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted;
	float mStartTime;
	float mDirection = 1f;
	float mFactor;
	int mLastFrame = -1;

	float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

	void Start() { Update(); }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		// Start and Play run the tween at once; it still advances only once a frame.
		if (mLastFrame == Time.frameCount) delta = 0f;
		mLastFrame = Time.frameCount;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
			delta = 0f;
		}
		if (time < mStartTime) return;
		// The first frame after the delay advances only by the time past the start.
		if (time - delta < mStartTime) delta = time - mStartTime;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDirection = -mDirection; }
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			current = before;
		}
		else Sample(mFactor, false);
	}

	/// <summary>
	/// Applies the eased factor to the target.
	/// </summary>
	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
			case Method.BounceIn: val = 1f - Bounce(1f - val); break;
			case Method.BounceOut: val = Bounce(val); break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 1f / 2.75f) return 7.5625f * val * val;
		if (val < 2f / 2.75f) { val -= 1.5f / 2.75f; return 7.5625f * val * val + 0.75f; }
		if (val < 2.5f / 2.75f) { val -= 2.25f / 2.75f; return 7.5625f * val * val + 0.9375f; }
		val -= 2.625f / 2.75f;
		return 7.5625f * val * val + 0.984375f;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>
	/// Turns the tween on toward its end (forward) or its start (reverse) from where it is now.
	/// </summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	/// <summary>
	/// Puts the tween back at the start of its current direction; it waits its delay again.
	/// </summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
	}
}

/// <summary>
/// Fades the widget or panel on the same object, else the first one under it.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect[] rects = GetComponentsInChildren<UIRect>();
		if (rects.Length > 0) rects[0].alpha = Mathf.Lerp(from, to, factor);
	}
}
