using System; 
using System.Collections.Generic; 
using UnityEngine; 
 
/// <summary>
/// Base for a screen that slides its tweened children in and out, makes room for banner ads, and
/// runs a first-visit scenario once per screen type.
/// </summary>
public class GameScreen : MonoBehaviour
{
	public const string AD_SPACE = "GameScreenBannerAds";
 
	#region Members
	[SerializeField]
	private bool returnHomeOnPlayerChange;
	[SerializeField]
	private List<UIElement> UIElementsToShow;
	[SerializeField]
	private List<NavButtonSettings> UINavButtonsToShow; 
	[SerializeField]
	private TweenPosition[] objectsToTransition;  
	[SerializeField]
	protected Scenario firstTimeVisitScenario;  //designates a scenario that the user should be introduced to the first time he reaches this screen
	[SerializeField]
	protected bool showBannerAds;
	public static float minimumTransitionDelay;
	public bool allowTransitions = true;
	public bool allowReturnWithBackButton = true;
	protected Dictionary<string, NavButtonSettings> navButtonDict = new Dictionary<string, NavButtonSettings>();
	/// <summary>
	/// Resting local positions captured by StoreObjectsToTransition; every slide starts or ends
	/// here, so it must be filled before any transition.
	/// </summary>
	protected Dictionary<TweenPosition, Vector3> objectsToTransitionDic = new Dictionary<TweenPosition, Vector3>();
	/// <summary>
	/// Extra offset per tween added on top of the resting position while banner-ad space is made;
	/// an entry is removed when the space is restored.
	/// </summary>
	protected Dictionary<TweenPosition, Vector3> objectsToTransitionDicDelta = new Dictionary<TweenPosition, Vector3>();
	
	protected bool isPreloading;
	private Action onPreloadSuccess;
	private Action onPreloadFailure;
	#endregion
	#region Properties
	public event System.Action TransitionComplete;
	
	public static float transitionDuration = 0.5f;
	
	public static float maximumTransitionDelay = 0.2f;
 
	/// <summary>
	/// If this flag is set to true, then we should display a tutorial to the player for this screen.
	/// This overrides the GameManager.DisableFirstTimeScreenTutorials flag.
	/// </summary>
	protected bool ShouldActivateFirstTimeVisitScenario
	{
		// Outside the editor the cheat flag is ignored, and a null scenario always yields false.
		get 
		{ 
			//if this screen HAS a scenario we would show the first time visiting the screen AND we're in testing mode saying we should ALWAYS show the tutorial, then return true
			if(firstTimeVisitScenario != null)
			{
				if( Application.isEditor && CheatManager.ForceFirstTimeVisitTutorials)
				{
					return true;
				}
			}		
	 
			//otherwise, only show the scenario is the flag that says don't show tutorials is not true, the scenario exists AND this is the first time we're visiting the screen
			return !GameManager.DisableFirstTimeScreenTutorials && firstTimeVisitScenario != null && UserData.IsFirstTimeOnCurrentScreen(ScreenType);
		}
	}
 
	/// <summary>
	/// Returns TRUE if a first time visit scenario is currently running
	/// </summary>
	public bool IsFirstTimeScenarioActive { get; private set; }
 
	public bool ShowBannerAds
	{
		// Banners stay hidden while a first-visit tutorial is due, so they only appear once the
		// tutorial has been logged.
		get { return showBannerAds && !UserData.DisableAllAds && UserData.EnableBannerAds && !ShouldActivateFirstTimeVisitScenario; }
	}
 	
	public GameScreenType ScreenType { get; set; }
	#endregion
	public void SetupBannerAdCallbacks()
	{
		AdManager.onAdAppear += CreateSpaceForBannerAds;
		AdManager.onAdRemoved += RemoveSpaceForBannerAds;
	}
	
	public void DisableBannerAdCallbacks()
	{
		AdManager.onAdAppear -= CreateSpaceForBannerAds;
		AdManager.onAdRemoved -= RemoveSpaceForBannerAds;
	}
	
	/// <summary>
	/// Objects already moved for ads; the Contains checks keep a second call from shifting an
	/// object twice.
	/// </summary>
	private List<GameObject> bannerAdAdjustedObjs = new List<GameObject>();
	protected void ShrinkScrollingListsForBannerAds()
	{
		if(ShowBannerAds && !bannerAdAdjustedObjs.Contains(gameObject))
		{
			bannerAdAdjustedObjs.Add(gameObject);
			ScrollingList[] lists = gameObject.GetComponentsInChildren<ScrollingList>(true);
			if(lists != null)
			{
				for(int i = 0; i < lists.Length; i++)
				{
					lists[i].ShrinkForBannerAds();
					
					//if the parent should transition back out, the centered list has a specific shift we have to do because we're pushing it ooutside its frame
					TweenPosition[] tweens = lists[i].gameObject.GetComponents<TweenPosition>();
					// Only the first TweenPosition on the list is given the delta; the list moves
					// by half the banner height, e.g. a 100-unit banner gives a 50-unit shift.
					TweenPosition tween = (tweens != null && tweens.Length > 0) ? tweens[0] : null;
					if(tween != null && objectsToTransitionDic.ContainsKey(tween))
					{
						objectsToTransitionDicDelta[tween] = new Vector3(0, GameManager.BannerAdHeight/2, 0);
					}
				}
			}
		}
	}
	
	protected void MoveItemForBannerAds(GameObject obj)
	{
		if(ShowBannerAds && !bannerAdAdjustedObjs.Contains(obj))
		{
			bannerAdAdjustedObjs.Add(obj);
			// Raises the object by the full banner height; RestoreItemFromBannerAds subtracts the
			// same amount, so calls must be paired.
			Vector3 pos = obj.transform.localPosition; pos.y += GameManager.BannerAdHeight;
			obj.transform.localPosition = pos;
			
			//if the parent should transition back out, the centered list has a specific shift we have to do because we're pushing it ooutside its frame
			TweenPosition[] tweens = obj.GetComponentsInChildren<TweenPosition>(true);
			TweenPosition tween = (tweens != null && tweens.Length > 0) ? tweens[0] : null;
			if(tween != null && objectsToTransitionDic.ContainsKey(tween))
			{
				objectsToTransitionDicDelta[tween] = new Vector3(0, GameManager.BannerAdHeight, 0);
			}
		}
	}
	
	protected void RestoreScrollingListsFromBannerAds()
	{
		if(bannerAdAdjustedObjs.Contains(gameObject))
		{
			bannerAdAdjustedObjs.Remove(gameObject);
			ScrollingList[] lists = gameObject.GetComponentsInChildren<ScrollingList>(true);
			if(lists != null)
			{
				for(int i = 0; i < lists.Length; i++)
				{
					lists[i].RestoreSizeFromBannerAds();
					
					//if the parent should transition back out, the centered list has a specific shift we have to do because we're pushing it ooutside its frame
					TweenPosition[] tweens = lists[i].gameObject.GetComponents<TweenPosition>();
					TweenPosition tween = (tweens != null && tweens.Length > 0) ? tweens[0] : null;
					if(tween != null && objectsToTransitionDicDelta.ContainsKey(tween))
					{
						objectsToTransitionDicDelta.Remove(tween);
					}
				}
			}
		}
	}
	
	protected void RestoreItemFromBannerAds(GameObject obj)
	{
		if(bannerAdAdjustedObjs.Contains(obj))
		{
			bannerAdAdjustedObjs.Remove(obj);
			Vector3 pos = obj.transform.localPosition; pos.y -= GameManager.BannerAdHeight;
			obj.transform.localPosition = pos;
			
			//if the parent should transition back out, the centered list has a specific shift we have to do because we're pushing it ooutside its frame
			TweenPosition[] tweens = obj.GetComponentsInChildren<TweenPosition>(true);
			TweenPosition tween = (tweens != null && tweens.Length > 0) ? tweens[0] : null;
			if(tween != null && objectsToTransitionDic.ContainsKey(tween))
			{
				objectsToTransitionDicDelta.Remove(tween);
			}
		}
	}
 	
	public void HandleAds ()
	{
		if(ShowBannerAds)
			AdManager.TurnOnAd(AD_SPACE);
		else
			AdManager.TurnOffAd(AD_SPACE);
	}
 
	
	protected virtual void Awake()
	{
		IsFirstTimeScenarioActive = false;
		
		if(Application.isEditor && !GameManager.TestAdsInEditor)
			showBannerAds = false;
		
		foreach(NavButtonSettings navButtonSetting in UINavButtonsToShow)
		{
			if(!string.IsNullOrEmpty(navButtonSetting.key))
				navButtonDict[navButtonSetting.key] = navButtonSetting;
		}
	}
 
	public void StoreObjectsToTransition()
	{
		// Throws if objectsToTransition is unassigned; call once, before positions are changed by
		// any slide.
		for(int i = 0; i < objectsToTransition.Length; i++)
		{
			objectsToTransition[i].duration = transitionDuration;
			objectsToTransitionDic[objectsToTransition[i]] = 
				objectsToTransition[i].transform.localPosition;
 
		}
	}
	
	/// <summary>
	/// Subclasses that override OnPreloadScreen must end with OnPreloadSuccess or OnPreloadFailure,
	/// or the caller is never told.
	/// </summary>
	public virtual void PreloadScreen(Action onSuccess, Action onFailure)
	{
		isPreloading = true;
		onPreloadSuccess = onSuccess;
		onPreloadFailure = onFailure;
		
		OnPreloadScreen();
	}
	
	protected virtual void OnPreloadSuccess()
	{
		isPreloading = false;
		// Clears the stored callback before calling it so a nested PreloadScreen from inside the
		// callback keeps its own callback.
		Action success = onPreloadSuccess;
		onPreloadSuccess = null;
		success();
	}
	
	protected virtual void OnPreloadFailure()
	{
		isPreloading = false;
		Action failure = onPreloadFailure;
		onPreloadFailure = null;
		failure();
	}
 
	public virtual void TransitionIn(bool forward)
	{		
		foreach(TweenPosition obj in objectsToTransitionDic.Keys)
		{
			obj.from = objectsToTransitionDic[obj] + 
				1.5f * Screen.width * (forward ? Vector3.right : Vector3.left);
			obj.to = objectsToTransitionDic[obj];
			// Random per-object delay staggers the slide; the end is scheduled at duration plus
			// the maximum delay so the last object has finished.
			obj.delay = UnityEngine.Random.Range(minimumTransitionDelay, maximumTransitionDelay);
			
			//if we're transitioning in a modified list (e.g. small list), we have to add that delta back in
			if(objectsToTransitionDicDelta.ContainsKey(obj))
			{
				obj.from += objectsToTransitionDicDelta[obj];
				obj.to += objectsToTransitionDicDelta[obj];
			}
			
			obj.ResetToBeginning();
			obj.Play(true);
		}
		
		foreach(Transform obj in transform)
			obj.gameObject.SetActive(true);
	
		SetUIComponents();
		OnEnableScreen();
		
		// Subscribed here and removed in TransitionOut and DisableScreen so only the visible
		// screen reacts to a player change.
		UserData.UserRetrievedFromServer += UserRetrievedFromServerHandler;
		
		// Tutorial and ads start only after the slide has had time to finish.
		this.Invoke("CompleteTransitionIn", transitionDuration + maximumTransitionDelay);
	}
	
	protected virtual void CompleteTransitionIn()
	{
		if(TransitionComplete != null)
			TransitionComplete();
	
		HandleAds();	
		InitializeFirstTimeVisitScenario();
	}
 
	public virtual void TransitionOut(bool forward)
	{
		foreach(TweenPosition obj in objectsToTransitionDic.Keys)
		{
			obj.from = objectsToTransitionDic[obj];
			obj.to = objectsToTransitionDic[obj] + 
				1.5f * Screen.width * (forward ? Vector3.left : Vector3.right);
			obj.delay = UnityEngine.Random.Range(minimumTransitionDelay, maximumTransitionDelay);
			
			//if we're transitioning in a modified list (e.g. small list), we have to add that delta back in
			if(objectsToTransitionDicDelta.ContainsKey(obj))
			{
				obj.from += objectsToTransitionDicDelta[obj];
				obj.to += objectsToTransitionDicDelta[obj];
			}
			
			obj.ResetToBeginning();
			obj.Play(true);
		}
 
		// Unsubscribe now rather than in DisableScreen so a player change mid-slide does not
		// navigate from a leaving screen.
		UserData.UserRetrievedFromServer -= UserRetrievedFromServerHandler;
		
		this.Invoke("DisableScreen", 
			transitionDuration + maximumTransitionDelay);
 
	}
 
	/// <summary>
	/// Shows the screen at once with no slide, snapping tweens to their resting positions plus any
	/// ad delta.
	/// </summary>
	public virtual void EnableScreen()
	{
		HandleAds();
	
		foreach(TweenPosition obj in objectsToTransitionDic.Keys)
		{
			obj.transform.localPosition =  objectsToTransitionDic[obj];
			obj.to =  objectsToTransitionDic[obj];
			
			if(objectsToTransitionDicDelta.ContainsKey(obj))
			{
				obj.transform.localPosition = objectsToTransitionDicDelta[obj] + objectsToTransitionDic[obj];
				obj.to = objectsToTransitionDicDelta[obj] + objectsToTransitionDic[obj];
			}
		}
		
		
		foreach(Transform obj in transform)
			obj.gameObject.SetActive(true);
 
		SetUIComponents();
		OnEnableScreen();
		
		InitializeFirstTimeVisitScenario();
		
		UserData.UserRetrievedFromServer += UserRetrievedFromServerHandler;
	}
 
	public virtual void DisableScreen()
	{
		UserData.UserRetrievedFromServer -= UserRetrievedFromServerHandler;
		OnDisableScreen();
		
		DeinitializeFirstTimeVisitScenario();
 
		foreach(Transform obj in transform)
			obj.gameObject.SetActive(false);
	}
 
	public virtual void GoBack()
	{
		ScreenManager.GoBack (GameScreenType.None);
	}
	
	public virtual void GoToInbox()
	{
		ScreenManager.GoToScreen (GameScreenType.Inbox, true);
	}
	
	private void UserRetrievedFromServerHandler()
	{
		//full screen rests cause major pain around here, so we're going to go back to the home screen to keep life smooth
		if(returnHomeOnPlayerChange && UserData.DidChangePlayerOnLastRetrieve)
		{
			ScreenManager.GoBack (GameScreenType.Home);
		}
	}
	
	/// <summary>
	/// Initializes the first time visit scenario.
	/// </summary>
	private void InitializeFirstTimeVisitScenario()
	{
		if(ShouldActivateFirstTimeVisitScenario)
		{
			firstTimeVisitScenario.Initialize();
			IsFirstTimeScenarioActive = true;
			
			// Logging makes later visits skip the tutorial, and ShowBannerAds turn true from then
			// on.
			UserData.LogFirstTimeVisitOnCurrentScreen(ScreenType);
		}
	}
	
	private void DeinitializeFirstTimeVisitScenario()
	{
		if(IsFirstTimeScenarioActive && firstTimeVisitScenario != null)
		{
			// Cleared before Deinitialize because that call may move to the next screen and
			// re-enter screen logic.
			IsFirstTimeScenarioActive = false; //needs to be before the DeInitialize call because we may be moving to the next screen
			firstTimeVisitScenario.Deinitialize();
		}
	}
 
	#region overrideable methods
	
	protected virtual void SetUIComponents()
	{
		UIManager.SetActiveUIElements(UIElementsToShow);
		UIManager.SetActiveNavButtons(UINavButtonsToShow);
	}
 
	public virtual void OnPreloadScreen()
	{
		onPreloadSuccess();
	}
	
	protected virtual void OnEnableScreen()
	{
	}
	
	protected virtual void OnDisableScreen()
	{
	}
	
	public virtual void CreateSpaceForBannerAds()
	{
	}
	
	public virtual void RemoveSpaceForBannerAds()
	{
	}
	#endregion
}
