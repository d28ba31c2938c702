// Stand-in for the Unity engine: the player's frame loop, which the host and the tests drive by calling
// Player.RunFrame(); Player.Reset() destroys every object and clears the engine's static state.
// Player is not a Unity type: it is internal, seen only by the host and the tests, so that it never clashes with
// the game's own Player class in files that import UnityEngine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Quaretra.Tests")]
[assembly: InternalsVisibleTo("Host")]

namespace UnityEngine {
	internal static class Player {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		// Set by Application.Quit; the host stops its loop on it.
		public static bool quitRequested { get; internal set; }

		// One frame: Start for new components, Update, coroutines, LateUpdate, end-of-frame coroutines, the destroy
		// queue, then scene loads that were asked for on an earlier frame.
		public static void RunFrame() {
			Time.Advance();
			foreach (var b in Live()) if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) { b.started = true; b.SendMessage("Start"); }
			Send("Update");
			Coroutines.Run(false);
			Send("LateUpdate");
			Coroutines.Run(true);
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			SceneManagement.SceneManager.CompleteLoads();
		}

		static IEnumerable<MonoBehaviour> Live() {
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m) yield return m;
		}
		static void Send(string message) {
			foreach (var b in Live()) if (b.started && b.isActiveAndEnabled && !b.destroyed) b.SendMessage(message);
		}

		internal static void Quit() {
			if (quitRequested) return;
			quitRequested = true;
			foreach (var b in Live()) if (b.isActiveAndEnabled) b.SendMessage("OnApplicationQuit");
		}

		public static void Reset() {
			foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear();
			destroyQueue.Clear();
			Coroutines.Clear();
			SceneManagement.SceneManager.Clear();
			PlayerPrefs.Unload();
			Time.Reset();
			Input.Reset();
			quitRequested = false;
		}

		internal static void QueueDestroy(Object obj, float at) {
			if (!destroyQueue.Any(d => ReferenceEquals(d.Key, obj))) destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
		}

		// Destroys now: OnDisable, then OnDestroy for each script that woke, children included.
		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject g) {
				if (g.activeInHierarchy) g.Deactivate();
				foreach (var child in g.transform.children.ToArray()) DestroyNow(child.go);
				foreach (var c in g.components.ToArray()) DestroyComponent(c);
				g.transform.SetParentRaw(null);
				g.destroyed = true;
				objects.Remove(g);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c is Behaviour b && b.enableRan) { b.enableRan = false; b.SendMessage("OnDisable"); }
				DestroyComponent(c);
				c.go?.components.Remove(c);
			} else obj.destroyed = true;
		}
		static void DestroyComponent(Component c) {
			if (c is Behaviour b) {
				Coroutines.StopAll(b);
				if (b.awoken) b.SendMessage("OnDestroy");
			}
			c.destroyed = true;
		}
	}

	public static class Time {
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static double last;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		// Advances by the real time elapsed since the last frame (game time capped at 1/3 s, Unity's default maximumDeltaTime).
		internal static void Advance() {
			double now = clock.Elapsed.TotalSeconds;
			unscaledDeltaTime = (float)(now - last);
			last = now;
			frameCount++;
			unscaledTime += unscaledDeltaTime;
			deltaTime = Math.Min(unscaledDeltaTime, 1f / 3f);
			time += deltaTime;
		}
		internal static void Reset() {
			last = clock.Elapsed.TotalSeconds;
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}
}
