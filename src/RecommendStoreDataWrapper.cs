/*
 * Builds a static catalogue of recommended store products from the Storage table. It splits them
 * into a display list of items whose display term contains the current time, sorted by Index, and
 * a hide list of the rest. Open rebuilds everything and then starts LoadAsync, which compares the
 * displayed items against a code-to-price dictionary cached on disk and flags any item that is
 * missing from the cache or has a changed price. SaveAsync writes the current display list to that
 * same cache, so the next load flags only items added or repriced since the save. Close nulls all
 * three collections.
 */
using System;
using System.Collections.Generic;

using Ext;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;

using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using System.Text;

namespace Quaretra
{
	public class RecommendStoreDataWrapper
	{
		/// <summary>
		/// Sorts by ascending Index. Equal indices compare as 0, and List.Sort is unstable, so such
		/// items may come out in any order.
		/// </summary>
		private static Comparison<Data> sortComparsion = delegate(Data l, Data r) {

			return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
		};

		public static bool IsOpened { get; private set; }

		private static bool isNewMark = false;
		public static bool IsNewMark {
			get { return isNewMark; }
			set {
				isNewMark = value;
				// The setter broadcasts on every assignment, even when the value does not change,
				// so each write notifies listeners with the "Store" tag.
				Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "Store" });
			}
		}

		public class Data
		{
			private RecommendStoreData data;

			/// <summary>
			/// The payment category is resolved once here. Reading both image path properties
			/// queues them for download, but only the paths for the language active at construction
			/// time are built and registered.
			/// </summary>
			public Data(RecommendStoreData data)
			{
				this.data = data;

				this.PaymentType = AssetControl.GetItemCategory(this.data.paymentType);

				AssetControl.AddDownloadPath(this.ProductImagePath);
				AssetControl.AddDownloadPath(this.ProductSmallImagePath);
			}

			public short Code { get { return this.data.code; } }
			/// <summary>
			/// Rebuilt from the record through ToTerm on every read, so IsDisplayed and IsTimeLimit
			/// each call it again.
			/// </summary>
			public Term DisplayTerm { get { return this.data.ToTerm(0, 0); } }
			public int Index { get { return this.data.index; } }
			public string Description { get { return LocaleControl.GetString(this.data.description); } }
			public ItemCategory PaymentType { get; private set; }
			public short BuyCount { get { return this.data.buyCount; } }
			public short TagIcon { get { return this.data.tagIcon; } }
			public int Price { get { return this.data.price; } }
			public string AnalyticsData { get { return this.data.analyticsData; } }

			private WWWFile.DownloadPath productImagePathKR;
			private WWWFile.DownloadPath productImagePathUS;
			/// <summary>
			/// Builds a path lazily and caches it, one per language. The Korean built-in language
			/// uses the KR image with the "_kr_l" suffix, and every other language falls back to
			/// the US image. After a language switch, the other path is built on its first read and
			/// is not queued for download.
			/// </summary>
			public WWWFile.DownloadPath ProductImagePath {
				get
				{
					switch (LocaleControl.LanguageBuiltInType) {
					case Language.koKR:
						return this.productImagePathKR ?? (this.productImagePathKR = AssetPathControl.ToImagePath(
							this.data.productImageKR,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RECOMMNEND, this.Code.ToString(), "_kr_l"));
					default:
						return this.productImagePathUS ?? (this.productImagePathUS = AssetPathControl.ToImagePath(
							this.data.productImageUS,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RECOMMNEND, this.Code.ToString(), "_us_l"));
					}
				}
			}

			private WWWFile.DownloadPath productSmallImagePathKR;
			private WWWFile.DownloadPath productSmallImagePathUS;
			public WWWFile.DownloadPath ProductSmallImagePath {
				get
				{
					switch (LocaleControl.LanguageBuiltInType) {
					case Language.koKR:
						return this.productSmallImagePathKR ?? (this.productSmallImagePathKR = AssetPathControl.ToImagePath(
							this.data.productSmallImageKR,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RECOMMNEND, this.Code.ToString(), "_kr_s"));
					default:
						return this.productSmallImagePathUS ?? (this.productSmallImagePathUS = AssetPathControl.ToImagePath(
							this.data.productSmallImageUS,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RECOMMNEND, this.Code.ToString(), "_us_s"));
					}
				}
			}

			/// <summary>
			/// False only when the term ends at DateTime.MaxValue, which is how an open-ended
			/// display period is represented.
			/// </summary>
			public bool IsTimeLimit { get { return (this.DisplayTerm.EndAt == DateTime.MaxValue) ? false : true; } }

			/// <summary>
			/// Set by LoadAsync and cleared only by HideNewMark; nothing else here resets it.
			/// </summary>
			public bool IsNewMark { get; set; }

			public bool IsDisplayed(DateTime now)
			{
				return this.DisplayTerm.Contains(now);
			}
		}

		public static Dictionary<short, Data> Map { get; private set; }
		public static List<Data> DisplayList { get; private set; }
		public static List<Data> HideList { get; private set; }

		#region - Open, Close, GetData, Update -

		/// <summary>
		/// The order matters: Close discards the old collections, then Map is filled, then
		/// UpdateDisplayList runs (it needs IsOpened and Map), and finally LoadAsync, whose
		/// callback reads DisplayList.
		/// </summary>
		public static void Open()
		{
            Close();

            IsOpened = true;

            Map = new Dictionary<short, Data>(Storage<short, RecommendStoreData>.Count);

            var node = Storage<short, RecommendStoreData>.First;

            while (node != null) {
                var pair = node.Value;
                node = node.Next;

                var data = new Data(pair.Value);

                // Dictionary.Add throws on a duplicate key, which aborts Open with IsOpened
                // already true.
                Map.Add(pair.Key, data);
            }

			UpdateDisplayList ();

            LoadAsync();
        }

        public static void Close()
        {
            if (IsOpened) {
                IsOpened = false;

                Map = null;
				DisplayList = null;
				HideList = null;
            }
        }

        public static Data GetData(short code)
        {
            if (IsOpened) {
                Data data = null;

                if (Map.TryGetValue(code, out data)) {
                    return data;
                }
            }

            return null;
        }

		/// <summary>
		/// Refills both lists in place from Map. An item whose display check throws is logged and
		/// placed in neither list. Only DisplayList is sorted.
		/// </summary>
		public static void UpdateDisplayList()
		{
			if (IsOpened) {
				if (DisplayList == null) {
					DisplayList = new List<Data>();
				}

				if (HideList == null) {
					HideList = new List<Data>();
				}

				DisplayList.Clear ();
				HideList.Clear ();

				var time = TimeControl.CurrentTime;

				var enumerator = Map.GetEnumerator ();
				while(enumerator.MoveNext ()) {
					try {
						var data = enumerator.Current.Value;
						if (data.IsDisplayed (time)) {
							DisplayList.Add (data);
						} else {
							HideList.Add (data);
						}
					} catch (Exception e) {
						Ext.Debugging.DebugX.LogWarning(e);
					}
				}

				DisplayList.Sort(RecommendStoreDataWrapper.sortComparsion);
			}
		}

		/// <summary>
		/// Returns true as soon as any hidden item has entered its display term, meaning the lists
		/// are stale. It does not detect displayed items whose term has ended. It returns false
		/// before Open or after Close, when HideList is null.
		/// </summary>
		public static bool IsUpdateDisplayList()
		{
			if (HideList != null) {
				var time = TimeControl.CurrentTime;

				for(int i=0;i<HideList.Count;i++) {
					var data = HideList [i];
					if (data.IsDisplayed (time)) {
						return true;
					}
				}
			}
			return false;
		}

		public static void CheckNewMark()
		{
			UpdateDisplayList ();
			LoadAsync ();
		}

		/// <summary>
		/// Requires Open to have run, because Map is enumerated without a null check. Clearing the
		/// global mark broadcasts once.
		/// </summary>
		public static void HideNewMark()
		{
			var enumerator = Map.GetEnumerator ();
			while(enumerator.MoveNext ()) {
				var data = enumerator.Current.Value;
				if (data == null) {
					continue;
				}

				data.IsNewMark = false;
			}

			RecommendStoreDataWrapper.IsNewMark = false;
		}

		#endregion


		#region - File -

		/// <summary>
		/// Snapshots the displayed items as code to price. This requires DisplayList to be
		/// non-null, so it must be called after Open.
		/// </summary>
		public static void SaveAsync(Action callback = null)
		{
			var dic = new Dictionary<short, int>();

			for (int i = 0; i < DisplayList.Count; i++) {
				var data = DisplayList [i];
				if (data == null) {
					continue;
				}

				dic.Add (data.Code, data.Price);
			}


			CoroutineTaskManager.AddTask(
				FileControl.OnSaveTask(
					signal : new CancellableSignal(() => !RecommendStoreDataWrapper.IsOpened),
					path : AssetPathControl.STORE_CACHE_PATH,
					obj : dic,
					callback : callback));
		}

		public static void LoadAsync(Action callback = null)
		{
			CoroutineTaskManager.AddTask(
				FileControl.OnLoadTask<Dictionary<short, int>>(
					signal : new CancellableSignal(() => !RecommendStoreDataWrapper.IsOpened),
					path : AssetPathControl.STORE_CACHE_PATH,
					callback : delegate(Dictionary<short, int> map) {
						// With cache {7:100}: a displayed item with code 7 and price 120 is
						// flagged, an item with code 9 is flagged because it is absent, and code 7
						// at price 100 is not flagged. A null map (no cache) flags every displayed
						// item.
						var isNewMark = false;

						for(int i=0;i<DisplayList.Count;i++) {
							var data = DisplayList[i];
							if (data == null) {
								continue;
							}

							if (map != null) {
								int value = 0;
								if (map.TryGetValue (data.Code, out value)) {
									if (data.Price != value) {
										isNewMark = true;
										data.IsNewMark = true;
									}
								} else {
									isNewMark = true;
									data.IsNewMark = true;
								}
							} else {
								isNewMark = true;
								data.IsNewMark = true;
							}

							// This sits inside the loop, so it broadcasts once per non-null
							// displayed item and ends true if any item was flagged. With an empty
							// DisplayList the global mark is left untouched.
							RecommendStoreDataWrapper.IsNewMark = isNewMark;
						}

						if (callback != null) {
							callback ();
						}

						return;
					}));
		}

		#endregion
	}
}
