// Stand-in for Unity's engine runtime (UnityEngine): Behaviour, MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledRaw = true;
		internal bool awoken;
		internal bool enabledActive;

		/// <summary>OnEnable/OnDisable run when this changes on an active object.</summary>
		public bool enabled
		{
			get { return enabledRaw; }
			set { if (enabledRaw == value) return; enabledRaw = value; if (!destroyed) RefreshState(); }
		}

		/// <summary>Runs Awake once the object is active, then OnEnable/OnDisable as enabled-and-active changes.</summary>
		internal void RefreshState()
		{
			bool active = !destroyed && gameObject.activeInHierarchyRaw;
			if (active && !awoken)
			{
				awoken = true;
				if (this is MonoBehaviour mb) Engine.Call(mb, "Awake");
				if (destroyed || !gameObject.activeInHierarchyRaw) return;
			}
			bool now = active && enabledRaw;
			if (now == enabledActive) return;
			enabledActive = now;
			if (this is MonoBehaviour m)
			{
				if (now) { if (!m.inLive) { m.inLive = true; Engine.live.Add(m); } Engine.Call(m, "OnEnable"); }
				else { Engine.Call(m, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal bool inLive;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Invoke(this, methodName, value, true) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.Root == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking() { return Engine.invokes.Exists(i => i.owner == this); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.method == methodName); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A progress that completes over frames (level loads) or at once.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		internal void Complete() { progress = 1f; isDone = true; }
	}

	/// <summary>A running coroutine: a stack of iterators (nested IEnumerator yields) and what it waits on.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitOn;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			Root = routine;
			stack.Push(routine);
		}
		internal IEnumerator Root { get; }

		internal bool Ready(bool endOfFrame)
		{
			if (finished) return false;
			switch (waitOn)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= resumeTime;
				case Coroutine c: return !endOfFrame && (c.finished || c.owner.destroyed);
				case AsyncOperation a: return !endOfFrame && a.isDone;
				case WWW w: return !endOfFrame && w.isDone;
				default: return !endOfFrame && Time.frameCount >= resumeFrame;
			}
		}

		/// <summary>Runs until the next yield; a nested IEnumerator runs inside this one.</summary>
		internal void Step()
		{
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { finished = true; Debug.LogException(e); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) finished = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitOn = y;
				resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds ws) resumeTime = Time.time + ws.seconds;
				return;
			}
		}
	}
}
