/*
 * Shows a floating score label for a cleared match and animates it with three tweens. Activate
 * fills in the hand name and points, sizes and places the object by match intensity, then starts
 * the position, alpha and scale tweens together. The alpha tween's one-shot handler turns the
 * fade-in into a delayed reverse fade-out, and the position tween's finish handler sets IsDone,
 * which callers poll.
 */
using UnityEngine;

/// <summary>
/// Responsible for displaying a card clear indicator on the screen. This has its own TweenPosition
/// that will play at the same time as the points pop up tweener.
/// </summary>
public class CardClearIndicator : MonoBehaviour
{
	[SerializeField] private UILabel points = null;
	[SerializeField] private UILabel hand = null;
	[SerializeField] private TweenPosition tweenPosition = null;
	[SerializeField] private TweenAlpha tweenAlpha = null;
	[SerializeField] private TweenScale tweenScale = null;

	[SerializeField] private float fadeInDuration = 0.2f;
	[SerializeField] private float fadeOutDuration = 1.0f;
	[SerializeField] private float fadeOutDelay = 0.5f;

	[SerializeField] private int verticalOffset = 75;
	[SerializeField] private int riseAmount = 100;

	/// <summary>
	/// Set false by Activate and true only when the position tween finishes, so it follows the rise
	/// and not the fade-out.
	/// </summary>
	public bool IsDone { get; private set; }

	void Awake()
	{
		// Registered once here rather than in Activate, so reusing the object does not stack
		// duplicate handlers.
		EventDelegate.Add( tweenPosition.onFinished, TweenOutComplete );
	}

	public void Activate( MatchBase match, Vector3 location )
	{
		// Update the text/label information.
		var handKey = ( (int)match.Type + 395 ).ToString();
		// The key is the match type's integer value plus a fixed offset, written as a decimal
		// string.
		hand.text = Localization.Get( handKey );

		// Negative hot-hand matches get a red-over-black gradient and a minus sign before the
		// score; every other match uses the white-topped gradient below.
		if ( match.IsHotHand && HotHand.IsNegative )
		{
			points.gradientBottom = Color.black;
			points.gradientTop = Color.red;
			points.text = "-" + match.FinalClearedScore.ToString();
		}
		else
		{
			points.gradientTop = Color.white;
			points.gradientBottom = new Color( 1.0f, 200.0f / 255.0f, 0.0f );			
			points.text = match.FinalClearedScore.ToString();
		}

		// Update the scale
		gameObject.transform.localScale = GetScaleForIntensity( match.Intensity );

		// Update the position.
		location.z = transform.position.z;
		Utility.ClampToScreenX( transform, location, 1.0f );

		// Configure the position tweener
		IsDone = false;
		// Reads localPosition after the clamp call, so the rise starts from wherever that call
		// left the object, lifted by verticalOffset; with the defaults and High intensity, from is
		// 75 above it and to is 150 higher again.
		tweenPosition.from = transform.localPosition + ( Vector3.up * verticalOffset );
		tweenPosition.to = tweenPosition.from + ( Vector3.up * GetRiseAmountForIntensity( match.Intensity ) );
		tweenPosition.ResetToBeginning();
		tweenPosition.Play( true );

		// Configure the alpha tweener
		EventDelegate.Add( tweenAlpha.onFinished, TweenInComplete, true ); // is one-shot
		// The handler added just above is one-shot, so when the fade-in ends it runs FadeOut once
		// and is removed, and the reverse play finishing later does not call FadeOut again.
		tweenAlpha.delay = 0.0f;
		tweenAlpha.duration = fadeInDuration;
		tweenAlpha.Play( true );

		// Configure the scale tweener
		tweenScale.ResetToBeginning();
		tweenScale.Play( true );
	}

	private Color GetColorForIntensity( float intensity )
	{
		return Color.Lerp( Color.gray, Color.red, intensity );
	}

	private Color GetColorForIntensity( CardClearIntensityTypes intensity )
	{
		Color color = Color.white;

		switch ( intensity )
		{
			case CardClearIntensityTypes.Low:
			{
				color = GetColorForIntensity( 0.0f );
				break;
			}

			case CardClearIntensityTypes.Medium:
			{
				color = GetColorForIntensity( 0.33f );
				break;
			}

			case CardClearIntensityTypes.High:
			{
				color = GetColorForIntensity( 0.66f );
				break;
			}

			case CardClearIntensityTypes.VeryHigh:
			{
				color = GetColorForIntensity( 1.0f );
				break;
			}

			default:
			{
				Debug.LogError( "ScorePopUpSetupScript::GetColorForIntensity - Unhandled intensity types." );
				break;
			}
		}

		return color;
	}

	/// <summary>
	/// Unknown values log an error and leave the scale at one; z is reset to 1 so only x and y
	/// grow, for example VeryHigh gives (1.25, 1.25, 1).
	/// </summary>
	private Vector3 GetScaleForIntensity( CardClearIntensityTypes intensity )
	{
		Vector3 scale = Vector3.one;

		switch ( intensity )
		{
			case CardClearIntensityTypes.Low:
			{
				scale *= 0.75f;
				break;
			}

			case CardClearIntensityTypes.Medium:
			{
				scale *= 0.95f;
				break;
			}

			case CardClearIntensityTypes.High:
			{
				scale *= 1.1f;
				break;
			}

			case CardClearIntensityTypes.VeryHigh:
			{
				scale *= 1.25f;
				break;
			}

			default:
			{
				Debug.LogError( "ScorePopUpSetupScript::GetScaleForIntensity - Unhandled intensity types." );
				break;
			}
		}

		scale.z = 1.0f;
		return scale;
	}

	private float GetRiseAmountForIntensity( CardClearIntensityTypes intensity )
	{
		// Scales the serialized riseAmount: with the default 100, Low gives 75 and VeryHigh 200,
		// and an unknown value logs an error and keeps 100.
		float amount = riseAmount;
		switch ( intensity )
		{
			case CardClearIntensityTypes.Low:
			{
				amount *= 0.75f;
				break;
			}

			case CardClearIntensityTypes.Medium:
			{
				amount *= 1.0f;
				break;
			}

			case CardClearIntensityTypes.High:
			{
				amount *= 1.5f;
				break;
			}

			case CardClearIntensityTypes.VeryHigh:
			{
				amount *= 2.0f;
				break;
			}

			default:
			{
				Debug.LogError( "ScorePopUpSetupScript::GetRiseAmountForIntensity - Unhandled intensity types." );
				break;
			}
		}

		return amount;
	}

	private void FadeOut()
	{
		// Plays the alpha tween backwards from its end value after fadeOutDelay.
		tweenAlpha.delay = fadeOutDelay;
		tweenAlpha.duration = fadeOutDuration;
		tweenAlpha.Play( false );
	}

	#region Event handlers

	private void TweenInComplete()
	{
		FadeOut();
	}

	private void TweenOutComplete()
	{
		IsDone = true;
	}

	#endregion
}
