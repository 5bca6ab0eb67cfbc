/*
 * Each enable replays a slide and spin in from the start. When the rotation tween ends, an alpha
 * fade plays; when the fade ends, the object deactivates and the fade is reset and disabled for
 * next time.
 */
using UnityEngine;
 
public class FinalDrawGraphic : MonoBehaviour 
{
	public TweenPosition tweenPositionIn;
	public TweenRotation tweenRotationIn;
	public TweenAlpha tweenAlphaOut;
	
	private void Awake()
	{
		EventDelegate.Add(tweenRotationIn.onFinished, TweenInCompleteHandler);
		EventDelegate.Add(tweenAlphaOut.onFinished, TweenOutCompleteHandler);
	}
	
	private void OnEnable()
	{
		tweenPositionIn.ResetToBeginning();
		tweenRotationIn.ResetToBeginning();
		
		tweenPositionIn.Play(true);
		tweenRotationIn.Play(true);
	}
	
	private void TweenInCompleteHandler()
	{
		tweenAlphaOut.ResetToBeginning();
		tweenAlphaOut.Play(true);
	}
	
	private void TweenOutCompleteHandler()
	{
		gameObject.SetActive(false);
		tweenAlphaOut.ResetToBeginning();
		tweenAlphaOut.enabled = false;
	}
}
