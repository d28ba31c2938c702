// Stand-in for the maker's framework "Ext.Unity3D.Cdn": WWWFile loads data over the engine's WWW (http:// and
// file:// URLs), keeps a file cache (each file beside a ".ver" file holding its version) and a ref-counted ram cache
// within Capacity entries / MemoryCapacity bytes. Requests queue on LoadWorkers and run one per worker (ASYNC ones
// on their own); WWWFile.Update(), called every frame, drives them and calls the callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ext.Async;
using Ext.Collection;
using UnityEngine;
using UnityEngine.UI;

namespace Ext.Unity3D.Cdn {
	public static class WWWFile {
		/// <summary>What the data is: TEXTURE data also gives Result.Value.Texture; the others are bytes/text.</summary>
		public enum TYPE { BYTES, TEXTURE, Json, ASSET, BUILT_IN }

		/// <summary>Queue placement: Fast and NEW go to the front of a worker's queue, ASYNC runs at once on its
		/// own, NETWORK_CACHE_FILE asks the network first and falls back to the cached file; the rest queue at the
		/// tail.</summary>
		public enum ORDER { Tail, Fast, Slow, NEW, ASYNC, NETWORK_CACHE_FILE, BEST_SIZE }

		public delegate void OnResultCallback(Result ret);

		/// <summary>One place the data can be fetched from.</summary>
		public class Location {
			public string Url { get; private set; }
			/// <summary>Data fetched from here is not kept in the ram cache.</summary>
			public bool NoRamCache { get; private set; }
			public Location(string url, bool noRamCache) { Url = url; NoRamCache = noRamCache; }

			/// <summary>The URL followed by its mirrors, tried in this order.</summary>
			public static Location[] CreateNet(string url, bool noRamCache = false, string[] mirrors = null) {
				var list = new List<Location> { new Location(url, noRamCache) };
				if (mirrors != null) foreach (var m in mirrors) list.Add(new Location(m, noRamCache));
				return list.ToArray();
			}
			public override string ToString() { return Url; }
		}

		/// <summary>Where a file comes from (Url / Locations) and where it is cached (FilePath, with Version).
		/// Without a file path nothing is cached on disk.</summary>
		public class DownloadPath {
			readonly TYPE type;
			readonly string url, filePath, version;
			readonly Location[] locations;

			public DownloadPath(TYPE type, string url) : this(type, url, null, null, false) { }
			/// <summary>checkVersion: a cached file counts only when its stored version equals version.</summary>
			public DownloadPath(TYPE type, string url, string filePath, string version, bool checkVersion) {
				this.type = type;
				this.url = url;
				this.filePath = filePath;
				this.version = checkVersion ? (version ?? string.Empty) : null;
				locations = Location.CreateNet(url);
			}

			public TYPE Type() { return type; }
			public string Url() { return url; }
			public string FilePath() { return filePath; }
			/// <summary>The version the cached file must carry; null when any cached file will do.</summary>
			public string Version() { return version; }
			public Location[] Locations() { return locations; }
			public TYPE _UnsafeAccess_Type() { return type; }
			public string _UnsafeAccess_FilePath() { return filePath; }
			public string _UnsafeAccess_Version() { return version; }
			public Location[] _UnsafeAccess_Locations() { return locations; }

			/// <summary>file:// URI of the cached file when it is there, else null.</summary>
			public static string GetFileInstalledUri(DownloadPath path) {
				return path != null && FileValid(path.filePath, null) ? Ext.String.MakeFileUri.Rebuild(path.filePath) : null;
			}
			public override string ToString() { return url + (filePath != null ? " -> " + filePath + "#" + version : ""); }
		}

		/// <summary>The outcome of one load; Bytes is null until it succeeded.</summary>
		public class Data {
			public string Url { get; internal set; }
			public string FilePath { get; internal set; }
			public bool IsDone { get; internal set; }
			public bool IsSucceed { get; internal set; }
			public string Error { get; internal set; }
			public Exception Except { get; internal set; }
			public byte[] Bytes { get; internal set; }
			/// <summary>The bytes as UTF-8 text (a leading BOM dropped).</summary>
			public string Utf8 {
				get {
					if (Bytes == null) return null;
					int skip = Bytes.Length >= 3 && Bytes[0] == 0xEF && Bytes[1] == 0xBB && Bytes[2] == 0xBF ? 3 : 0;
					return Encoding.UTF8.GetString(Bytes, skip, Bytes.Length - skip);
				}
			}
			Texture2D texture;
			/// <summary>The bytes decoded as an image (made once and shared); null when they are not one.</summary>
			public Texture2D Texture {
				get {
					if (!texture && Bytes != null) {
						var t = new Texture2D(2, 2);
						if (t.LoadImage(Bytes)) texture = t;
					}
					return texture;
				}
			}
		}

		/// <summary>A request and, once done, its Data. Close gives up its hold on the ram cache (or stops it while
		/// it is still waiting).</summary>
		public class Result {
			public Data Value { get; internal set; }
			internal string filePath, version, ramKey;
			internal Location[] locations;
			internal int locationIndex, retry;
			internal uint maxRetryCount;
			internal ORDER order;
			internal bool fromRam, holdsRam, closed;
			internal OnResultCallback callback;
			internal WWW www;

			public void Close() {
				if (closed) return;
				closed = true;
				if (!Value.IsDone) Cancel(this, "closed");
				if (holdsRam) { holdsRam = false; RamCacheMap.Release(ramKey); }
			}
		}

		public class LoadWorker {
			public enum STATE { Idle, Loading }
			public STATE state;
			public List<Result> list = new List<Result>();
			internal Result current;
		}

		static int capacity = 256;
		static long memoryCapacity = 32L * 1024 * 1024;
		public static int Capacity { get { return capacity; } set { capacity = value; RamCacheMap.Capacity = value; } }
		public static long MemoryCapacity { get { return memoryCapacity; } set { memoryCapacity = value; RamCacheMap.WeightCapacity = value; } }
		public static PoolDictionary<string, Data> RamCacheMap { get; private set; }
		public static LoadWorker[] LoadList { get; private set; }
		public static List<Result> SoloList { get; private set; }
		static readonly List<WWWFileWaiting> waitings = new List<WWWFileWaiting>();

		static WWWFile() { Reset(); }
		static void Reset() {
			RamCacheMap = new PoolDictionary<string, Data>(capacity, memoryCapacity);
			LoadList = new LoadWorker[4];
			for (int i = 0; i < LoadList.Length; ++i) LoadList[i] = new LoadWorker();
			SoloList = new List<Result>();
		}

		public static Result LoadFrom_Location(TYPE type, Location[] locations, uint maxRetryCount = 0, ORDER order = ORDER.Tail, OnResultCallback callback = null) {
			return Enqueue(type, null, null, null, locations, maxRetryCount, order, callback);
		}
		public static Result LoadFrom_File_or_Location(TYPE type, string filePath, string version, Location[] locations, uint maxRetryCount = 0, ORDER order = ORDER.Tail, OnResultCallback callback = null) {
			return Enqueue(type, null, filePath, version, locations, maxRetryCount, order, callback);
		}
		/// <summary>As LoadFrom_File_or_Location, first looking in the ram cache under url (and keeping the data
		/// there).</summary>
		public static Result LoadFrom_Ram_or_File_or_Location(TYPE type, string url, string filePath, string version, Location[] locations, uint maxRetryCount = 0, ORDER order = ORDER.Tail, OnResultCallback callback = null) {
			bool noRam = locations != null && Array.Exists(locations, l => l.NoRamCache);
			return Enqueue(type, noRam ? null : url, filePath, version, locations, maxRetryCount, order, callback);
		}

		/// <summary>True when the path's file is cached with the version asked (the path's own when null).</summary>
		public static bool DownloadPathExists(DownloadPath path, string version = null) {
			return path != null && FileValid(path.FilePath(), version ?? path.Version());
		}
		public static void RemoveRamCache(string url) { if (url != null) RamCacheMap.Remove(url); }
		public static void RemoveUnusedRamCacheAll() { RamCacheMap.RemoveUnusedAll(); }

		/// <summary>Stops every waiting and running request (each ends failed, without its callback).</summary>
		public static void StopTasks() {
			foreach (var w in LoadList) {
				foreach (var r in w.list.ToArray()) Cancel(r, "stopped");
				if (w.current != null) Cancel(w.current, "stopped");
			}
			foreach (var r in SoloList.ToArray()) Cancel(r, "stopped");
		}
		/// <summary>Stops everything and empties the ram cache.</summary>
		public static void Terminate() {
			StopTasks();
			waitings.Clear();
			RamCacheMap.Clear();
			Reset();
		}

		/// <summary>Starts queued requests, polls the running ones, calls callbacks of finished ones and of
		/// finished WWWFileWaitings.</summary>
		public static void Update() {
			foreach (var w in LoadList) {
				if (w.current == null && w.list.Count > 0) {
					w.current = w.list[0];
					w.list.RemoveAt(0);
					w.state = LoadWorker.STATE.Loading;
				}
				if (w.current != null && Step(w.current)) {
					w.current = null;
					w.state = LoadWorker.STATE.Idle;
				}
			}
			for (int i = 0; i < SoloList.Count; ++i) {
				if (Step(SoloList[i])) SoloList.RemoveAt(i--);
			}
			foreach (var waiting in waitings.ToArray()) {
				if (!waiting.IsDone) continue;
				waitings.Remove(waiting);
				if (waiting.Callback != null) waiting.Callback(waiting);
			}
		}
		internal static void Watch(WWWFileWaiting waiting) { if (!waitings.Contains(waiting)) waitings.Add(waiting); }
		internal static void Unwatch(WWWFileWaiting waiting) { waitings.Remove(waiting); }

		static Result Enqueue(TYPE type, string ramKey, string filePath, string version, Location[] locations, uint maxRetryCount, ORDER order, OnResultCallback callback) {
			var r = new Result {
				Value = new Data { FilePath = filePath, Url = locations != null && locations.Length > 0 ? locations[0].Url : null },
				ramKey = ramKey, filePath = filePath, version = version, locations = locations ?? new Location[0],
				maxRetryCount = maxRetryCount, order = order, callback = callback,
			};
			if (order == ORDER.ASYNC) { SoloList.Add(r); return r; }
			LoadWorker worker = LoadList[0];
			foreach (var w in LoadList) if (Load(w) < Load(worker)) worker = w;
			if (order == ORDER.Fast || order == ORDER.NEW) worker.list.Insert(0, r); else worker.list.Add(r);
			return r;
		}
		static int Load(LoadWorker w) { return w.list.Count + (w.current != null ? 1 : 0); }

		/// <summary>Moves a request on; true once it is finished.</summary>
		static bool Step(Result r) {
			if (r.Value.IsDone) return true;
			try {
				if (r.www == null) {
					Data cached;
					if (r.ramKey != null && RamCacheMap.TryRetain(r.ramKey, out cached)) {
						r.Value = cached;
						r.fromRam = r.holdsRam = true;
						return Finish(r, null);
					}
					if (r.order != ORDER.NETWORK_CACHE_FILE && FileValid(r.filePath, r.version)) return Finish(r, File.ReadAllBytes(r.filePath));
					if (r.locationIndex >= r.locations.Length) {
						if (r.order == ORDER.NETWORK_CACHE_FILE && FileValid(r.filePath, null)) return Finish(r, File.ReadAllBytes(r.filePath));
						return Fail(r, r.Value.Error ?? "no location to load from", r.Value.Except);
					}
					r.Value.Url = r.locations[r.locationIndex].Url;
					r.www = new WWW(r.Value.Url);
				}
				if (!r.www.isDone) return false;
				var www = r.www;
				r.www = null;
				if (!string.IsNullOrEmpty(www.error)) {
					r.Value.Error = www.error;
					if (r.retry++ >= r.maxRetryCount) { r.retry = 0; r.locationIndex++; }
					www.Dispose();
					return false;
				}
				byte[] bytes = www.bytes;
				www.Dispose();
				if (r.filePath != null) {
					Directory.CreateDirectory(Path.GetDirectoryName(r.filePath));
					File.WriteAllBytes(r.filePath, bytes);
					File.WriteAllText(r.filePath + ".ver", r.version ?? string.Empty);
				}
				return Finish(r, bytes);
			} catch (Exception e) {
				if (r.www != null) { r.www.Dispose(); r.www = null; }
				return Fail(r, e.Message, e);
			}
		}

		static bool Finish(Result r, byte[] bytes) {
			if (!r.fromRam) {
				r.Value.Bytes = bytes;
				r.Value.Error = null;
				r.Value.IsSucceed = true;
				if (r.ramKey != null) { RamCacheMap.Add(r.ramKey, r.Value, bytes.LongLength); r.holdsRam = true; }
			}
			return Done(r);
		}
		static bool Fail(Result r, string error, Exception except) {
			r.Value.Error = error;
			r.Value.Except = except;
			return Done(r);
		}
		static bool Done(Result r) {
			r.Value.IsDone = true;
			if (r.callback != null) {
				try { r.callback(r); } catch (Exception e) { Debug.LogException(e); }
			}
			return true;
		}
		static void Cancel(Result r, string reason) {
			if (r.Value.IsDone) return;
			foreach (var w in LoadList) {
				w.list.Remove(r);
				if (w.current == r) { w.current = null; w.state = LoadWorker.STATE.Idle; }
			}
			SoloList.Remove(r);
			if (r.www != null) { r.www.Dispose(); r.www = null; }
			r.Value.Error = reason;
			r.Value.IsDone = true;
		}

		internal static bool FileValid(string filePath, string version) {
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return false;
			if (version == null) return true;
			string ver = filePath + ".ver";
			return File.Exists(ver) && File.ReadAllText(ver) == version;
		}
	}

	/// <summary>Reads a DownloadPath's parts (null-safe).</summary>
	public static class WWWFile_DownloadPathExternalInterface {
		public static bool IsBuiltIn(WWWFile.DownloadPath path) {
			string file = path != null ? path.FilePath() : null;
			return file != null && file.StartsWith(Application.streamingAssetsPath) && File.Exists(file);
		}
		public static WWWFile.TYPE Type(WWWFile.DownloadPath path) { return path != null ? path.Type() : default(WWWFile.TYPE); }
		public static string Url(WWWFile.DownloadPath path) { return path != null ? path.Url() : null; }
		public static string FilePath(WWWFile.DownloadPath path) { return path != null ? path.FilePath() : null; }
		public static string Version(WWWFile.DownloadPath path) { return path != null ? path.Version() : null; }
		public static WWWFile.Location[] Locations(WWWFile.DownloadPath path) { return path != null ? path.Locations() : null; }
	}

	/// <summary>Waits for a set of WWWFile results; Callback runs (from WWWFile.Update) once all are done.</summary>
	public class WWWFileWaiting {
		readonly List<WWWFile.Result> results = new List<WWWFile.Result>();
		bool started;
		public Action<WWWFileWaiting> Callback;

		public void Add(WWWFile.Result result) { if (result != null) results.Add(result); }
		public void Start() { started = true; WWWFile.Watch(this); }
		/// <summary>Stops the results not yet done; the callback is not called.</summary>
		public void Cancel() {
			WWWFile.Unwatch(this);
			foreach (var r in results) if (!r.Value.IsDone) r.Close();
		}
		public bool IsDone { get { return started && results.TrueForAll(r => r.Value.IsDone); } }
		public float Progress {
			get {
				if (results.Count == 0) return started ? 1f : 0f;
				int done = 0;
				foreach (var r in results) if (r.Value.IsDone) ++done;
				return (float)done / results.Count;
			}
		}
	}

	/// <summary>Puts CDN textures on raw images: a new request replaces the image's earlier one.</summary>
	public static class WWWManaged {
		static readonly Dictionary<RawImage, WWWFile.Result> current = new Dictionary<RawImage, WWWFile.Result>();

		/// <summary>Loads path (from the ram cache when useRamCache) and shows it on image. emptyTexture is shown
		/// meanwhile and on failure; hideWhileLoading turns the image off until it has the texture. callback gets
		/// success, unless the image is gone, another request replaced this one or signal was cancelled.</summary>
		public static void SetCdnTexture(this RawImage image, WWWFile.DownloadPath path, Texture emptyTexture = null, Action<bool> callback = null,
			bool hideWhileLoading = false, bool useRamCache = true, CancellableSignal signal = null) {
			if (!image) return;
			WWWFile.Result old;
			if (current.TryGetValue(image, out old)) { current.Remove(image); old.Close(); }
			image.texture = emptyTexture;
			if (path == null) { if (callback != null) callback(false); return; }
			if (hideWhileLoading) image.enabled = false;
			WWWFile.OnResultCallback done = ret => {
				WWWFile.Result mine;
				if (!image || !current.TryGetValue(image, out mine) || mine != ret || CancellableSignal.IsCanceled(signal)) return;
				bool ok = ret.Value.IsSucceed && ret.Value.Texture;
				image.texture = ok ? ret.Value.Texture : emptyTexture;
				if (hideWhileLoading) image.enabled = true;
				if (callback != null) callback(ok);
			};
			current[image] = useRamCache
				? WWWFile.LoadFrom_Ram_or_File_or_Location(path.Type(), path.Url(), path.FilePath(), path.Version(), path.Locations(), 1, WWWFile.ORDER.Fast, done)
				: WWWFile.LoadFrom_File_or_Location(path.Type(), path.FilePath(), path.Version(), path.Locations(), 1, WWWFile.ORDER.Fast, done);
		}
	}
}
