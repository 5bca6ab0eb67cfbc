// Examples: the calls a caller of the Windows Phone bridge (BradaNo.WindowsPhone) and the utility library (Part) writes, printing what comes back.
using System;
using System.Collections.Generic;
using BradaNo.WindowsPhone;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A pooled object: Reset puts it back to a fresh state.</summary>
class Chip : MonoBehaviour, IResetable
{
	/// <summary>
	/// Reset is checked by setting value to 7 before Recycle and printing it afterwards.
	/// </summary>
	public int value;
	public void Reset() { value = 0; }
}

/// <summary>A singleton: only the first instance stays.</summary>
class SoundBoard : Manager<SoundBoard> { }

/// <summary>A state machine with two states, each logging what it does.</summary>
class Lamp : StateMachine<Lamp>
{
	/// <summary>
	/// Frames are run after each switch, so the printed frame counts show when Begin, Update and
	/// End happen.
	/// </summary>
	public void TurnOn() { GoToState<On>(); }
	public void TurnOff() { GoToState<Off>(); }

	class On : State
	{
		protected override void Begin() { Console.WriteLine("  frame " + Time.frameCount + ": On begins"); }
		protected override void Update() { Console.WriteLine("  frame " + Time.frameCount + ": On updates"); }
		/// <summary>
		/// Off overrides no End, so only On prints an end line.
		/// </summary>
		public override void End() { Console.WriteLine("  frame " + Time.frameCount + ": On ends"); }
	}

	class Off : State
	{
		protected override void Begin() { Console.WriteLine("  frame " + Time.frameCount + ": Off begins"); }
		protected override void Update() { Console.WriteLine("  frame " + Time.frameCount + ": Off updates"); }
	}
}

static class Program
{
	/// <summary>
	/// Each RunFrames call advances time by this step, which is 30 frames a second.
	/// </summary>
	const float Step = 1f / 30f;

	static void Main()
	{
		Console.WriteLine("== BradaNo.WindowsPhone: WindowsPhoneInterface ==");
		// This counts the callbacks from all three events, so the printed total shows how many
		// fired during InitializeParse and RegisterForTileNotifications.
		int received = 0;
		// The handlers are attached before the two calls, so an event raised inside those calls is
		// still counted.
		WindowsPhoneInterface.ToastNotificationReceived += toast => { received++; Console.WriteLine("  toast: " + string.Join(", ", toast)); };
		WindowsPhoneInterface.TileChannelUriReceived += uri => { received++; Console.WriteLine("  tile channel: " + uri); };
		WindowsPhoneInterface.TileChannelUriError += error => { received++; Console.WriteLine("  tile channel error: " + error); };
		WindowsPhoneInterface.InitializeParse();
		WindowsPhoneInterface.RegisterForTileNotifications();
		Console.WriteLine("  ParseObjectId: " + (WindowsPhoneInterface.ParseObjectId ?? "null"));
		Console.WriteLine("  events received: " + received);

		Console.WriteLine("== Part: GameObjectPool<Chip> (2 to start, at most 3) ==");
		Transform tray = new GameObject("Tray").transform;
		Chip source = new GameObject("Chip").AddComponent<Chip>();
		// The source chip sits under the tray, so tray.childCount shows how many objects the pool
		// has placed there.
		source.transform.parent = tray;
		var pool = new GameObjectPool<Chip>(source, 2, 3);
		Console.WriteLine("  tray holds " + tray.childCount);
		Chip first = pool.GetFree();
		Chip second = pool.GetFree();
		Console.WriteLine("  GetFree: " + first.name + ", then " + second.name);
		second.value = 7;
		// A copy is passed by ref, so second still points at the object while the print shows what
		// Recycle left in recycled.
		Chip recycled = second;
		pool.Recycle(ref recycled);
		Console.WriteLine("  Recycle(" + second.name + "): reference now " + (recycled == null ? "null" : recycled.name) + ", value reset to " + second.value);
		Chip again = pool.GetFree();
		Chip grown = pool.GetFree();
		// This is the request past the pool's size, and it is printed as pool full when GetFree
		// returns null.
		Chip none = pool.GetFree();
		Console.WriteLine("  GetFree: " + again.name + " (same object: " + (again == second) + "), then " + grown.name + ", then " + (none == null ? "null (pool full)" : none.name));
		pool.Dispose();
		// One frame runs before the tray is counted, because Unity's Destroy takes effect at the
		// end of a frame.
		Engine.RunFrames(1, Step);
		Console.WriteLine("  after Dispose: tray holds " + tray.childCount + " (" + tray.GetChild(0).name + ")");

		Console.WriteLine("== Part: Manager<SoundBoard> ==");
		SoundBoard board = new GameObject("Board").AddComponent<SoundBoard>();
		GameObject spare = new GameObject("Spare");
		// spare gets a second copy of the same component, and the print checks that the component
		// is gone while its GameObject stays.
		SoundBoard duplicate = spare.AddComponent<SoundBoard>();
		Console.WriteLine("  Instance: " + SoundBoard.Instance.name + "; second component gone: " + (duplicate == null) + "; its GameObject kept: " + (spare != null));
		Object.Destroy(board.gameObject);
		// This frame lets the destruction of Board take effect before Instance is read.
		Engine.RunFrames(1, Step);
		Console.WriteLine("  after destroying Board, Instance is " + (SoundBoard.Instance == null ? "null" : SoundBoard.Instance.name));

		Console.WriteLine("== Part: StateMachine<Lamp> ==");
		Lamp lamp = new GameObject("Lamp").AddComponent<Lamp>();
		lamp.TurnOn();
		// Two frames run after TurnOn, so On's Begin and its Updates print with their frame
		// numbers.
		Engine.RunFrames(2, Step);
		lamp.TurnOff();
		Engine.RunFrames(1, Step);

		Console.WriteLine("== Part: extensions ==");
		GameObject table = new GameObject("Table");
		table.transform.position = new Vector3(10f, 0f, 0f);
		// table sits at (10, 0, 0), so the printed world position shows how AddNewChild treats (1,
		// 2, 0).
		GameObject seat = table.AddNewChild("Seat", new Vector3(1f, 2f, 0f));
		Console.WriteLine("  Table.AddNewChild(\"Seat\", (1, 2, 0)): " + seat.name + " under " + seat.transform.parent.name + " at " + seat.transform.position);
		var hand = new List<string> { "A", "K", "Q" };
		hand.Swap(0, 2);
		Console.WriteLine("  [A, K, Q].Swap(0, 2): [" + string.Join(", ", hand) + "]");
	}
}
