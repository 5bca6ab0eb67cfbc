using UnityEngine;
using System;

/// <summary>
/// This class handles the user's progression through the app by handling items such as the number of lives
/// the user has and how they recharge over time.
/// </summary>
public class ProgressionManager : MonoBehaviour
{
	#region Event Declarations
	public static event Action OnLifeChange;
	public static event Action<string> FriendRequestedLives;
	public static event Action<string> FriendGrantedLives;
	#endregion
	
	#region Inspector Properties
	/// <summary>
	/// The notification for when the user runs out of lives.
	/// </summary>
	[SerializeField]
	private ELANNotification notification;
	
	/// <summary>
	/// Set in Awake; every static property below throws if read before Awake has run.
	/// </summary>
	private static ProgressionManager instance;
	
	[SerializeField]
	private int numStartLivesPerAccount = 10;	//the number of lives a user starts with
	public static int NumStartLivesPerAccount
	{
		get { return instance.numStartLivesPerAccount; }
	}
	
	[SerializeField]
	private int maxRechargeLives = 10;			//the number of lives that a user can accumulate
	public static int MaxRechargeLives
	{
		get { return instance.maxRechargeLives; }
	}
	
	[SerializeField]
	private int lifeRechargeTimeInMinutes = 60;	//the amount of time it takes to earn another life back
	public static int LifeRechargeTimeInMinutes
	{
		get { return instance.lifeRechargeTimeInMinutes; }
	}
	
	[SerializeField]
	private int[] bonusChipsPerStar = new int[] { 1, 10, 50 };		//number of bonus chips a player gets for each star on a level
	public static int[] BonusChipsPerStar
	{
		get { return instance.bonusChipsPerStar; }
	}
	
	[SerializeField]
	private int requestLivesAmount = 3;			//the number of lives a user can request from their friends
	public static int RequestLivesAmount
	{
		get { return instance.requestLivesAmount; }
		// Runtime override of the inspector value; it lasts only as long as this instance.
		set { instance.requestLivesAmount = value; }
	}
	#endregion
	
	#region Static Interface
	public static int TimeToWaitForLifeRechargeInSec
	{
		get
		{
			// Seconds left until the next life; zero or negative means a recharge is due. Example:
			// a 60 minute recharge with 45 minutes elapsed gives 3600 - 2700 = 900.
			TimeSpan timeDiff = DateTime.UtcNow - UserData.LastRechargeTime;
			return (LifeRechargeTimeInMinutes * 60) - Convert.ToInt32(timeDiff.TotalSeconds);
		}
	}
	#endregion
	
	#region MonoBehaviour
	private void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("ProgressionManager::Awake - Too many instances in the hierarchy.");
		}
		// The newest instance wins even when a duplicate is logged, so the static getters read
		// from the last one awoken.
		instance = this;
	}
	
	private void Update()
	{
		// Check to see if the user should get any lives.
		CheckForLifeRecharge();
	}
	#endregion
	
	#region Lives
	/// <summary>
	/// Removes a life from the user. Should only be called if it has been determined that the user has lost.
	/// </summary>
	public static void ChargeLifeForFailure()
	{
		// If the user was full on lives, the recharge timer starts now.
		if (UserData.Lives >= MaxRechargeLives)
		{
			UserData.LastRechargeTime = DateTime.UtcNow;
		}
		
		// Update the user's lives.
		UserData.Lives = Mathf.Max(UserData.Lives - 1, 0);
		
		if (OnLifeChange != null)
		{
			OnLifeChange();
		}
		
		// if the user is out of lives send the out of life analytic event and schedule a notification
		if(UserData.Lives <= 0)
		{
			AnalyticsManager.LogOutOfLives();
			// The reminder fires one minute after a life should be back, so the recharge has
			// landed by the time it shows.
			CreateNotification(LifeRechargeTimeInMinutes + 1);
		}
	}
	
	/// <summary>
	/// Checks if the user should get any new lives based off their LastRechargeTime.
	/// Updates the user's LastRechargeTime if the user has lives.
	/// </summary>
	private void CheckForLifeRecharge()
	{
		// This runs every frame, so the early return keeps the common case cheap until a full
		// recharge period has passed.
		if (TimeToWaitForLifeRechargeInSec > 0)
		{
			return;
		}
		
		// Check if the user isn't already full on lives
		if (UserData.Lives < MaxRechargeLives)
		{
			// Calculate the fraction of how many lives should be recharged
			TimeSpan timeDiff = DateTime.UtcNow - UserData.LastRechargeTime;
			// Convert.ToInt32 rounds to the nearest minute, so 59.6 elapsed minutes counts as 60.
			int minutesDiff = Convert.ToInt32(timeDiff.TotalMinutes);
			// Lives earned while away. Example: 150 minutes at 60 per life gives 2; at least one
			// is always granted once the timer has expired.
			int rechargeLives = Mathf.Max(minutesDiff / LifeRechargeTimeInMinutes, 1);
			// Capped so lives never exceed MaxRechargeLives. Example: 8 of 10 lives with 5 earned
			// grants 2.
			int numLives = Mathf.Max(Mathf.Min(rechargeLives, (MaxRechargeLives - UserData.Lives)), 1);
	
			AddMoreLives(numLives);
			
			//update the time and save
			UserData.LastRechargeTime = DateTime.UtcNow;
			UserData.SaveUserData(false);
		}
	}
	
	/// send a notification in X amount of time when user is out of lives.
	private static void CreateNotification(int timeInMinutes)
	{
		instance.notification.fullClassName = "com.prime31.UnityPlayerNativeActivity";
		instance.notification.title = Localization.Get("437");
		instance.notification.message = Localization.Get("438");
		instance.notification.delayTypeTime = EnumTimeType.minute;
		instance.notification.delay = timeInMinutes; 
		instance.notification.repetitionTypeTime = EnumTimeType.minute;
		// After the first reminder, it repeats every 5 minutes.
		instance.notification.repetition = 5;
		instance.notification.useSound = true;
		instance.notification.useVibration = true;
		instance.notification.send();
	}
	
	/// remove the previously scheduled notification if one is queued
	private void CancelNotification()
	{
		
	}
	#endregion
	
	/// <summary>
	/// Adds a number of lives to the user.
	/// </summary>
	/// <param name='newLives'>
	/// The number of lives to give to the current user.
	/// </param>
	public static void AddMoreLives(int newLives)
	{
		// No cap here; friend gifts or purchases can push lives past MaxRechargeLives, and
		// CheckForLifeRecharge then stops adding until lives fall below the cap.
		UserData.Lives += newLives;
		
		if (OnLifeChange != null)
		{
			OnLifeChange();
		}
		
		// Save, the user saved that they were low energy.
		UserData.SaveUserData(true);
		
		// cancel out of life notification
		instance.CancelNotification();
	}
	
	#region Social Requests
	/// <summary>
	/// Call this when a friend sends a request for lives.
	/// </summary>
	/// <param name='facebookId'>
	/// Who is sending the request.
	/// </param>
	public static void ReceivedRequestLivesNotification(string facebookId)
	{
		if (FriendRequestedLives != null)
		{
			FriendRequestedLives(facebookId);
		}
	}
	
	/// <summary>
	/// Call this when a friend sends a message that they have granted a request for lives.
	/// </summary>
	/// <param name='facebookId'>
	/// Who is sending the granted request.
	/// </param>
	public static void ReceivedGrantRequestLivesNotification(string facebookId)
	{
		if (FriendGrantedLives != null)
		{
			FriendGrantedLives(facebookId);
		}
	}
	#endregion
}
