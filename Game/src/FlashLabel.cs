/*
 * Writes a rank string to both a static and a tweened label. It can also restart the scale and
 * alpha tweens to flash the tweened copy; the one-argument overload always does.
 */
using UnityEngine;

public class FlashLabel : MonoBehaviour 
{
    public UILabel staticLabel;
	public UILabel tweenedLabel;
	public TweenScale twnScale;
	public TweenAlpha twnAlpha;
	
	public void Activate(string newRank)
	{
		Activate(newRank, true);
	}
	
	public void Activate(string newRank, bool shouldAnimate)
	{
		staticLabel.text = newRank;
		tweenedLabel.text = newRank;

		if(shouldAnimate)
		{
			twnScale.ResetToBeginning();
			twnScale.Play(true);

			twnAlpha.ResetToBeginning();
			twnAlpha.Play(true);
		}
	}
}
