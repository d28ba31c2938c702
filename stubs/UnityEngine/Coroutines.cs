// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A yield instruction that is an IEnumerator: the coroutine waits while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		public float waitTime { get; set; }
		float until = -1f;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until) return true;
				until = -1f;
				return false;
			}
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int lastFrame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}

	internal static class Coroutines {
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine(owner, routine);
			running.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine up to its next yield; nested IEnumerators (and CustomYieldInstructions) run inside it.
		static void Step(Coroutine c) {
			c.lastFrame = Time.frameCount;
			c.wait = null;
			while (c.stack.Count > 0 && !c.done) {
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); break; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				var cur = e.Current;
				if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = cur;
				if (cur is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
			Finish(c);
		}
		static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

		static bool Ready(Coroutine c) {
			if (c.lastFrame == Time.frameCount) return false;
			switch (c.wait) {
				case WaitForEndOfFrame _: return false;
				case WaitForSeconds _: return Time.time >= c.resumeAt;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		// One pass over the running coroutines: after Update (endOfFrame false) or at the end of the frame.
		internal static void Run(bool endOfFrame) {
			foreach (var c in running.ToArray())
				if (!c.done && (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c))) Step(c);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match) {
			foreach (var c in running.ToArray()) if (c.owner == (object)owner && match(c)) Finish(c);
		}
		internal static void StopAll(Behaviour owner) { Stop(owner as MonoBehaviour, c => true); }
		internal static void Clear() { foreach (var c in running) c.done = true; running.Clear(); }
	}
}
