/*
 * Tests for engine helper parts: object pools, single-instance managers, state machines, enum,
 * array, list, transform, material and resolution helpers, and terrain snapping. The constructor
 * resets the Engine world and reseeds Random, so each test starts with no objects and a repeatable
 * random sequence. Engine.RunFrames advances time. The tests check destroyed objects and cleared
 * Instance statics only after a frame has run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world (objects, frames, Instance statics), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests.LibraryTests
{
	public class PartTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this reset runs before every test.
		/// </summary>
		public PartTests()
		{
			Engine.Reset();
			// A fixed seed makes the shuffle and Random assertions repeatable.
			UnityEngine.Random.InitState(1234);
		}

		/// <summary>
		/// Counts Reset calls, so a test can see when the pool resets an object.
		/// </summary>
		public class Pooled : MonoBehaviour, IResetable
		{
			public int resets;
			public void Reset() { resets++; }
		}

		/// <summary>
		/// An empty subclass gives the test its own Instance static.
		/// </summary>
		public class Registry : Manager<Registry> { }

		/// <summary>
		/// The log records state callbacks in the order they run. Run has no End override, so
		/// leaving Run adds nothing to the log.
		/// </summary>
		public class Machine : StateMachine<Machine>
		{
			public readonly List<string> log = new List<string>();
			public void GoIdle() { GoToState<Idle>(); }
			public void GoRun() { GoToState<Run>(); }

			protected class Idle : State
			{
				protected override void Begin() { parentState.log.Add("idle begin"); }
				protected override void Update() { parentState.log.Add("idle update"); }
				public override void End() { parentState.log.Add("idle end"); }
			}

			protected class Run : State
			{
				protected override void Begin() { parentState.log.Add("run begin"); }
				protected override void Update() { parentState.log.Add("run update"); }
			}
		}

		enum Suit
		{
			/// <summary>
			/// GetNames returns these alternate names together with the enum name, sorted.
			/// </summary>
			[AlternateNames("Spade", "Pike", "Shovel")] Spades,
			[Description("Hearts of gold")] Hearts,
			Clubs
		}

		/// <summary>
		/// A flags enum with no descriptions, used to show the fallback to ToString for combined
		/// values.
		/// </summary>
		[System.Flags]
		enum Bits { A = 1, B = 2 }

		static Pooled NewSource(Transform parent)
		{
			// The source sits at local x 5, so a test can see that clones are placed at local zero
			// instead.
			Pooled source = new GameObject("Card").AddComponent<Pooled>();
			source.transform.parent = parent;
			source.transform.localPosition = new Vector3(5f, 0f, 0f);
			return source;
		}

		[Fact]
		public void PoolHandsOutRecyclesAndDisposesItsObjects()
		{
			Transform deck = new GameObject("Deck").transform;
			Pooled source = NewSource(deck);
			var pool = new GameObjectPool<Pooled>(source, 3);
			// Three initial objects means the source plus two clones, all parented under the deck.
			Assert.Equal(3, deck.childCount);

			// The source itself is the first object handed out.
			Assert.Same(source, pool.GetFree());
			Pooled clone = pool.GetFree();
			Assert.Equal("Card 1", clone.name);
			Assert.Equal(Vector3.zero, clone.transform.localPosition);
			int resets = clone.resets;

			// Detaching the clone first makes Recycle's reparenting to the deck visible.
			clone.transform.parent = null;
			Pooled taken = clone;
			// Recycle nulls the caller's reference, puts the object back under the deck and calls
			// its Reset once.
			pool.Recycle(ref taken);
			Assert.Null(taken);
			Assert.Same(deck, clone.transform.parent);
			Assert.Equal(resets + 1, clone.resets);
			Assert.Same(clone, pool.GetFree());

			Pooled stranger = new GameObject("Stranger").AddComponent<Pooled>();
			// An object the pool never made is left alone, and the caller's reference is not
			// nulled.
			pool.Recycle(ref stranger);
			Assert.NotNull(stranger);

			// Of the three objects, only the source survives under the deck once a frame has
			// passed; the clone is destroyed.
			pool.RecycleAll();
			pool.Dispose();
			Engine.RunFrames(1, 0.02f);
			Assert.Equal(1, deck.childCount);
			Assert.True(source != null);
			Assert.True(clone == null);
		}

		/// <summary>
		/// With initial 8 and max 5 the pool holds and hands out only 5. With initial 2 and max 3
		/// it grows by one. With no maximum it grows to meet all 7 requests.
		/// </summary>
		[Theory]
		[InlineData(8, 5, 5)]
		[InlineData(2, 3, 3)]
		[InlineData(1, null, 7)]
		public void PoolGrowsOnDemandUpToItsMaximum(int initial, int? max, int handedOut)
		{
			Transform deck = new GameObject("Deck").transform;
			var pool = new GameObjectPool<Pooled>(NewSource(deck), initial, max);
			int got = 0;
			for (int i = 0; i < 7; i++)
				if (pool.GetFree() != null) got++;
			Assert.Equal(handedOut, got);
			Assert.Equal(handedOut, deck.childCount);
		}

		[Fact]
		public void SecondManagerRemovesItselfAndKeepsTheFirst()
		{
			Registry first = new GameObject("First").AddComponent<Registry>();
			GameObject other = new GameObject("Second");
			Registry second = other.AddComponent<Registry>();

			// The second component removes itself, but its GameObject stays alive without it.
			Assert.Same(first, Registry.Instance);
			Assert.True(second == null);
			Assert.True(other != null);
			Assert.Null(other.GetComponent<Registry>());

			// Instance is cleared only after the destroy has taken effect at the next frame.
			Object.Destroy(first.gameObject);
			Engine.RunFrames(1, 0.02f);
			Assert.Null(Registry.Instance);
		}

		[Fact]
		public void StateMachineEndsOldStateBeginsNewAndUpdatesTheCurrentOne()
		{
			Machine machine = new GameObject("Machine").AddComponent<Machine>();
			// Going to a state turns a disabled machine back on.
			machine.enabled = false;
			machine.GoIdle();
			Assert.True(machine.enabled);
			// Two frames give two idle updates. Going to Run then ends Idle before Run begins, and
			// Run's first update comes at the next frame.
			Engine.RunFrames(2, 0.02f);
			machine.GoRun();
			Engine.RunFrames(1, 0.02f);
			Assert.Equal(new[] { "idle begin", "idle update", "idle update", "idle end", "run begin", "run update" }, machine.log);
		}

		[Fact]
		public void ArrayLookupsUseDefaultEquality()
		{
			// Contains and IndexOf accept null entries and a null search value.
			string[] words = { "x", null, "y" };
			Assert.True(words.Contains(null));
			Assert.False(words.Contains("z"));
			Assert.Equal(1, words.IndexOf(null));
			Assert.Equal(2, words.IndexOf("y"));
		}

		[Fact]
		public void EnumNamesAndDescriptionsFallBackToToString()
		{
			Assert.Equal(new[] { "Pike", "Shovel", "Spade", "Spades" }, Suit.Spades.GetNames());
			Assert.Equal(new[] { "Clubs" }, Suit.Clubs.GetNames());
			// A value with no enum member falls back to its numeric string.
			Assert.Equal(new[] { "7" }, ((Suit)7).GetNames());
			Assert.Equal("Hearts of gold", Suit.Hearts.GetDescription());
			Assert.Equal("Clubs", Suit.Clubs.GetDescription());
			Assert.Equal("A, B", (Bits.A | Bits.B).GetDescription());
		}

		[Fact]
		public void GameObjectChildrenArePlacedRelativeToTheirParent()
		{
			var parent = new GameObject("Parent");
			parent.transform.position = new Vector3(10f, 0f, 0f);

			// The child is placed at the parent's position plus the local offset: 10 + 1 gives
			// world x 11, and its scale is one.
			GameObject made = parent.AddNewChild("Made", new Vector3(1f, 2f, 3f));
			Assert.Same(parent.transform, made.transform.parent);
			Assert.Equal(new Vector3(11f, 2f, 3f), made.transform.position);
			Assert.Equal(Vector3.one, made.transform.localScale);

			var moved = new GameObject("Moved");
			moved.transform.position = new Vector3(4f, 0f, 0f);
			moved.transform.localScale = new Vector3(2f, 2f, 2f);
			// Passing true resets the child's local position and scale, so it lands on the parent
			// at (10,0,0) with scale one.
			parent.AddChild(moved, true);
			Assert.Equal(new Vector3(10f, 0f, 0f), moved.transform.position);
			Assert.Equal(Vector3.one, moved.transform.localScale);
		}

		[Fact]
		public void TransformSettersChangeOneAxisInTheirOwnSpace()
		{
			Transform parent = new GameObject("Parent").transform;
			parent.position = new Vector3(10f, 20f, 30f);
			parent.localScale = new Vector3(2f, 2f, 2f);
			Transform child = new GameObject("Child").transform;
			child.position = new Vector3(12f, 20f, 30f);

			// The child keeps its world position. Its local x is (12 - 10) / 2 = 1 because the
			// parent is scaled by 2.
			parent.AddChild(child, localScale: new Vector3(1f, 1f, 1f));
			Assert.Equal(new Vector3(12f, 20f, 30f), child.position);
			Assert.Equal(new Vector3(1f, 0f, 0f), child.localPosition);

			child.SetLocalX(7f);
			child.SetLocalY(3f);
			child.SetLocalZ(4f);
			Assert.Equal(new Vector3(7f, 3f, 4f), child.localPosition);
			child.SetLocalXY(5f, 6f);
			Assert.Equal(new Vector3(5f, 6f, 4f), child.localPosition);

			// Each global setter converts through the parent. For example, x (14 - 10) / 2 = 2, y
			// (24 - 20) / 2 = 2 and z (26 - 30) / 2 = -2.
			child.SetGlobalX(14f);
			child.SetGlobalY(24f);
			child.SetGlobalZ(26f);
			Assert.Equal(new Vector3(2f, 2f, -2f), child.localPosition);
			// SetGlobalXY leaves world z at 30 + 2·(-2) = 26.
			child.SetGlobalXY(10f, 20f);
			Assert.Equal(new Vector3(10f, 20f, 26f), child.position);
		}

		[Fact]
		public void ListShuffleKeepsItemsAndOnlyTouchesItsRange()
		{
			var seenFirst = new HashSet<int>();
			var seenLast = new HashSet<int>();
			for (int n = 0; n < 60; n++)
			{
				var list = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
				// The range end is inclusive, so indices 3 to 6 (four items) are shuffled and
				// items 0–2 and 7–9 stay put.
				list.ShuffleRange(3, 6);
				Assert.Equal(new[] { 0, 1, 2 }, list.GetRange(0, 3));
				Assert.Equal(new[] { 7, 8, 9 }, list.GetRange(7, 3));
				var middle = list.GetRange(3, 4);
				middle.Sort();
				Assert.Equal(new[] { 3, 4, 5, 6 }, middle);
				seenFirst.Add(list[3]);
				seenLast.Add(list[6]);
			}
			// Over 60 seeded runs, every one of the four values appears at both ends of the range.
			Assert.Equal(4, seenFirst.Count);
			Assert.Equal(4, seenLast.Count);

			var all = new List<string> { "a", "b", "c" };
			all.Swap(0, 2);
			Assert.Equal(new[] { "c", "b", "a" }, all);
			var drawn = new HashSet<string>();
			for (int n = 0; n < 60; n++) drawn.Add(all.Random());
			Assert.Equal(3, drawn.Count);
			// Random returns null for an empty list and for a null list.
			Assert.Null(new List<string>().Random());
			Assert.Null(((IList<string>)null).Random());
		}

		[Fact]
		public void MaterialAlphaChangesOnlyAlpha()
		{
			var material = new Material((Shader)null) { color = new Color(0.25f, 0.5f, 0.75f, 1f) };
			material.SetAlpha(0.5f);
			Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 0.5f), material.color);
		}

		[Fact]
		public void ResolutionsCompareDescribeAndFitTheScreen()
		{
			var hd = new Resolution { width = 1280, height = 720, refreshRate = 60 };
			// Width, height and refresh rate must all match, so a swapped width and height is not
			// equivalent.
			Assert.True(hd.IsEquivalent(new Resolution { width = 1280, height = 720, refreshRate = 60 }));
			Assert.False(hd.IsEquivalent(new Resolution { width = 1280, height = 720, refreshRate = 30 }));
			Assert.False(hd.IsEquivalent(new Resolution { width = 720, height = 1280, refreshRate = 60 }));
			Assert.Equal("1280x720 60Hz", hd.ToStringDescription());

			Resolution screen = Screen.currentResolution;
			// Here both a 30Hz request at screen size and a request wider than the screen resolve
			// to the current screen resolution.
			Assert.Equal(screen, ResolutionExtensions.FindBestSupportedResolution(new Resolution { width = screen.width, height = screen.height, refreshRate = 30 }));
			Assert.Equal(screen, ResolutionExtensions.FindBestSupportedResolution(new Resolution { width = screen.width + 1000, height = 1, refreshRate = 60 }));
		}

		[Fact]
		public void NullSafeNameReadsDestroyedObjectsAsNull()
		{
			var card = new GameObject("Card");
			Assert.Equal("Card", card.NullSafeName());
			// A null reference reads as the text "null", and so does a destroyed object once a
			// frame has run.
			Assert.Equal("null", ((Object)null).NullSafeName());
			Object.Destroy(card);
			Engine.RunFrames(1, 0.02f);
			Assert.Equal("null", card.NullSafeName());
		}

		[Theory]
		[InlineData(SnapObject.SnapType.SnapToCenter, true, 1.5f)]
		[InlineData(SnapObject.SnapType.SnapToBottom, false, 1.5f)]
		[InlineData(SnapObject.SnapType.SnapToBottom, true, -2.5f)]
		public void SnapPointSitsAtCenterOrLowestVertexMinusOffset(SnapObject.SnapType type, bool withMesh, float y)
		{
			var rock = new GameObject("Rock");
			rock.transform.position = new Vector3(1f, 2f, 3f);
			rock.transform.localScale = new Vector3(2f, 2f, 2f);
			if (withMesh)
			{
				GameObject shape = rock.AddNewChild("Shape");
				// The mesh child is inactive, yet the bottom case still uses its vertices.
				shape.SetActive(false);
				shape.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0f, -1f, 0f), new Vector3(0f, 3f, 0f), new Vector3(1f, -2f, 5f) } };
			}
			SnapObject snap = rock.AddComponent<TerrainSnap>();
			// snapType is a private instance field, so the test sets it by reflection.
			typeof(SnapObject).GetField("snapType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(snap, type);
			snap.snapOffset = 0.5f;

			// UpdateSnapPoint returns the point and also stores it in SnapPoint.
			Assert.Equal(new Vector3(1f, y, 3f), snap.UpdateSnapPoint());
			Assert.Equal(new Vector3(1f, y, 3f), snap.SnapPoint);
		}
	}
}
