/*
 * Central scene singleton: on Awake it sets the frame rate, language and sleep mode, builds the
 * board, card, effects and timer systems, and starts loading user data, retrying through a popup
 * on failure. Static properties expose the inspector-set managers and settings through the single
 * instance, so they work only after Awake and until OnDestroy. It also keeps the shared match
 * state (score, multiplier, moves left, current table) in static fields with clamping setters and
 * change events, computes a cached banner-ad offset, and turns logged exceptions into optional
 * crash reports and quits.
 */
using System;
using UnityEngine;

using Pathfinding.Serialization.JsonFx;

public sealed class GameManager : MonoBehaviour
{	
	#region Constructors and Static Properties

	public static VFXManager VFXManager { get; private set; }

	public static TimeManager TimeManager { get; private set; }
	
	public static GameBoard GameBoard { get; private set; }

	/// <summary>
	/// Each of these dereferences instance, so a call after OnDestroy has cleared it throws.
	/// </summary>
	public static CardManager CardManager { get { return instance._cardManager; } }
	public static SoundManager SoundManager { get { return instance._soundManager; } }
	public static TouchManager TouchManager { get { return instance._touchManager; } }
	public static MultiplierManager MultiplierManager { get { return instance._multiplierManager; } }
	public static ChipManager ChipManager { get { return instance._chipManager; } }
	
	public static Vector2 BoardDimensions { get { return instance.Dimensions; } }
	public static bool ClearUserData { get { return instance.clearUserData; } }
	public static int GameLength { get { return instance.gameLength; } }	
	public static int MaxTableSize { get { return instance.maxTableSize; } set { instance.maxTableSize = value; } }
	public static bool DisableFirstTimeScreenTutorials { get { return instance.disableFirstTimeScreenTutorials; } }
	public static float FacebookLoginTimeout { get { return instance.facebookLoginTimeout; } }
	public static bool TestAdsInEditor { get { return instance.testAdsInEditor; } }
	public static bool AllowCombos { get { return instance.allowCombos; } }
	public static string GameUrl { get { return instance.androidGameUrl; } }
	
	public static Vector2 BANNER_MIN = new Vector2(320f, 50f);
	public static Vector2 BANNER_MAX = new Vector2(640f, 100f);
	public static Vector2 IPAD_BANNER_MIN = new Vector2(728f, 90f);
	public static Vector2 IPAD_BANNER_MAX = new Vector2(1456f, 180f);
	
	/// <summary>
	/// Vertical offset for the UI to clear a banner ad, computed once and cached; -1 in
	/// cachedBannerAdHeight means not yet computed.
	/// </summary>
	public static int BannerAdHeight
	{
		get
		{
			if(cachedBannerAdHeight >= 0)
			{
				return cachedBannerAdHeight;
			}
			
			// Width 640 or more picks the 100 px height, else 50; wider screens then scale by the
			// 640x100 ratio, so width 1280 gives 200.
			int bannerHeight = (int)(Screen.width >= BANNER_MAX.x ? BANNER_MAX.y : BANNER_MIN.y);
			int halfScreenHeight = Screen.height / 2;
			
			if(Screen.width > BANNER_MAX.x)
			{
				bannerHeight = (int)(Screen.width * (BANNER_MAX.y / BANNER_MAX.x));
			}
			
			// On devices the width-based result is replaced by 50 scaled by DPI/160, for example
			// 100 px at 320 DPI.
			if(!Application.isEditor)
			{
				Debug.Log("GameManager::BannerHeight - DPI: " + Screen.dpi);
				bannerHeight = (int)(50f * Screen.dpi / 160f);
			}
			
			float uiButtonYPosition = UIManager.NavBarDefaultBottomY;
			// Maps the nav bar's world Y to a pixel distance from screen centre; with Y -0.9,
			// ortho size 1 and half height 480 this is 432.
			int uiButtonYPositionScreenSpace = Math.Abs((int)(uiButtonYPosition * Camera.main.orthographicSize * halfScreenHeight));
			
			int deltaToBanner = halfScreenHeight - uiButtonYPositionScreenSpace;
			
			// Only the part of the banner overlapping the space below the nav bar counts: 100 -
			// (480 - 432) = 52 px, back to world units 52/480 ≈ 0.108, then divided by the UI
			// scale; a scale of 0.002 gives 54 after truncation.
			float initialAdjustment = Mathf.Max(bannerHeight - deltaToBanner, 0);
			float adjustment = initialAdjustment / (halfScreenHeight * Camera.main.orthographicSize);
			
			adjustment /= GameScaler.FinalScale.y;
			
			cachedBannerAdHeight = (int)(adjustment);
			
			Debug.Log("GameManager::BannerAdHeight - Screen Width = " + Screen.width + ", Screen Height = " + Screen.height + ", UI Button Y (world) = " + uiButtonYPosition + ", UI Button Y (screen) = " + uiButtonYPositionScreenSpace + ", Half Screen Height = " + halfScreenHeight + ", Banner Height = " + bannerHeight + ", Delta = " + deltaToBanner + ", Initial Adjustment = " + initialAdjustment + ", Ortho Size = " + Camera.main.orthographicSize + ", Screen Scale Y = " + GameScaler.FinalScale.y + ", Final Adjustment = " + cachedBannerAdHeight);
			return cachedBannerAdHeight;
		}
	}
	
	public static BradaNo.SwapDrop.Web.Contracts.PokerTableResponse CurrentTable
	{
		get
		{
			return TableManager.GetTableByID(currentTableId);
		}
		
		set
		{
			// Only the id is stored; the getter looks the table up again through TableManager, and
			// null stores -1.
			if(value != null)
			{
				currentTableId = value.TableId;
			}
			else
			{
				currentTableId = -1;
			}
		}
	}
	
	public static int CurrentTableID { get { return currentTableId; } }
	/// <summary>
	/// True with no current table or a table id of -1 or lower.
	/// </summary>
	public static bool IsSoloGame { get { return CurrentTable == null || CurrentTable.TableId <= -1; } }
	
	public static int GameScore
	{
		get
		{
			return _gameScore;
		}
		
		set
		{
			// Negative scores clamp to 0; the event fires on every set, even when the value does
			// not change.
			if(value < 0)
			{
				value = 0;
			}
			
			_gameScore = value;
		
			if(GameScoreUpdated != null)
			{
				GameScoreUpdated();
			}
		}
	}
	
	public static float ScoreMultiplier
	{
		get
		{
			return _scoreMultiplier;
		}
		
		set
		{
			_scoreMultiplier = value;
			
			// Clamped to a floor of 1.
			if(_scoreMultiplier < 1f)
			{
				_scoreMultiplier = 1f;
			}
		}
	}
	
	public static int MovesRemaining
	{
		get
		{
			return movesRemaining;
		}
		
		set
		{
			int oldValue = movesRemaining;
			
			// With move mode off the set is ignored and the count stays as it was.
			if(ScenarioManager.GameplaySettings.MoveMode.enabled)
			{
				movesRemaining = Mathf.Max(value, 0);
			}

			// The event fires only on a real decrease, for example 3 to 2, not on increases or a
			// clamped 0 to 0.
			if(movesRemaining < oldValue)
			{
				if(MovesDecremented != null)
				{
					MovesDecremented();
				}
			}
		}
	}
	
	#endregion	
	
	#region Events
	
	public static event Action GameScoreUpdated;
	public static event Action MovesDecremented;
	
	#endregion
	
	#region Editor Tweaked Variables
	
	public int gameLength = 60;
	public Vector2 Dimensions = new Vector2(5, 5);
	public int maxTableSize = 20;

	public float facebookLoginTimeout = 5f;
	
	public CardManager _cardManager;
	public SoundManager _soundManager;
	public TouchManager _touchManager;
	public MultiplierManager _multiplierManager;
	public ChipManager _chipManager;
	
	[SerializeField] private bool killApplicationOnException = false;
	[SerializeField] private bool sendExceptionsToServer = false;
	
	public bool clearUserData = false;
	public bool disableFirstTimeScreenTutorials = false;
	
	public bool testAdsInEditor = false;
	public bool allowCombos = true;
	
	public string androidGameUrl = "market://details?id=com.bradanostudios.pokerpuzzle";
	public string iOSPre7GameUrl = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=446431147";
	public string iOSPost7GameUrl = "itms-apps://itunes.apple.com/app/id446431147";
	public string pcGameUrl = "http://bradanostudios.com/";

	#endregion
	
	#region Constants
	
	public const int InternetTimeout = 5;
	public const int InternetRetries = 1;
	
	#endregion
	
	private string quitErrorMessage = null;
	
	/// <summary>
	/// Starts at -10 so the first exception, even at time 0, is more than InternetTimeout (5)
	/// seconds later and can be reported.
	/// </summary>
	private float lastExceptionTime = -10f;
	
	private static GameManager instance = null;
	
	#region Fields
	
	private static int cachedBannerAdHeight = -1;
	
	private static int currentTableId = -1;
	
	#endregion
	
	#region Game State Members
	
	#region Score Multiplier
	private static int _gameScore;
	private static float _scoreMultiplier;
	#endregion
	
	private static int movesRemaining;
	
	#endregion

	#region Monobehaviors

	void Awake()
	{
		Application.targetFrameRate = 60;

		// A duplicate only logs; instance is overwritten, so the newest GameManager serves the
		// static properties.
		if(instance != null)
		{
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		}
		instance = this;
		
		LogManager.RegisteredExceptionCallback(OnExceptionRaised);
		
		// Clears the table id to -1, so the game starts as solo.
		CurrentTable = null;
		
		// Both branches set the language to English; any other system language falls back to it.
		switch(Application.systemLanguage)
		{
		case SystemLanguage.English:
		{
			Localization.language = Application.systemLanguage.ToString();
		} break;
		
		default:
		{
			Localization.language = SystemLanguage.English.ToString();
		} break;
		}
		
		//	Game Components
		GameBoard = new GameBoard(BoardDimensions);
		// CardManager and BoardDimensions read through instance, so this setup must follow its
		// assignment above.
		CardManager.Initialize();
		VFXManager = new VFXManager();
		// The timer gets the inspector game length, 60 by default, and is advanced each frame in
		// Update.
		TimeManager = new TimeManager(GameLength);
		
		// Keeps the device screen from dimming or locking during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		LoadUserData();
	}
	
	void Update()
	{
		TimeManager.Update(Time.deltaTime);
		
		VFXManager.UpdateMinor(Time.deltaTime);
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	void OnApplicationPause(bool pauseState)
	{
		// On resume, table data is refreshed only for an online player whose data has already
		// loaded.
		if(!pauseState && UserData.IsOnlinePlayer && UserData.IsUserDataLoaded)
		{
			TableManager.RetrieveUserTables();
		}
	}
	
	void OnApplicationQuit()
	{
		if(!string.IsNullOrEmpty(quitErrorMessage))
		{
			Debug.LogError(quitErrorMessage);
		}	
	}
	
	private void OnExceptionRaised(string stringifiedException)
	{
		// The message is only logged on quit; with neither flag set it keeps its previous value.
		if(sendExceptionsToServer && killApplicationOnException)
		{
			quitErrorMessage = "An exception occured. Killing application and attempting to send log to the developer.";
		}
		else if(sendExceptionsToServer)
		{
			quitErrorMessage = "An exception occured. Attempting to send log to the developer.";
		}
		else if(killApplicationOnException)
		{
			quitErrorMessage = "An exception occured. Killing application.";
		}
		
		// Reports are throttled: one is sent only if more than 5 seconds passed since the previous
		// exception, and the timestamp below updates even when nothing is sent, so a burst of
		// exceptions under 5 s apart sends only the first.
		if(sendExceptionsToServer && Time.realtimeSinceStartup - lastExceptionTime > InternetTimeout)
		{
			CrashReport crashReport = new CrashReport(stringifiedException);
		
			BradaNo.SwapDrop.Web.Contracts.LogExceptionCommand command = new BradaNo.SwapDrop.Web.Contracts.LogExceptionCommand()
			{
				Data = JsonWriter.Serialize(crashReport)
			};
		
			WebServiceManager.ExecuteUncheckedCommand<BradaNo.SwapDrop.Web.Contracts.DtoBase>(command, null, true, InternetTimeout, InternetRetries);
		}
		
		lastExceptionTime = Time.realtimeSinceStartup;

		if(killApplicationOnException)
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Unlike exception handling, this sends without throttling and quits only on request.
	/// </summary>
	public static void ReportCrash(CrashReport report, bool quit)
	{
		if(instance.sendExceptionsToServer)
		{
			BradaNo.SwapDrop.Web.Contracts.LogExceptionCommand command = new BradaNo.SwapDrop.Web.Contracts.LogExceptionCommand()
			{
				Data = JsonWriter.Serialize(report)
			};
		
			WebServiceManager.ExecuteUncheckedCommand<BradaNo.SwapDrop.Web.Contracts.DtoBase>(command, null, true, InternetTimeout, InternetRetries);
		}
		
		if(quit)
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Subscribes both handlers before loading; each handler removes both, so a load attempt gets
	/// one outcome and retries do not stack subscriptions.
	/// </summary>
	private static void LoadUserData()
	{
		UserData.UserDataLoadSuccess += UserDataRetrievalSuccessHandler;
		UserData.UserDataLoadFailure += UserDataRetrievalFailureHandler;
		
		UserData.LoadUserData(false, false);
	}
	
	private static void UserDataRetrievalSuccessHandler()
	{
		UserData.UserDataLoadSuccess -= UserDataRetrievalSuccessHandler;
		UserData.UserDataLoadFailure -= UserDataRetrievalFailureHandler;
	}
	
	private static void UserDataRetrievalFailureHandler()
	{
		UserData.UserDataLoadSuccess -= UserDataRetrievalSuccessHandler;
		UserData.UserDataLoadFailure -= UserDataRetrievalFailureHandler;
		
		MessagePopup.Buttons buttons = MessagePopup.Buttons.Confirm | MessagePopup.Buttons.Cancel;
		// Offers a retry with confirm and cancel buttons; the answer goes to RepromptLoginCB.
		MessagePopup.Activate(Localization.Get("288"), Localization.Get("350"), (uint)buttons, RepromptLoginCB, Localization.Get("348"), Localization.Get("349"));
	}
	
	private static void RepromptLoginCB(MessagePopup.Responses response)
	{
		if(response == MessagePopup.Responses.Ok)
		{
			LoadUserData();
		}
		else
		{
			// Any other answer loads again with a different first flag and without the handlers,
			// so its outcome brings no further popup.
			UserData.LoadUserData(true, false);
		}
	}
	
	#endregion
}
