// Stand-in for the Unity engine: SceneManager. There are no scene files: a load completes on a later frame and
// adds no object; a single-mode load destroys the objects not kept by DontDestroyOnLoad, as Unity does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		readonly int handle;
		internal Scene(int handle) { this.handle = handle; }
		SceneManager.Entry Entry { get { SceneManager.all.TryGetValue(handle, out var e); return e; } }
		public bool IsValid() { return Entry != null; }
		public string name { get { return Entry?.name; } }
		public string path { get { return Entry?.path; } }
		public int buildIndex { get { return Entry?.buildIndex ?? -1; } }
		public GameObject[] GetRootGameObjects() {
			var h = handle;
			return Player.objects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == h).ToArray();
		}
	}

	public static class SceneManager {
		internal class Entry { public int handle, buildIndex; public string name, path; }
		class Load { public AsyncOperation op; public string name; public int buildIndex, frame; public LoadSceneMode mode; }

		internal static readonly Dictionary<int, Entry> all = new Dictionary<int, Entry>();
		internal static readonly List<Entry> scenes = new List<Entry>();
		static readonly List<Load> loads = new List<Load>();
		static int nextHandle;
		internal static int activeHandle;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() { Clear(); }
		// Back to the one (empty) first scene of the build.
		internal static void Clear() {
			loads.Clear();
			scenes.Clear();
			all.Clear();
			Add(new Entry { handle = ++nextHandle, buildIndex = 0, name = "", path = "" });
			activeHandle = nextHandle;
		}

		static void Add(Entry e) { all[e.handle] = e; scenes.Add(e); }

		public static int sceneCount { get { return scenes.Count; } }
		public static Scene GetActiveScene() { return new Scene(activeHandle); }
		public static Scene GetSceneAt(int index) { return new Scene(scenes[index].handle); }
		public static Scene GetSceneByName(string name) { return new Scene(scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneName, -1, mode); }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneName, -1, mode); }
		/// <summary>
		/// Loading by build index gives the new scene an empty name and path here, whereas Unity
		/// names it after the scene at that index in the build.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue("", sceneBuildIndex, mode); }

		/// <summary>
		/// The unload here completes at once and destroys none of the scene's objects, unlike
		/// Unity, which unloads over later frames and destroys every object in that scene.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName) {
			var e = scenes.FirstOrDefault(s => s.name == sceneName);
			if (e != null) { scenes.Remove(e); sceneUnloaded?.Invoke(new Scene(e.handle)); }
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		static AsyncOperation Queue(string name, int buildIndex, LoadSceneMode mode) {
			// This log line is the stub's own; Unity prints nothing when a load is queued.
			Debug.Log("[engine] LoadSceneAsync " + (name.Length > 0 ? name : "#" + buildIndex));
			var op = new AsyncOperation();
			loads.Add(new Load { op = op, name = name, buildIndex = buildIndex, mode = mode, frame = Time.frameCount });
			return op;
		}

		// Called at the end of each frame: loads asked for on an earlier frame (and allowed to activate) complete.
		internal static void CompleteLoads() {
			foreach (var l in loads.ToArray()) {
				if (l.frame >= Time.frameCount) continue;
				l.op.progress = 0.9f;
				if (!l.op.allowSceneActivation) continue;
				loads.Remove(l);
				var entry = new Entry { handle = ++nextHandle, buildIndex = l.buildIndex, name = l.name, path = l.name.Length > 0 ? "Assets/" + l.name + ".unity" : "" };
				var old = GetActiveScene();
				if (l.mode == LoadSceneMode.Single) {
					foreach (var g in Player.objects.ToArray())
						if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad) Player.DestroyNow(g);
					var gone = scenes.ToArray();
					scenes.Clear();
					Add(entry);
					activeHandle = entry.handle;
					foreach (var s in gone) sceneUnloaded?.Invoke(new Scene(s.handle));
					activeSceneChanged?.Invoke(old, new Scene(entry.handle));
				} else Add(entry);
				l.op.Complete();
				Debug.Log("[engine] scene loaded " + (l.name.Length > 0 ? l.name : "#" + l.buildIndex));
				sceneLoaded?.Invoke(new Scene(entry.handle), l.mode);
			}
		}
	}
}
