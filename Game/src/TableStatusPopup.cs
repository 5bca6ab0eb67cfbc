/*
 * Queues and shows end-of-table result popups. RegisterWin or RegisterLoss builds a ResultsData
 * from the stored table history and starts a coroutine on the win or loss instance, which waits
 * frame by frame until IsAppropriateTimeForPopup allows it. InitializeAndLoadFacebookData then
 * copies the data into fields, fetches Facebook users for multiplayer tables, and calls Activate,
 * which fills the rank rows and tweens the panel in. AnimateOut tweens it back and Deactivate
 * clears the rows. The static isPopupActive and queueSize are shared by both instances, so a popup
 * that is loading or on screen holds back every queued one. Subclasses hook in through the four
 * virtual methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BradaNo.SwapDrop.Web.Contracts;

public class TableStatusPopup : MonoBehaviour
{
	/// <summary>
	/// Dimming blocker, shown in Activate and hidden again in Deactivate.
	/// </summary>
	[SerializeField]
	private DarkInputBlocker blocker;

	/// <summary>
	/// Row 0 is always the local user; rows 1 and up show topPlacers in place order.
	/// </summary>
	[SerializeField]
	private TableRankBarItem[] tableUsersItems;

	[SerializeField]
	private UILabel tableName;

	[SerializeField]
	private GameObject root;

	[SerializeField]
	private TweenPosition tween;


	/// <summary>
	/// Snapshot carried through the queue coroutine and copied into the fields below only when its
	/// turn comes, so later registrations can't overwrite a waiting result.
	/// </summary>
	protected class ResultsData
	{
		public TableHistory     tableHistory;

		public bool             isSinglePlayer;
		public bool             isWin;

		public int              place;
		public int              tier;
		public int              reward;

		public int[]                 topPlacers;
		public int[]                 topScores;
		public int                   userScore;
	}

	/// <summary>
	/// Result currently shown; overwritten on each activation and read by subclasses such as the
	/// share and reward logic.
	/// </summary>
	protected TableHistory  tableHistory;

	protected int           place;
	protected int           tier;
	protected int           reward;

	protected int[]         topPlacers;
	protected int[]         topScores;
	protected int           userScore;

	protected bool          isSinglePlayer;

	/// <summary>
	/// One instance of each kind, set in Awake according to IsWinPopup; Register dereferences them,
	/// so both must have woken before any result is registered.
	/// </summary>
	private static TableStatusPopup tableLossPopup;
	private static TableStatusPopup tableWinPopup = null;

	/// <summary>
	/// Number of QueuePopup coroutines still waiting for their turn.
	/// </summary>
	private static int queueSize;
	/// <summary>
	/// Makes the event subscription and reset run once, even though both instances call Awake.
	/// </summary>
	private static bool isStaticInit;

	private static bool isPopupActive;
    /// <summary>
    /// Stays false until UserData.GameDataReceived fires; nothing shown here sets it back.
    /// </summary>
    private static bool isReadyToShowPopups;


	private void Awake()
	{
		if (IsWinPopup())
		{
			tableWinPopup = this;
		}
		else
		{
			tableLossPopup = this;
		}

		// Panel stays hidden until Activate.
		root.SetActive(false);

		if (!isStaticInit)
		{
			UserData.GameDataReceived += GameDataLoaded;
			queueSize = 0;
			isStaticInit = true;
			isPopupActive = false;
		}
	}

	protected virtual bool IsWinPopup()
	{
		return false;
	}

	protected virtual void ActivateInternal()
	{

	}

	protected virtual void ArrivedOnScreen()
	{

	}

	protected virtual void AnimateOutInternal()
	{

	}

	protected virtual void DeactivateInternal()
	{

	}

	/// <summary>
	/// Polled once per frame by each waiting coroutine.
	/// </summary>
	private static bool IsAppropriateTimeForPopup()
	{
		if (!isReadyToShowPopups || isPopupActive)
		{
			return false;
		}

		if (ReferenceManager.Object.PurchaseChipsPopup.IsPopupActive)
		{
			return false;
		}

		// Popups only appear on screens other than Gameplay, MainMenu or Changing.
		return ScreenManager.CurrentScreen != GameScreenType.Gameplay && ScreenManager.CurrentScreen != GameScreenType.MainMenu && ScreenManager.CurrentScreen != GameScreenType.Changing;
	}

	private void InitializeAndLoadFacebookData(ResultsData data)
	{
		// Set before the asynchronous Facebook fetch so queued popups keep waiting during loading;
		// Activate's early return and LoadInfoFailedHandler clear it.
		isPopupActive = true;

		tableHistory 		= data.tableHistory;

		place 				= data.place;
		tier 				= data.tier;

		reward 				= data.reward;

		topPlacers 			= data.topPlacers;
		topScores 			= data.topScores;

		isSinglePlayer		= data.isSinglePlayer;

		userScore 			= data.userScore;

		if (isSinglePlayer)
		{
			Activate();
			return;
		}

		// In the editor, ids not yet cached get a fixed local FacebookUser entry and the popup
		// activates without any network request.
		if (Application.isEditor)
		{
			foreach (TableHistory.PlayerData pd in tableHistory.players)
			{
				if (!SocialMediaManager.FacebookUserCache.ContainsKey(pd.facebookId))
				{
					SocialMediaManager.FacebookUserCache.Add(pd.facebookId, new FacebookUser()
					{
						FullName = "Some Dude",
						FirstName = "Some",
						LastName = "Dude",
						Id = pd.facebookId,
						HasPlayed = true,
						PictureUrl = string.Empty
					});
				}
			}

			Activate();

			return;
		}


		// Both result handlers hide this loading screen again.
		UIManager.ToggleUIElement(UIElement.LoadingScreen, true);

		SocialMediaManager.RetrieveFacebookUsers
		(
			tableHistory.players.Select( (TableHistory.PlayerData p) => p.facebookId ).ToList(),
			LoadInfoSuccessHandler,
			LoadInfoFailedHandler
		);
	}

	/// <summary>
	/// userList is not read; SetPortraitEntry looks names up in FacebookUserCache instead.
	/// </summary>
	private void LoadInfoSuccessHandler(IEnumerable<FacebookUser> userList)
	{
		UIManager.ToggleUIElement(UIElement.LoadingScreen, false);

		Activate();
	}

	/// <summary>
	/// On failure the result is dropped without showing; clearing isPopupActive lets the next
	/// queued popup proceed.
	/// </summary>
	private void LoadInfoFailedHandler()
	{
		List<string> failedUserFids = tableHistory.players.Select( (TableHistory.PlayerData p) => p.facebookId ).ToList();

		Debug.LogWarning("TableStatusPopup::LoadInfoFailedHandler - Failed to retrieve facebook data for these ids: ");
		foreach(string userFid in failedUserFids)
		{
			Debug.LogWarning("TableStatusPopup::LoadInfoFailedHandler - ----> Id: " + userFid);
		}

		isPopupActive = false;

		UIManager.ToggleUIElement(UIElement.LoadingScreen, false);
	}

	/// <summary>
	/// Linear search of the table's players; returns null when the id isn't among them, and
	/// Activate then passes an empty Facebook id.
	/// </summary>
	private TableHistory.PlayerData GetUserByID(int userId)
	{
		foreach (TableHistory.PlayerData p in tableHistory.players)
		{
			if (p.userId == userId)
			{
				return p;
			}
		}

		return null;
	}


	/// <summary>
	/// Name precedence is the logged-in user's own Facebook first name, then a cached Facebook
	/// first name, then one of two localized strings chosen by whether userId is the local user.
	/// Scores use "N0", so 1234567 reads 1,234,567 under an en-US culture. A reward of zero or less
	/// hides both the amount and the coin.
	/// </summary>
	private void SetPortraitEntry(TableRankBarItem entry, int userId, string facebookId, int userScore, int userPlace, int userReward)
	{
		entry.user = null;
		entry.userName.enabled = true;

		if (UserData.FacebookData != null && facebookId == UserData.FacebookData.Id)
		{
			entry.userName.text = UserData.FacebookData.FirstName;
		}
		else if (facebookId != string.Empty && SocialMediaManager.FacebookHasBeenInitialized && SocialMediaManager.FacebookUserCache.ContainsKey(facebookId))
		{
			entry.userName.text = SocialMediaManager.FacebookUserCache[facebookId].FirstName;
		}
		else if (userId == UserData.UserID) 
		{
			entry.userName.text = Localization.Get("414");
		}
		else 
		{
			entry.userName.text = Localization.Get("315");
		}

		if (userId == UserData.UserID)
		{
			entry.SetLocalUserPicture();
		}
		else
		{
			entry.SetProfilePictureFromFacebookId(facebookId);
		}

		entry.scoreLabel.enabled = true;
		entry.scoreLabel.text = userScore.ToString("N0");

		entry.rankLabel.enabled = true;
		entry.rankLabel.text = userPlace.ToString();

		if (userReward > 0)
		{
			entry.rewardAmount.enabled = true;
			entry.rewardAmount.text = userReward.ToString("N0");
			entry.rewardCoin.enabled = true;
		}
		else
		{
			entry.rewardAmount.enabled = false;
			entry.rewardCoin.enabled = false;
		}
	}


	private void TurnOffPortraitEntry(TableRankBarItem entry)
	{
		entry.SetEmptyProfilePicture();
		entry.user = null;
		entry.userName.enabled = false;
		entry.scoreLabel.enabled = false;
		entry.rankLabel.enabled = false;
		entry.rewardAmount.enabled = false;
		entry.rewardCoin.enabled = false;
	}

	/// <summary>
	/// Bails out without showing if root or tableHistory is missing, clearing isPopupActive so the
	/// queue doesn't stall.
	/// </summary>
	private void Activate()
	{
		if (root == null || tableHistory == null)
		{
			isPopupActive = false;
			return;
		}

		root.SetActive(true);

		tableName.text = tableHistory.name;

		blocker.Show();

		string loggedInFid = UserData.FacebookData != null ? UserData.FacebookData.Id : string.Empty;
		// Row 0 shows the local user's own score, place and reward.
		SetPortraitEntry(tableUsersItems[0], UserData.UserID, loggedInFid, userScore, place, reward);

		// Fills rows 1 to Length-1 from topPlacers and topScores in parallel, so topScores must be
		// at least as long as topPlacers. Example: 4 rows and 2 placers fill rows 1 and 2; i = 2
		// turns row 3 off.
		for (int i = 0; i < tableUsersItems.Length - 1; i++)
		{
			if (i < topPlacers.Length)
			{
				int rewardChips = 0;

				// Single-player tables give only the first placer the user's own reward, which is
				// 0 for a loss because RegisterLoss leaves it unset; multiplayer rows compute it
				// from tier and place i + 1.
				if (isSinglePlayer && i == 0)
				{
					rewardChips = reward;
				}
				else if (!isSinglePlayer)
				{
					rewardChips = Rewards.GetRewardFromTierAndPlace(tier, i + 1);
				}

				TableHistory.PlayerData p = GetUserByID(topPlacers[i]);

				SetPortraitEntry(tableUsersItems[i + 1], topPlacers[i], p != null ? p.facebookId : string.Empty, topScores[i], i + 1, rewardChips);
            }
            else
            {
                TurnOffPortraitEntry(tableUsersItems[i + 1]);
            }
        }

		ActivateInternal();

		// Added as one-shot, so it fires for this forward play only and not again on the reverse
		// play.
		EventDelegate.Add(tween.onFinished, TweenForwardCB, true);
		tween.PlayForward();
	}

	private void TweenForwardCB()
	{
		ArrivedOnScreen();
	}

	/// <summary>
	/// AnimateOutInternal runs immediately, while Deactivate waits for the reverse tween to finish.
	/// </summary>
	public void AnimateOut()
	{
		EventDelegate.Add(tween.onFinished, TweenBackwardCB, true);
		tween.PlayReverse();

		AnimateOutInternal();
	}

	private void TweenBackwardCB()
	{
		Deactivate();
	}

	/// <summary>
	/// Clearing the flag first lets a waiting coroutine show the next popup on its next poll.
	/// </summary>
	private void Deactivate()
	{
		isPopupActive = false;

		blocker.Hide();

		root.SetActive(false);

		for (int i = 0; i < tableUsersItems.Length; i++)
		{
			TurnOffPortraitEntry(tableUsersItems[i]);
		}

		DeactivateInternal();
	}

	private static void GameDataLoaded()
	{
		isReadyToShowPopups = true;
	}

	/// <summary>
	/// Yields one frame per failed check. It runs on the target popup's MonoBehaviour.
	/// </summary>
	private static IEnumerator QueuePopup(ResultsData data, TableStatusPopup popup)
	{
        queueSize++;

        while (!IsAppropriateTimeForPopup())
        {
            yield return null;
        }

        popup.InitializeAndLoadFacebookData(data);

        queueSize--;
    }

    private static void Register(ResultsData data)
    {
        if (data.isWin)
        {
            tableWinPopup.StartCoroutine(QueuePopup(data, tableWinPopup));
        }
        else
        {
            tableLossPopup.StartCoroutine(QueuePopup(data, tableLossPopup));
        }
    }

    /// <summary>
    /// A negative table id marks a single-player table; the reward comes from tier and place.
    /// Registration is skipped with a warning if the history is missing or not synced.
    /// </summary>
    public static void RegisterWin(int _tableId, int _tier, int _place, int[] _topPlacers, int[] _topScores, int _userScore)
    {
        TableHistory table = UserData.GetTableHistory(_tableId);

        if (table == null || !table.hasValidTableData)
        {
            Debug.LogWarning("TableStatusPopup::RegisterWin - Don't have valid table history for table " + _tableId + ", " + (table == null ? "null" : "table was never synced."));
            return;
        }

        ResultsData data = new ResultsData()
        {
            tableHistory = table,

            isSinglePlayer = _tableId < 0,
            isWin = true,

            place = _place,
            tier = _tier,
            reward = Rewards.GetRewardFromTierAndPlace(_tier, _place),

            topPlacers = _topPlacers,
            topScores = _topScores,
            userScore = _userScore
        };

        Register(data);
    }

    /// <summary>
    /// Same checks as RegisterWin, but isWin and reward keep their defaults of false and 0.
    /// </summary>
    public static void RegisterLoss(int _tableId, int _tier, int _place, int[] _topPlacers, int[] _topScores, int _userScore)
    {
        TableHistory table = UserData.GetTableHistory(_tableId);

        if (table == null || !table.hasValidTableData)
        {
            Debug.LogWarning("TableStatusPopup::RegisterLoss - Don't have valid table history for table " + _tableId + ", " + (table == null ? "null" : "table was never synced."));
            return;
        }

        ResultsData data = new ResultsData()
        {
            tableHistory = table,

            isSinglePlayer = _tableId < 0,

            place = _place,
            tier = _tier,

            topPlacers = _topPlacers,
            topScores = _topScores,
            userScore = _userScore
        };

        Register(data);
    }

    /// <summary>
    /// True while a popup is loading or shown, or while any is still waiting in the queue.
    /// </summary>
    public static bool IsPopupActiveOrQueued()
    {
        return isPopupActive || queueSize > 0;
    }
}
