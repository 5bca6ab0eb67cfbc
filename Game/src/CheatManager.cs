/*
 * Gives the rest of the game debug switches set in the inspector, through static properties that
 * read one scene instance, along with public actions that change game, user and table state
 * directly or send cheat commands to the web service. The static getters reach the instance stored
 * by the first Awake, so such a component must have awoken before they are read. Several actions
 * reach non-public handlers by reflection to refresh UI that would not otherwise see the change.
 * Each instance also hooks the bonus-multiplier event to extend the final draw by its inspector
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class CheatManager : MonoBehaviour
{
	/// <summary>
	/// Minimal MatchBase that only carries a MatchType, so CompleteHotHand can build a match of the
	/// active hot-hand type without a real card match.
	/// </summary>
	private class DebugMatch : MatchBase
	{
		public DebugMatch(MatchType type)
		{
			base.Type = type;
		}
	}

	/// <summary>
	/// Two parallel rows, names first and ids second, paired by column; selectedPlayerFBIDIndex
	/// picks the same column from both, so it must stay between 0 and 5 and both rows must keep
	/// equal length.
	/// </summary>
	public static readonly string[][] playerFBIDs = new string[2][]
	{
		new string[6] { "Editor", "Tester One", "Tester Two", "Tester Three", "Tester Four", "Tester Five" },
		new string[6] { "1234", "100000000000001", "100000000000002", "100000000000003", "100000000000004", "100000000000005" }
	};

	[SerializeField]
	private bool forceHotHandType;

	[SerializeField]
	private MatchType hotHandType = MatchType.ThreeOfAKind;

	[SerializeField]
	private bool forceWebCallsToFail;

	[SerializeField]
	private bool forceFacebookCallsToFail;

	[SerializeField]
	private bool forceMatchIntensity;

	[SerializeField]
	private int matchIntensity;

	[SerializeField]
	private bool unlockFullProgression;

	[SerializeField]
	private int addFinalDrawAmount;

	[SerializeField]
	private bool networkDelayToggle;

	[SerializeField]
	private float networkDelay;

	[SerializeField]
	private ScalingPopup popup;

	[SerializeField]
	private bool forceScenarioFullReplay;

	[SerializeField]
	private bool forceFirstTimeVisitTutorials;

	[SerializeField]
	private bool disableMapScreenAutoScroll;

	[HideInInspector]
	public bool overrideKiipState;

	[HideInInspector]
	public bool kiipState = true;

	[HideInInspector]
	public int selectedPlayerFBIDIndex;

	/// <summary>
	/// Set by the first Awake only; every static getter except ForceUpdateTables reads through it.
	/// </summary>
	private static CheatManager instance;

	public static bool ForceHotHandType
	{
		get
		{
			return instance.forceHotHandType;
		}
	}

	public static MatchType HotHandType
	{
		get
		{
			return instance.hotHandType;
		}
	}

	public static bool ForceWebCallsToFail
	{
		get
		{
			// ANDed with Debug.isDebugBuild so the inspector flag has no effect in non-development
			// builds; ForceFacebookCallsToFail does the same.
			return Debug.isDebugBuild && instance.forceWebCallsToFail;
		}
	}

	public static bool ForceFacebookCallsToFail
	{
		get
		{
			return Debug.isDebugBuild && instance.forceFacebookCallsToFail;
		}
	}

	public static bool ForceMatchIntensity
	{
		get
		{
			return instance.forceMatchIntensity;
		}
	}

	public static int MatchIntensity
	{
		get
		{
			return instance.matchIntensity;
		}
	}

	public static bool UnlockFullProgression
	{
		get
		{
			return instance.unlockFullProgression;
		}
	}

	public static bool OverrideKiipState
	{
		get
		{
			return instance.overrideKiipState;
		}
	}

	/// <summary>
	/// Auto-property independent of the instance, so it can be set and read even with no
	/// CheatManager in the scene.
	/// </summary>
	public static bool ForceUpdateTables { get; set; }

	public static bool KiipState
	{
		get
		{
			return instance.kiipState;
		}
	}

	public static string SelectedPlayerName
	{
		get
		{
			return playerFBIDs[0][instance.selectedPlayerFBIDIndex];
		}
	}

	public static string SelectedPlayerFBID
	{
		get
		{
			return playerFBIDs[1][instance.selectedPlayerFBIDIndex];
		}
	}

	public static bool NetworkDelayToggle
	{
		get
		{
			return instance.networkDelayToggle;
		}
	}

	public static float NetworkDelay
	{
		get
		{
			return instance.networkDelay;
		}
	}

	public static bool ForceScenarioFullReplay
	{
		get
		{
			return instance.forceScenarioFullReplay;
		}
	}

	public static bool ForceFirstTimeVisitTutorials
	{
		get
		{
			return instance.forceFirstTimeVisitTutorials;
		}
	}

	public static bool DisableMapScreenAutoScroll
	{
		get
		{
			return instance.disableMapScreenAutoScroll;
		}
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogError("CheatManager::Awake - More than 1 instance of the CheatManager in the hierarchy.");
		}
		// Runs for duplicates too, so every CheatManager that awakes adds its own handler and each
		// one extends the final draw when the event fires; OnDestroy removes it again.
		CardgasmExtender.ApplyingBonusMultiplier += InteractiveGameplayEndedHandler;
	}

	private void OnDestroy()
	{
		CardgasmExtender.ApplyingBonusMultiplier -= InteractiveGameplayEndedHandler;
	}

	/// <summary>
	/// Called when CardgasmExtender raises ApplyingBonusMultiplier; adds the inspector amount to
	/// the multiplier through ExtendFinalDraw.
	/// </summary>
	private void InteractiveGameplayEndedHandler()
	{
		ExtendFinalDraw();
	}

	public void AddBonusScore(int amount)
	{
		GameManager.GameScore += amount;
	}

	public void CompleteChallenge(int index)
	{
		// Does nothing when there are no active challenges or index is past the end of the list.
		if (ScenarioManager.activeChallenges != null && ScenarioManager.activeChallenges.Count > index)
		{
			ScenarioManager.activeChallenges[index].CompleteThisChallenge();
		}
	}

	public void ShowPopup()
	{
		popup.Show();
	}

	public void FreezeMultiplier()
	{
		GameManager.MultiplierManager.Pause();
	}

	public void UnFreezeMultiplier()
	{
		GameManager.MultiplierManager.Unpause();
	}

	public void TriggerHotHand()
	{
		// Passes MatchType.None and null for both remaining arguments, so the trigger runs without
		// any match or card data.
		ScreenManager.GameplayScreen.HotHand.TriggerHotHand(MatchType.None, null, null);
	}

	public void CompleteHotHand()
	{
		// ScoreHasBeenAppliedHandler is non-public, so it is looked up by name through reflection;
		// renaming it or changing its parameters makes GetMethod return null or Invoke throw at
		// runtime.
		MethodInfo method = typeof(HotHand).GetMethod("ScoreHasBeenAppliedHandler", BindingFlags.NonPublic | BindingFlags.Instance);
		// Arguments mimic a scored hand: an empty card list and one DebugMatch of the currently
		// active hot-hand type.
		method.Invoke(ScreenManager.GameplayScreen.HotHand, new object[2]
		{
			new List<Card>(),
			new MatchBase[1] { new DebugMatch(HotHand.ActiveHand) }
		});
	}

	public void PauseTimer()
	{
		GameManager.TimeManager.PauseTimer(true);
	}

	public void UnpauseTimer()
	{
		GameManager.TimeManager.PauseTimer(false);
	}

	public void SendClearUserDataCommand()
	{
		DebugCheatCommand command = new DebugCheatCommand
		{
			userId = UserData.UserID,
			command = NotificationParser.CreateClearUserDataCheatNote()
		};
		// No success callback is passed, so the outcome of the command is not observed here.
		WebServiceManager.ExecuteUncheckedCommand<DtoBase>(command, null, true, 5, 1);
	}

	public void DebugFriendRequestCommand()
	{
		// Needs both the user's social data and an initialized social SDK; otherwise only a
		// warning is logged.
		if ((UserData.FacebookData != null) && SocialMediaManager.FacebookHasBeenInitialized)
		{
			SocialMediaManager.RetrieveFriendsList();
			List<string> friendIds = SocialMediaManager.FriendsList.Select((FacebookUser f) => f.Id).ToList();
			// The int overload of Random.Range excludes its upper bound, so the index falls
			// between 0 and Count − 1.
			string selectedFriend = friendIds[UnityEngine.Random.Range(0, friendIds.Count)];
			FriendRequestCommand friendRequestCommand = new FriendRequestCommand
			{
				name = UserData.Name,
				fromUserId = UserData.UserID,
				toFacebookIds = new List<string> { selectedFriend },
				itemId = 14
			};
			Debug.Log("CheatManager::DebugFriendRequestCommand - Friend request command sent.");
			// Two-step chain: the response is searched for a Sent request to the chosen friend
			// with the same itemId; if one is found, a cheat command carrying the user's own
			// social id and that requestId is sent, and its reply calls
			// ScreenManager.InboxScreen.SimulatePushNotification.
			WebServiceManager.ExecuteCommand<FriendRequestResponse>(friendRequestCommand, delegate(FriendRequestResponse response)
			{
				Debug.Log("CheatManager::DebugFriendRequestCommand - Friend request response received.");
				if (response.requests != null && response.requests.Count > 0)
				{
					FriendRequestData friendRequestData = response.requests.FirstOrDefault((FriendRequestData r) => r.state == FriendRequestData.RequestStates.Sent && r.facebookId == selectedFriend && r.itemId == 14);
					if (friendRequestData != null)
					{
						DebugCheatCommand grantCommand = new DebugCheatCommand
						{
							userId = UserData.UserID,
							command = NotificationParser.CreateFriendRequestCheatNote(UserData.FacebookData.Id, friendRequestData.requestId)
						};
						Debug.Log("CheatManager::DebugFriendRequestCommand - Sending cheat command to force grant, request id = " + friendRequestData.requestId);
						WebServiceManager.ExecuteUncheckedCommand<DtoBase>(grantCommand, delegate(DtoBase result)
						{
							Debug.Log("CheatManager::DebugFriendRequestCommand - Received cheat response, triggering push notification.");
							ScreenManager.InboxScreen.SimulatePushNotification();
						}, true, 5, 1);
					}
					else
					{
						Debug.LogWarning("CheatManager::DebugFriendRequestCommand - Friend request denied.");
					}
				}
				else
				{
					Debug.LogWarning("CheatManager::DebugFriendRequestCommand - Friend request denied.");
				}
			}, null, true, 5, 1);
		}
		else
		{
			Debug.LogWarning("CheatManager::DebugFriendRequestCommand - Must be signed in.");
		}
	}

	public void DumpFriendRequestDataToLog()
	{
		UserData.DumpFriendRequestsLog();
	}

	public void ClearFriendRequestData()
	{
		UserData.DebugClearFriendRequestSet();
	}

	public void SendSelfDebugCommand()
	{
		DebugCheatCommand command = new DebugCheatCommand
		{
			userId = UserData.UserID,
			command = NotificationParser.CreateSendSelfDebugCheatNote()
		};
		WebServiceManager.ExecuteUncheckedCommand<DtoBase>(command, null, true, 5, 1);
	}

	public void ForceCurrentTableToExpire()
	{
		if (GameManager.CurrentTable == null)
		{
			Debug.LogWarning("CheatManager::ForceCurrentTableToExpire - Need current table to be set.");
			return;
		}
		DebugCheatCommand command = new DebugCheatCommand
		{
			userId = UserData.UserID,
			command = NotificationParser.CreateForceTableToExpireCheatNote(GameManager.CurrentTable.TableId)
		};
		WebServiceManager.ExecuteUncheckedCommand<DtoBase>(command, null, true, 5, 1);
		// The local ResetDate is set to now right after queuing the command, without waiting for
		// the server reply.
		GameManager.CurrentTable.ResetDate = DateTime.UtcNow;
		Debug.Log("CheatManager::ForceCurrentTableToExpire - Sent Force Expire Command.");
	}

	public void ChangeTableScores(List<int> scores)
	{
		// Scores are applied by position in the Users enumeration, so scores needs at least as
		// many entries as there are users, in that same order.
		for (int i = 0; i < GameManager.CurrentTable.Users.Count(); i++)
		{
			GameManager.CurrentTable.Users.ElementAt(i).HighScore = scores[i];
		}
		BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Instance;
		MethodInfo method;
		// The refresh hooks are non-public and found by name: TableRankBar.OnEnable is re-run
		// during gameplay and RankScreen.SaveTableUserSuccessHandler on results; on any other
		// screen the new scores are stored but nothing is redrawn.
		if (ScreenManager.CurrentScreen == GameScreenType.Gameplay)
		{
			method = typeof(TableRankBar).GetMethod("OnEnable", bindingAttr);
			method.Invoke(ScreenManager.GameplayScreen.tableRankBar.GetComponent<TableRankBar>(), new object[0]);
		}
		else if (ScreenManager.CurrentScreen == GameScreenType.Results)
		{
			method = typeof(RankScreen).GetMethod("SaveTableUserSuccessHandler", bindingAttr);
			method.Invoke(ScreenManager.RankScreen, new object[0]);
		}
	}

	public void AddChips(int amount)
	{
		UserData.Chips += amount;
	}

	private void ExtendFinalDraw()
	{
		// addFinalDrawAmount comes from the inspector and defaults to 0.
		GameManager.MultiplierManager.AddMultiplier(addFinalDrawAmount, true);
	}

	public void TriggerRateUsPopup()
	{
		// Only sets the counter to 200; whether a popup appears depends on code that reads
		// GameRatingCounter.
		UserData.GameRatingCounter = 200;
	}

	public void SimulatePushNotification()
	{
		ScreenManager.InboxScreen.SimulatePushNotification();
	}

	public void AddMultiplier(int delta)
	{
		GameManager.MultiplierManager.AddMultiplier(delta, true);
	}

	public void AddMultiplierFill(float delta)
	{
		GameManager.MultiplierManager.AddMultiplierFill(delta, true);
	}

	public void GenerateRandomScoresForEditorUsersAtCurrentTable()
	{
		if (GameManager.CurrentTable != null)
		{
			foreach (PokerTableUserResponse user in GameManager.CurrentTable.Users)
			{
				// Skips the local user, so only the other users at the table get scores.
				if (user.UserId != UserData.UserID)
				{
					// Each score is drawn from 10000 to 19999 because the int overload of
					// Random.Range excludes its upper bound; the name and version string are
					// fixed.
					SaveTableUserCommand saveTableUserCommand = new SaveTableUserCommand
					{
						Name = "A Test User",
						HighScore = UnityEngine.Random.Range(10000, 20000),
						PowerupsUsed = string.Empty,
						TableId = GameManager.CurrentTable.TableId,
						UserId = user.UserId,
						Version = "SAGA_MODE_2.1"
					};
					WebServiceManager.ExecuteUncheckedCommand<DtoBase>(saveTableUserCommand, null, true, 5, 1);
					Debug.Log("CheatManager::GenerateRandomScoresForEditorUsersAtCurrentTable - Random Score Sent for User " + user.UserId + ", (" + saveTableUserCommand.HighScore + ")");
				}
			}
		}
		else
		{
			Debug.LogWarning("CheatManager::GenerateRandomScoresForEditorUsersAtCurrentTable - Need to be on a table with Editor Users.");
		}
	}

	public void ForceTableToBePublic()
	{
		if (GameManager.CurrentTable != null && !GameManager.CurrentTable.IsPublic)
		{
			string command = NotificationParser.CreateForceTableToBePublicCheatNote(GameManager.CurrentTable.TableId);
			DebugCheatCommand cheatCommand = new DebugCheatCommand
			{
				command = command,
				userId = UserData.UserID
			};
			WebServiceManager.ExecuteUncheckedCommand<DtoBase>(cheatCommand, null, true, 5, 1);
		}
	}

	public void ToggleBannerAds()
	{
		AdManager.DebugToggleAds("GameScreenBannerAds");
	}

	public void ModifyLives(int mod)
	{
		// Clamped at zero with no upper bound: Lives 2 with mod −5 gives 0, and with mod 5 gives
		// 7.
		UserData.Lives = Mathf.Max(UserData.Lives + mod, 0);
	}

	public void SetLifeRechargeTo1Min()
	{
		// Backdates the last recharge by the recharge period minus one minute: with a 30-minute
		// period it is set 29 minutes ago, leaving one minute if recharge is timed from
		// LastRechargeTime.
		UserData.LastRechargeTime = DateTime.UtcNow - TimeSpan.FromMinutes(ProgressionManager.LifeRechargeTimeInMinutes - 1);
	}

	public void FillProgress()
	{
		UserData.DebugCompleteAllScenarios();
	}
}
