// Stand-in for Unity's engine runtime (UnityEngine): Application, Screen, Debug and their enums, settings from SWAPDROP_* variables.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13,
		WP8Player = 18, MetroPlayerX86 = 19, MetroPlayerX64 = 20, MetroPlayerARM = 21
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback logCallback;
		public static event LogCallback logMessageReceived;

		/// <summary>Sets the one log handler (Unity keeps only one; the later registration replaces the earlier).</summary>
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		/// <summary>Sets the same one log handler, allowed to be called from any thread.</summary>
		public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallback = handler; }

		internal static void CallLogHandlers(string condition, string stackTrace, LogType type)
		{
			logCallback?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		internal static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>From SWAPDROP_PLATFORM (a RuntimePlatform name; default Android).</summary>
		public static RuntimePlatform platform { get { return Enum.TryParse(Setting("SWAPDROP_PLATFORM", "Android"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android; } }
		/// <summary>From SWAPDROP_LANGUAGE (a SystemLanguage name; default English).</summary>
		public static SystemLanguage systemLanguage { get { return Enum.TryParse(Setting("SWAPDROP_LANGUAGE", "English"), true, out SystemLanguage l) ? l : SystemLanguage.English; } }
		/// <summary>From SWAPDROP_PERSISTENT (default ./persistent); created on first use.</summary>
		public static string persistentDataPath
		{
			get { string p = Path.GetFullPath(Setting("SWAPDROP_PERSISTENT", "persistent")); Directory.CreateDirectory(p); return p; }
		}
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel { get; internal set; }

		public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }

		/// <summary>Asks the host to stop (Engine.QuitRequested); the host then calls Engine.Quit for OnApplicationQuit.</summary>
		public static void Quit() { Console.WriteLine("[Application] Quit"); Engine.QuitRequested = true; }

		/// <summary>Loads the scene that Engine.RegisterScene registered for the index, now.</summary>
		public static void LoadLevel(int index) { Engine.LoadScene(index); }
		/// <summary>Loads over the next frames: progress 0 .. 0.9, then the scene is built and isDone.</summary>
		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation();
			Engine.QueueLevelLoad(op, index);
			return op;
		}

		internal static void Reset()
		{
			logCallback = null;
			logMessageReceived = null;
			loadedLevel = 0;
			targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Screen
	{
		static int Size(int i)
		{
			string[] p = Application.Setting("SWAPDROP_SCREEN", "640x1136").ToLowerInvariant().Split('x');
			return p.Length == 2 && int.TryParse(p[i], out int v) ? v : (i == 0 ? 640 : 1136);
		}
		/// <summary>From SWAPDROP_SCREEN ("640x1136").</summary>
		public static int width { get { return Size(0); } }
		public static int height { get { return Size(1); } }
		/// <summary>From SWAPDROP_DPI (default 326).</summary>
		public static float dpi { get { return float.TryParse(Application.Setting("SWAPDROP_DPI", "326"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float d) ? d : 326f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
	}

	/// <summary>Logs to standard output with the level in front, and hands each message to the log handlers.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		static void Write(LogType type, object message, string stackTrace = null)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text + (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) ? "\n" + stackTrace : ""));
			Application.CallLogHandlers(text, stackTrace ?? new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>The newer name for level loading; the same registered scenes.</summary>
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Application.LoadLevel(sceneBuildIndex); }
	}
}
