// The start: does the host's part of Unity (builds scenes 0 and 1, runs the frames, turns typed lines into button presses).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scenes from the tables below, runs the frame loop at a fixed step and hands each typed
/// line "ComponentType Method [arg]" to the live object carrying that component.
/// </summary>
static class Program
{
	const float Step = 1f / 30f;
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>The saga levels, in map order: the three tutorials first, then one of each other level class.</summary>
	static readonly string[] Levels = ("TeachSwapAndSwipe TeachPowerupsAndHotHand TeachMultiplierAndBatteryCard AwardFirstPostTutorialGame " +
		"TeachPickupsFirstTime TeachMultiplierMeter TeachHotHand TeachAPowerup TeachASpecialCard TeachAutomaticPowerups TeachActivatedPowerups " +
		"TeachHandsAsChallenges ExplainSequenceScenario GenericScenario CharChal_NoHotHand CharChal_DoubleLockRate CharChal_Only60SecToPlay " +
		"CharChal_NoMultiplier CharChal_PairsScoreZero CharChal_Only5CardMatchesScore CharChal_NoDeuces CharChal_QuickClearOrPay " +
		"CharChal_BrickLayer CharChal_NegativePickups CharChal_RandomSwaps CharChal_RandomCardFlip CharChal_ScoreDetonate").Split(' ');

	static readonly string[] Screens = ("HomeScreen LeaderboardScreen AwardScreen InviteScreen TableDetailsScreen PowerupSelectionScreen " +
		"MultiplayerPowerupSelectionScreen GameplayScreen ResultsScreen RankScreen AboutScreen SettingsScreen InboxScreen MainMenuScreen " +
		"WelcomeScreen MapScreen TablesScreen").Split(' ');

	/// <summary>The popups and overlays the screens open.</summary>
	static readonly string[] Popups = ("TimeupPopup KeepPlayingPopup AliasPopup ChallengeCompletePopup ChallengePopup CharacterPopup ChipPromoPopUp " +
		"DisableAdsReminderPopup FirstTimePowerupPopup FriendUnlockPopup LevelUpPopup NewCardPopup NudgeConfirmationPopup OutOfLivesPopup " +
		"PausePopup PowerupDetailsPopup PowerupDiscountPopup PowerupTitlePopup PowerupUnlockedPopup PurchaseChipsPopup RateUsPopup " +
		"SingleplayerPopup TableWonPopup TableLostPopup TableNamePopup FacebookLoginPrompt HowToPlayPopup FakeAd ComboFlyoutText HotHand DigitalClock").Split(' ');

	/// <summary>
	/// Scene 1 in the Awake order the code needs, one object a line: "path: components = field=value ...".
	/// No ": components" means the one named like the object; a leading '-' makes the object start inactive;
	/// a value "@path" is the object built at that path ("@" alone is none, "@a,@b" an array). Each root is filled and
	/// activated in this order.
	/// </summary>
	static IEnumerable<string> Scene1()
	{
		// Presses that hit no collider (the board) reach TouchManager.
		yield return "Camera: Camera UICamera = fallThrough=@TouchManager";
		yield return "ReferenceManager";
		yield return "LogManager";
		yield return "ScenarioManager: ScenarioSettings ScenarioManager";
		for (int i = 0; i < Levels.Length; i++)
			yield return "ScenarioManager/Level " + (i + 1) + ": ChallengeXScore " + Levels[i];
		foreach (string name in "ProgressionManager AdManager AnalyticsManager CheatManager MessagePopup".Split(' '))
			yield return name;
		yield return "GameManager: CardManager ChipManager GameManager";
		// Before MultiplierManager, whose Awake reaches ScreenManager.GameplayScreen (through CardManager.MultiplierChangedCB).
		yield return "ScreenManager = startScreen=Home";
		// The scene's two music tracks (0 in game, 1 in the menus); there is no audio here.
		yield return "SoundManager = musicTracks=2";
		foreach (string name in "MultiplierManager TouchManager HintManager StoreManager".Split(' '))
			yield return name;
		yield return "Combos: Combo_AceOfSpades Combo_Broke Combo_ColorMatch Combo_Consolation Combo_DeadmansHand Combo_Escalation " +
			"Combo_Forethought Combo_LuckySevens Combo_Potential Combo_QuickMatch Combo_RedBalloons Combo_Royalty Combo_YouAgain";
		yield return "AudioListener: AudioListener AudioListenerHelper";
		foreach (string incentive in Enum.GetNames(typeof(FirstPressIncentiveScript.IncentiveType)))
			yield return "FirstPress " + incentive + ": FirstPressIncentiveScript = incentiveType=" + incentive;
		foreach (string name in "PowerupManager InAppPurchaseManager KiipAdManager ChartboostManager SocialMediaManager GameScaler BuildInformation".Split(' '))
			yield return name;
		// UIManager holds several elements of one type, which the generic filling cannot tell apart.
		yield return "UIManager = inputBlockerDark=@UIManager/Dark superInputBlockerDark=@UIManager/SuperDark adInputBlockerDark=@UIManager/AdDark " +
			"compactHeader=@UIManager/CompactHeader expandedHeader=@UIManager/ExpandedHeader";
		foreach (string name in "Dark SuperDark AdDark".Split(' '))
			yield return "-UIManager/" + name + ": DarkInputBlocker";
		yield return "UIManager/CompactHeader: Header";
		yield return "UIManager/ExpandedHeader: Header";
		yield return "TeachTables";
		yield return "TeachTableDetails";
		yield return "Screens:";
		foreach (string name in Screens)
			yield return "Screens/" + name + " = firstTimeVisitScenario=@" +
				(name == "HomeScreen" ? "TeachTables" : name == "TableDetailsScreen" ? "TeachTableDetails" : "");
		// The map's sections, each with its six level buttons, pooled by its scrolling list.
		int sections = (Levels.Length + 5) / 6;
		yield return "Screens/MapScreen/Map: InfiniteScrollingList = positioningItems=" +
			string.Join(",", Enumerable.Range(1, sections).Select(n => "@Screens/MapScreen/Map/Section" + n));
		for (int n = 1; n <= sections; n++)
		{
			yield return "Screens/MapScreen/Map/Section" + n + ":";
			for (int i = 0; i < 6; i++)
				yield return "Screens/MapScreen/Map/Section" + n + "/Button" + i + ": ScenarioItemButton = orderNumber=" + i;
		}
		foreach (string name in Popups)
			yield return name;
		yield return "MatchOutlineManager";
		yield return "AutomatedTester = enabled=false";
	}

	static readonly ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
	static bool quit;

	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
		RegisterScenes();
		Engine.LoadScene(0);

		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) typed.Enqueue(line); }) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		for (long frame = 0; !quit && !Engine.QuitRequested && frame * Step < seconds; frame++)
		{
			while (typed.TryDequeue(out string line))
				Send(line.Trim());
			Engine.RunFrames(1, Step);
			int wait = (int)((frame + 1) * Step * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0)
				Thread.Sleep(wait);
		}
		Engine.Quit();
		return 0;
	}

	/// <summary>Scene 0 holds the LevelLoader, which loads scene 1.</summary>
	internal static void RegisterScenes()
	{
		Engine.RegisterScene(0, () => Build(new[] { "LevelLoader" }));
		Engine.RegisterScene(1, () => Build(Scene1()));
	}

	/// <summary>Creates the objects (roots inactive), adds their components, fills their references, sets the table's values, then activates the roots in order.</summary>
	static void Build(IEnumerable<string> scene)
	{
		var made = new Dictionary<string, GameObject>();
		var roots = new List<GameObject>();
		var values = new List<KeyValuePair<GameObject, string>>();
		foreach (string entry in scene)
		{
			string[] parts = entry.Split('=', 2);
			string[] head = parts[0].Split(':');
			string path = head[0].Trim().TrimStart('-');
			int slash = path.LastIndexOf('/');
			var go = new GameObject(path.Substring(slash + 1));
			if (slash < 0)
			{
				go.SetActive(false);
				roots.Add(go);
			}
			else
			{
				go.transform.SetParent(made[path.Substring(0, slash)].transform, false);
				go.SetActive(!entry.StartsWith("-"));
			}
			made[path] = go;
			foreach (string typeName in (head.Length > 1 ? head[1] : go.name).Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				Type type = FindType(typeName);
				if (type == null)
					Console.WriteLine("Player: no component type " + typeName);
				else
					go.AddComponent(type);
			}
			if (parts.Length > 1)
				values.Add(new KeyValuePair<GameObject, string>(go, parts[1]));
		}

		foreach (GameObject go in made.Values)
			foreach (Component c in go.GetComponents<Component>())
				Engine.FillReferences(c);

		foreach (var pair in values)
			foreach (string assignment in pair.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nv = assignment.Split('=', 2);
				Set(pair.Key, nv[0], nv[1], made);
			}

		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	/// <summary>Sets the named field or property on the first component of the object that has it.</summary>
	static void Set(GameObject go, string name, string text, Dictionary<string, GameObject> made)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			MemberInfo member = c.GetType().GetMember(name, Members).FirstOrDefault();
			for (Type t = c.GetType().BaseType; member == null && t != null; t = t.BaseType)
				member = t.GetMember(name, Members).FirstOrDefault();
			Type type = (member as FieldInfo)?.FieldType ?? (member as PropertyInfo)?.PropertyType;
			if (type == null)
				continue;
			object value = Value(text, type, made);
			if (member is FieldInfo field)
				field.SetValue(c, value);
			else
				((PropertyInfo)member).SetValue(c, value);
			return;
		}
		Console.WriteLine("Player: " + go.name + " has no member " + name);
	}

	/// <summary>A line "ComponentType Method [arg]" calls that method on the live object carrying the component, as a wired button would.</summary>
	internal static void Send(string line)
	{
		if (line.Length == 0)
			return;
		if (line == "quit")
		{
			quit = true;
			return;
		}
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		Type type = words.Length > 1 ? FindType(words[0]) : null;
		Object target = type != null ? Object.FindObjectOfType(type) : null;
		int given = words.Length - 2;
		MethodInfo method = target == null ? null : type.GetMethods(Members).FirstOrDefault(m => m.Name == words[1]
			&& m.GetParameters().Length >= given && m.GetParameters().Count(p => !p.IsOptional) <= given);
		if (method == null)
		{
			Console.WriteLine("Player: no live " + (words.Length > 1 ? words[0] + " with a method " + words[1] : "object for \"" + line + "\"") + " (type: ComponentType Method [arg], or quit)");
			return;
		}
		object[] args;
		try
		{
			args = method.GetParameters().Select((p, i) => i < given ? Parse(words[2], p.ParameterType) : p.DefaultValue).ToArray();
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
		{
			Console.WriteLine("Player: cannot read \"" + words[2] + "\" for " + method.Name + ": " + e.Message);
			return;
		}
		try
		{
			if (method.Invoke(method.IsStatic ? null : target, args) is IEnumerator routine)
				((MonoBehaviour)target).StartCoroutine(routine);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	/// <summary>"@path" is the object built there (or its component of that type), "@" none, "@a,@b" an array of them; else Parse.</summary>
	static object Value(string text, Type type, Dictionary<string, GameObject> made)
	{
		if (!text.StartsWith("@"))
			return Parse(text, type);
		if (type.IsArray)
		{
			string[] items = text.Split(',');
			Array array = Array.CreateInstance(type.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++)
				array.SetValue(Value(items[i], type.GetElementType(), made), i);
			return array;
		}
		GameObject go = text.Length > 1 ? made[text.Substring(1)] : null;
		return go == null || type == typeof(GameObject) ? go : go.GetComponent(type);
	}

	/// <summary>A value from text: an enum name, a number, a bool, or for an array its length (blank elements).</summary>
	static object Parse(string text, Type type)
	{
		if (type.IsArray)
		{
			Array array = Array.CreateInstance(type.GetElementType(), int.Parse(text, CultureInfo.InvariantCulture));
			for (int i = 0; i < array.Length; i++)
				array.SetValue(Activator.CreateInstance(type.GetElementType()), i);
			return array;
		}
		return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>A component type by name, from the game or the engine stand-in (UnityEngine and NGUI).</summary>
	static Type FindType(string name)
	{
		return typeof(GameManager).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
