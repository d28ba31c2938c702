/*
 * Builds a static map of rhythm point store products from Storage, plus a display list of those
 * whose display term contains the current time, sorted by Index. Each Data queues its localized
 * product image for download when it is created. GetData and UpdateDisplayList have an effect only
 * between Open and Close. Close nulls both collections, and Open always closes first, so reopening
 * rebuilds from the current Storage contents.
 */
using System;
using System.Collections.Generic;

using Ext;
using Ext.Unity3D.Cdn;

using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using System.Text;

namespace Quaretra
{
	public class RhythmPointStoreDataWrapper
	{
		private static Comparison<Data> sortComparsion = delegate(Data l, Data r) {

			return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
		};

		public static bool IsOpened { get; private set; }

		public class Data
		{
			private RhythmPointStoreData data;

			public Data(RhythmPointStoreData data)
			{
				this.data = data;

				AssetControl.AddDownloadPath(this.ProductImagePath);
			}

			public short Code { get { return this.data.code; } }
			/// <summary>
			/// Rebuilt through ToTerm on every read, so each IsDisplayed call builds a fresh term.
			/// </summary>
			public Term DisplayTerm { get { return this.data.ToTerm(5, -5); } }
			public int Index { get { return this.data.index; } }
			public int Quantity { get { return this.data.quantity; } }
			public int BonusQuantity { get { return this.data.bonusQuantity; } }
			public int Price { get { return this.data.price; } }
			public short TagIcon { get { return this.data.tagIcon; } }
			/// <summary>
			/// storeDesc is optional. When it has no value, the description is an empty string
			/// rather than a locale lookup.
			/// </summary>
			public string Desc { get { return this.data.storeDesc != null ? LocaleControl.GetString(this.data.storeDesc.Value) : string.Empty; } }
			public short EffectIndex {get { return this.data.effect; } }
			public string EventCode { get { return this.data.eventCode; } }
			public string AnalyticsData { get { return this.data.analyticsData; } }

			#region - ProductImagePath -

			private WWWFile.DownloadPath productImagePathKR;
			private WWWFile.DownloadPath productImagePathUS;
			/// <summary>
			/// Cached per language on first read. Korean uses the KR image with "_kr", and all
			/// other languages use the US image with "_us". Only the path built in the constructor
			/// is registered for download.
			/// </summary>
			public WWWFile.DownloadPath ProductImagePath
			{
				get {
					switch (LocaleControl.LanguageBuiltInType) {
					case Language.koKR:
						return this.productImagePathKR ?? (this.productImagePathKR = AssetPathControl.ToImagePath(
							this.data.productImageKR,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RHYTHM_POINT, this.Code.ToString(), "_kr"));
					default:
						return this.productImagePathUS ?? (this.productImagePathUS = AssetPathControl.ToImagePath(
							this.data.productImageUS,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RHYTHM_POINT, this.Code.ToString(), "_us"));
					}
				}
			}

			#endregion

			#region - Method -

			public bool IsDisplayed(DateTime now)
			{
				return this.DisplayTerm.Contains(now);
			}
			#endregion
		}

		public static Dictionary<short, Data> Map { get; private set; }
		public static List<Data> DisplayList { get; private set; }

		#region - Open, Close, GetData, Update -

		public static void Open()
		{
			Close();

			IsOpened = true;

			Map = new Dictionary<short, Data>(Storage<short, RhythmPointStoreData>.Count);

			var node = Storage<short, RhythmPointStoreData>.First;

			while (node != null) {
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);

				// Dictionary.Add throws on a duplicate key, leaving IsOpened true with a partly
				// filled Map.
				Map.Add(pair.Key, data);
			}

			UpdateDisplayList();
		}

		public static void Close()
		{
			if (IsOpened) {
				IsOpened = false;

				Map = null;
				DisplayList = null;
			}
		}

		/// <summary>
		/// Returns null when the wrapper is closed or the code is unknown.
		/// </summary>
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
		/// Items outside their display term are simply left out; no hide list is kept. An item
		/// whose check throws is logged and skipped. The list reflects the time of the last call,
		/// so it must be called again to pick up changes.
		/// </summary>
		public static void UpdateDisplayList()
		{
			if (IsOpened) {
				if (DisplayList == null) {
					DisplayList = new List<Data>();
				}

				DisplayList.Clear();

				var time = TimeControl.CurrentTime;

				var enumerator = Map.GetEnumerator();
				while (enumerator.MoveNext()) {
					try {
						var data = enumerator.Current.Value;
						if (data.IsDisplayed(time)) {
							DisplayList.Add(data);
						}
					} catch (Exception e) {
						Ext.Debugging.DebugX.LogWarning(e);
					}
				}

				DisplayList.Sort(RhythmPointStoreDataWrapper.sortComparsion);
			}
		}

		#endregion
	}
}
