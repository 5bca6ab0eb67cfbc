/*
 * Shows the remaining moves, or the remaining time with a warning blink that speeds up as time
 * runs low, and plays freeze animations while a freeze lasts. The static Freeze and Unfreeze act
 * on the one instance, which is set in Awake and cleared in OnDestroy. In move mode Update returns
 * before UpdateFreeze, so the freeze timer only advances in timed play.
 */
using UnityEngine;
 
public class DigitalClock : MonoBehaviour 
{
	[SerializeField]
	private UILabel text;
	[SerializeField]
	private UISprite background;
	[SerializeField]
	private SpriteAnimation warningAnimator;
	[SerializeField]
	private SpriteAnimation freezeShineAnimation;
	[SerializeField]
	private SpriteAnimation freezeShakeAnimation;
	[SerializeField]
	private float blinkStartTime = 10f;
	[SerializeField]
	private float minRate = 1;
	[SerializeField]
	private float maxRate = 10;
	[SerializeField]
	private float freezeShakeTime = 5f;
	[SerializeField]
	private AnimationCurve playRateCurve;
	
	private static DigitalClock instance;
	
	private const string TIME_FORM = "{0}:{1:00}";
	private float totalFreezeTime;
	private float currentFreezeTime;
 
	private void Awake()
	{
		if(instance != null)
		{
			Debug.LogError("Multiple instances of the "+ GetType() + " created. There can be only one.");
		}
		instance = this;
	}
	
	private void Update()
	{
		if(ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			SetMoves();
			return;
		}
		else
		{
			float timeRemaining = GameManager.TimeManager.TimeRemaining;
			
			SetTime(timeRemaining);
			
			// At zero, blinking stops. Below blinkStartTime, blinking starts and then has its rate
			// updated on each later frame. Above blinkStartTime, blinking stops.
			if(timeRemaining <= 0)
			{
				if(warningAnimator.enabled)
				{
					StopBlinking();
				}
			}
			else if(timeRemaining < blinkStartTime && !warningAnimator.enabled)
			{
				StartBlinking();
			}
			else if(timeRemaining < blinkStartTime && warningAnimator.enabled)
			{
				UpdateBlinkRate(timeRemaining);
			}
			else if(warningAnimator.enabled)
			{
				StopBlinking();
			}
		}
		
		UpdateFreeze();
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
	private void SetTime(float time)
	{
		if(ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
		{
			text.text = "--";
		}
		else
		{
			int minutes = Mathf.FloorToInt(time/60);
			// Seconds round up: 75.3 gives minutes 1 and seconds ceil(15.3) = 16, shown as 1:16.
			int seconds = Mathf.CeilToInt(time - (minutes * 60));
		
			text.text = string.Format(TIME_FORM, minutes, seconds);
		}
	}
	
	private void SetMoves()
	{
		text.text = string.Format(Localization.Get("656"),GameManager.MovesRemaining);
	}
	
	private void StartBlinking()
	{
		warningAnimator.enabled = true;
		warningAnimator.Play(1);
	}
	
	private void UpdateBlinkRate(float time)
	{
		// The elapsed share of the warning window goes through the curve, is clamped to 0..1 and
		// is mapped onto minRate..maxRate. With blinkStartTime 10 and time 5 the input is 0.5, and
		// a curve output of 0.5 gives 9 × 0.5 + 1 = 5.5 with the default rates.
		float amt = (maxRate-minRate) * Mathf.Clamp01(playRateCurve.Evaluate((blinkStartTime - time)/blinkStartTime)) + minRate;
		warningAnimator.SetPlaybackRate(amt);
	}
	
	private void StopBlinking()
	{
		warningAnimator.enabled = false;
		background.spriteName = "Background_Small_DigitalClock";
		background.enabled = true;
	}
	
	private void UpdateFreeze()
	{
		// A zero total means no freeze is running, and elapsed time is not counted outside
		// gameplay.
		if(totalFreezeTime == 0 || !GameplayScreen.IsInGamePlayState)
		{
			return;
		}
		
		currentFreezeTime += Time.deltaTime;
		float timeRemaining = totalFreezeTime - currentFreezeTime;
		
		if(timeRemaining <= 0) //Unfrozen
		{
			freezeShakeAnimation.Stop();
			totalFreezeTime = 0;
		}
		else if(timeRemaining < freezeShakeTime && freezeShineAnimation.IsPlaying)
		{
			freezeShineAnimation.Stop();
			freezeShakeAnimation.Play(1);
		}
	}
	
	public static void Freeze(float time)
	{
		instance.totalFreezeTime = time;
		instance.currentFreezeTime = 0;
		instance.freezeShineAnimation.Play(1);
	}
	
	public static void Unfreeze()
	{
		instance.totalFreezeTime = 0;
		instance.currentFreezeTime = 0;
		instance.freezeShineAnimation.Stop();
		instance.freezeShakeAnimation.Stop();
		
	}
}
