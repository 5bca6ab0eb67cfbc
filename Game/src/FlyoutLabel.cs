/*
 * Shows a label that fades in over 0.2 s while its position and scale tweens run, then fades out
 * over duration. When the fade-out ends, it restores the position tween, optionally destroys
 * itself and raises onDone. The stages are chained by one-shot handlers on the first alpha tween's
 * onFinished.
 */
using UnityEngine;

public class FlyoutLabel : MonoBehaviour
{
	public TweenAlpha[] tweenAlphas;
	public TweenScale tweenScale;
	public TweenPosition tweenPosition;
	public UILabel label;
	public Color defaultColor = Color.red;
	public float duration = 1.0f;
	public bool onEndDeleteObj = true;
	
	/// <summary>
	/// Position tween endpoints saved before Activate offsets them; Deactivate restores them so a
	/// reused label does not accumulate offsets.
	/// </summary>
	public Vector3 oldTT;
	
	public Vector3 oldTF;

	public delegate void DoneCBType();

	public event DoneCBType onDone;
	
	public void Activate(string inText, int depth = 200)
	{
		label.color = defaultColor;
		Activate(inText, defaultColor, depth);
	}

	public void Activate(string inText, Color color, int depth = 200)
	{
		label.color = color;
		label.text = inText;
		label.depth = depth;
		label.enabled = true;
		
		oldTT = tweenPosition.to;
		oldTF = tweenPosition.from;

		// Only tweenAlphas[0] drives the sequence, so the array needs at least one entry; being
		// one-shot, FadeOut runs once per Activate.
		EventDelegate.Add(tweenAlphas[0].onFinished, FadeOut, true);	
		
		for(int i=0; i<tweenAlphas.Length; i++)
		{
			tweenAlphas[i].from = 0.0f;
			tweenAlphas[i].to = 1.0f;	
			tweenAlphas[i].duration = 0.2f;
			tweenAlphas[i].ResetToBeginning();	
			tweenAlphas[i].enabled = true;
		}
		
		Utility.ClampToScreenX(transform, 1.5f);
		
		// The configured from and to act as offsets from where the label sits after clamping.
		tweenPosition.from += transform.localPosition;
		tweenPosition.to += transform.localPosition;
		tweenPosition.ResetToBeginning();
		tweenPosition.enabled = true;
		
		tweenScale.ResetToBeginning();
		tweenScale.enabled = true;
	}
	
	void FadeOut()
	{
		// Chains the last stage onto the same tween that just finished fading in.
		EventDelegate.Add(tweenAlphas[0].onFinished, Deactivate, true);

		for(int i=0; i<tweenAlphas.Length; i++)
		{
			tweenAlphas[i].from = 1.0f;
			tweenAlphas[i].to = 0.0f;
			tweenAlphas[i].duration = duration;
			tweenAlphas[i].ResetToBeginning();	
			tweenAlphas[i].Play(true);
		}
	}
	
	void Deactivate()
	{
		tweenPosition.to = oldTT;
		tweenPosition.from = oldTF;

		if(onEndDeleteObj)
		{
			// onDone is still raised after Destroy, because Unity removes the object only later in
			// the frame.
			Destroy(gameObject);
		}

		if(onDone != null)
		{
			onDone();
		}
	}
}
