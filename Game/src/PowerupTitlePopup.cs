/*
 * Plays a title animation announcing one powerup at a time, showing its title text and the
 * background object for its type. Everything goes through static members backed by the single
 * scene instance registered in Awake. Animation events call OnAnimationHitCenter and
 * OnAnimationEnd, which run the optional center and end callbacks. EndPremature stops the
 * animation and tidies up through End with both callbacks suppressed. End hides the background and
 * root, resets the type to Num, and clears IsActive and IsHalfway so the next Activate can run.
 */
using System;
using UnityEngine;

public class PowerupTitlePopup : MonoBehaviour
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private Animation animator;

	[SerializeField]
	private GameObject root;

	[SerializeField]
	private GameObject autoMatchClearBackground;

	[SerializeField]
	private GameObject batteryBoostBackground;

	[SerializeField]
	private GameObject cardgasmExtenderBackground;

	[SerializeField]
	private GameObject clockCrazeBackground;

	[SerializeField]
	private GameObject deucesWildBackground;

	[SerializeField]
	private GameObject hotSuitBackground;

	[SerializeField]
	private GameObject multiplierDoublerBackground;

	[SerializeField]
	private GameObject powermeterFreezeBackground;

	[SerializeField]
	private GameObject pureMultiplierBackground;

	[SerializeField]
	private GameObject rapidFireBackground;

	[SerializeField]
	private GameObject hotterHandBackground;

	[SerializeField]
	private GameObject reverseScoringBackground;

	[SerializeField]
	private GameObject suitDestroyerBackground;

	[SerializeField]
	private GameObject timeFreezeBackground;

	[SerializeField]
	private GameObject wildPartyBackground;

	[SerializeField]
	private GameObject keyBoostBackground;

	private static PowerupTitlePopup instance;

	/// <summary>
	/// Num means no powerup is showing; ToggleBackground logs an error for it instead of toggling
	/// anything.
	/// </summary>
	private static PowerupType powerupType = PowerupType.Num;

	private static Action onEnd;

	private static Action onCenter;

	/// <summary>
	/// Set by EndPremature and reset by the next Activate; while it is true, neither callback
	/// fires, even if an animation event still arrives.
	/// </summary>
	private static bool endPremature;

	public static bool IsActive
	{
		get;
		private set;
	}

	public static bool IsHalfway
	{
		get;
		private set;
	}

	public static bool Activate(PowerupType powerupType, Action onCenterCB = null, Action onEndCB = null)
	{
		// A second activation while one is running is refused and returns false, and the running
		// animation and its callbacks are left as they are.
		if (IsActive)
		{
			Debug.LogError("PowerupTitlePopup was activated while already animating. It should only be called once at a time");
			return false;
		}
		PowerupTitlePopup.powerupType = powerupType;
		endPremature = false;
		onCenter = onCenterCB;
		onEnd = onEndCB;
		instance.animator.Play();
		instance.title.text = PowerupManager.PowerupTitle(powerupType);
		ToggleBackground(powerupType, true);
		instance.root.SetActive(true);
		IsActive = true;
		IsHalfway = false;
		return true;
	}

	public static void EndPremature()
	{
		// Set before End, so any animation event that arrives late finds it set and skips its
		// callback.
		endPremature = true;
		instance.animator.Stop();
		End();
	}

	private void Awake()
	{
		// A duplicate only logs an error; the newest instance still replaces the stored one.
		if (instance != null)
		{
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		}
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private static void ToggleBackground(PowerupType pow, bool enabled)
	{
		switch (pow)
		{
		case PowerupType.AutoMatchClear:
			instance.autoMatchClearBackground.SetActive(enabled);
			break;
		case PowerupType.BatteryBoost:
			instance.batteryBoostBackground.SetActive(enabled);
			break;
		case PowerupType.CardgasmExtender:
			instance.cardgasmExtenderBackground.SetActive(enabled);
			break;
		case PowerupType.ClockCraze:
			instance.clockCrazeBackground.SetActive(enabled);
			break;
		case PowerupType.DeucesWild:
			instance.deucesWildBackground.SetActive(enabled);
			break;
		case PowerupType.HotSuit:
			instance.hotSuitBackground.SetActive(enabled);
			break;
		case PowerupType.MultiplierDoubler:
			instance.multiplierDoublerBackground.SetActive(enabled);
			break;
		case PowerupType.PowerMeterFreeze:
			instance.powermeterFreezeBackground.SetActive(enabled);
			break;
		case PowerupType.PureMultiplier:
			instance.pureMultiplierBackground.SetActive(enabled);
			break;
		case PowerupType.RapidFire:
			instance.rapidFireBackground.SetActive(enabled);
			break;
		case PowerupType.HotterHand:
			instance.hotterHandBackground.SetActive(enabled);
			break;
		case PowerupType.ReverseScoring:
			instance.reverseScoringBackground.SetActive(enabled);
			break;
		case PowerupType.SuitDestroyer:
			instance.suitDestroyerBackground.SetActive(enabled);
			break;
		case PowerupType.TimeFreeze:
			instance.timeFreezeBackground.SetActive(enabled);
			break;
		case PowerupType.WildParty:
			instance.wildPartyBackground.SetActive(enabled);
			break;
		case PowerupType.KeyBoost:
			instance.keyBoostBackground.SetActive(enabled);
			break;
		case PowerupType.Num:
		// Num and any value without its own case land here, show no background and only log.
		default:
			Debug.LogError("Unhandle PowerupType", instance);
			break;
		}
	}

	private static void End()
	{
		ToggleBackground(powerupType, false);
		powerupType = PowerupType.Num;
		instance.root.SetActive(false);
		IsActive = false;
		IsHalfway = false;
	}

	public void OnAnimationHitCenter()
	{
		IsHalfway = true;
		if (onCenter != null && !endPremature)
		{
			onCenter();
		}
	}

	public void OnAnimationEnd()
	{
		End();
		// End runs first, so IsActive is already false when onEnd runs, and the callback can start
		// a new Activate.
		if (onEnd != null && !endPremature)
		{
			onEnd();
		}
	}
}
