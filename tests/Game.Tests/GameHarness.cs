using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the Player does (scene 0, then scene 1 on the engine stand-in), against one game server
	/// stand-in on a free localhost port that lives for the whole test run.
	/// </summary>
	public static class GameHarness
	{
		public const float Step = 1f / 30f;
		static string serverUrl;

		/// <summary>
		/// Runs testClass's static method with args in a fresh load of the game's assemblies, as a new process of the game:
		/// the game keeps its state in statics and loads its scene once per process.
		/// </summary>
		public static void InFreshGame(Type testClass, string method, params object[] args)
		{
			var context = new GameLoadContext();
			MethodInfo body = context.LoadFromAssemblyPath(typeof(GameHarness).Assembly.Location).GetType(testClass.FullName)
				.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			try { body.Invoke(null, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		class GameLoadContext : AssemblyLoadContext
		{
			static readonly string[] Fresh = { "UnityEngine", "Assembly-CSharp", "Player", "Game.Tests", "BradaNo.SwapDrop.Web.Contracts" };

			protected override Assembly Load(AssemblyName name)
			{
				return Fresh.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
			}
		}

		/// <summary>The server stand-in's address; starts it on first use (once for the test run, whichever load asks).</summary>
		public static string ServerUrl
		{
			get
			{
				serverUrl = serverUrl ?? Environment.GetEnvironmentVariable("SWAPDROP_TEST_SERVER");
				// A port that turns out to be taken (the listener fails to start) is given up for another.
				for (int attempt = 0; serverUrl == null && attempt < 5; attempt++)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					bool failed = false;
					new Thread(() => { try { GameServer.Program.Main(new[] { port.ToString() }); } catch (Exception) { failed = true; } }) { IsBackground = true }.Start();
					for (int i = 0; i < 100 && !failed && !Answers(port); i++)
						Thread.Sleep(50);
					if (!failed)
					{
						serverUrl = "http://localhost:" + port + "/";
						Environment.SetEnvironmentVariable("SWAPDROP_TEST_SERVER", serverUrl);
					}
				}
				return serverUrl;
			}
		}

		static bool Answers(int port)
		{
			try { using (new TcpClient("localhost", port)) return true; }
			catch (SocketException) { return false; }
		}

		/// <summary>In a fresh game (see InFreshGame): the given PlayerPrefs file (a new one when null) and Facebook user, then the start from scene 0.</summary>
		public static void Start(string prefsFile = null, string facebookUser = null, string facebookFriends = null)
		{
			Environment.SetEnvironmentVariable("SWAPDROP_SERVER_URL", ServerUrl);
			Environment.SetEnvironmentVariable("SWAPDROP_PLAYERPREFS", prefsFile ?? NewPrefsFile());
			Environment.SetEnvironmentVariable("SWAPDROP_FB_USER", facebookUser);
			Environment.SetEnvironmentVariable("SWAPDROP_FB_NAME", facebookUser == null ? null : "Player " + facebookUser);
			Environment.SetEnvironmentVariable("SWAPDROP_FB_FRIENDS", facebookFriends);
			Program.RegisterScenes();
			Engine.LoadScene(0);
			Run(3f);
		}

		public static string NewPrefsFile()
		{
			return Path.Combine(Path.GetTempPath(), "swapdrop-test-" + Guid.NewGuid().ToString("N") + ".json");
		}

		/// <summary>Runs frames at the Player's step, paced a little so that web calls can answer within their timeout.</summary>
		public static void Run(float seconds)
		{
			RunUntil(() => false, seconds);
		}

		/// <summary>Runs frames until the condition holds (true) or the seconds of game time have passed (false).</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0; t < seconds; t += Step)
			{
				if (condition())
					return true;
				Engine.RunFrames(1, Step);
				Thread.Sleep(2);
			}
			return condition();
		}

		/// <summary>A finger pressed or lifted at a world point, through NGUI's simulated touch.</summary>
		public static void Touch(Vector3 world, bool down)
		{
			UICamera.SendSimulatedClick(UICamera.mainCamera.WorldToScreenPoint(world), down);
		}

		public static void Tap(Vector3 world)
		{
			Touch(world, true);
			Run(0.1f);
			Touch(world, false);
			Run(0.1f);
		}

		/// <summary>A finger dragged from one world point to another in that many frames, then lifted.</summary>
		public static void Swipe(Vector3 from, Vector3 to, int frames)
		{
			Touch(from, true);
			for (int i = 1; i <= frames; i++)
			{
				UICamera.SendSimulatedDrag(UICamera.mainCamera.WorldToScreenPoint(Vector3.Lerp(from, to, i / (float)frames)));
				Run(Step);
			}
			Touch(to, false);
		}

		/// <summary>Deck poker cards take the places of the board's special cards (a lock locks its neighbours), then the board settles.</summary>
		public static void ReplaceSpecialCards()
		{
			foreach (Card special in GameManager.GameBoard.BoardEntities.Values.Where(c => !(c is PokerCard)).ToArray())
			{
				Card stand = GameManager.CardManager.DeckCards.First(c => c is PokerCard);
				GameManager.CardManager.DeckCards.Remove(stand);
				GameManager.CardManager.ReplaceActiveCard(special, stand, false);
			}
			Run(0.5f);
		}

		/// <summary>A typed line of the Player ("ComponentType Method [arg]"), as a wired button would call it.</summary>
		public static void Press(string line)
		{
			Program.Send(line);
		}

		/// <summary>
		/// Presses a line that sends the server stand-in a command (a cheat) whose effect the game's next request reads back, and
		/// holds the frames until the server has logged its answer to that command (10 s at most): the game's next request would
		/// otherwise race it to the server.
		/// </summary>
		public static void PressAndAwaitServer(string line, string command)
		{
			var log = new StringWriter();
			TextWriter console = Console.Out, logging = TextWriter.Synchronized(log);
			Console.SetOut(logging);
			try
			{
				Press(line);
				// The synchronized writer locks itself while writing.
				SpinWait.SpinUntil(() => { lock (logging) return log.ToString().Contains("/" + command + " -> "); }, 10000);
			}
			finally { Console.SetOut(console); }
			Console.Write(log.ToString());
		}
	}
}
