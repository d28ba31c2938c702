/*
 * Builds a static map of ruby store products from Storage, plus a display list limited to entries
 * whose display term contains the current time, sorted by Index. Each Data queues its product
 * image for the current language for download on construction. Open closes any previous state,
 * fills Map, and then builds the display list. GetData and UpdateDisplayList do nothing useful
 * until Open has run.
 */
using System;
using System.Collections.Generic;

using Ext;
using Ext.Unity3D.Cdn;

using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;

namespace Quaretra
{
	public class RubyStoreDataWrapper
	{
		private static Comparison<Data> sortComparsion = delegate(Data l, Data r) {

			return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
		};

		public static bool IsOpened { get; private set; }

		public class Data
		{
			private RubyStoreData data;

			public Data(RubyStoreData data)
			{
				this.data = data;

				AssetControl.AddDownloadPath(this.ProductImagePath);
			}

			public short Code { get { return this.data.code; } }
			/// <summary>
			/// Rebuilt through ToTerm on every read rather than stored.
			/// </summary>
			public Term DisplayTerm { get { return this.data.ToTerm(5, -5); } }
			public int Index { get { return this.data.index; } }
			public int Quantity { get { return this.data.quantity; } }
			public int BonusQuantity { get { return this.data.bonusQuantity; } }
			public int Price { get { return this.data.price; } }
			public short BackgroundType {get{ return this.data.bgType; } }
			public short TagIcon { get {return this.data.tagIcon; } }
			public string EventCode { get { return this.data.eventCode; } }
			public string AnalyticsData { get { return this.data.analyticsData; } }
			public bool IsInventoryMax { get { return this.data.inventoryMax; } }

			#region - ProductImagePath -

			private WWWFile.DownloadPath productImagePathKR;
			private WWWFile.DownloadPath productImagePathUS;
			/// <summary>
			/// Builds the path lazily and caches it per language. koKR selects the KR image with
			/// the "_kr" suffix, and any other language selects the US image. Only the path read in
			/// the constructor is queued for download.
			/// </summary>
			public WWWFile.DownloadPath ProductImagePath
			{
				get {
					switch (LocaleControl.LanguageBuiltInType) {
					case Language.koKR:
						return this.productImagePathKR ?? (this.productImagePathKR = AssetPathControl.ToImagePath(
							this.data.productImageKR,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RUBY, this.Code.ToString(), "_kr"));
					default:
						return this.productImagePathUS ?? (this.productImagePathUS = AssetPathControl.ToImagePath(
							this.data.productImageUS,
							AssetPathControl.PATH_FOLDER_IMAGE_STORE_RUBY, this.Code.ToString(), "_us"));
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

			// Capacity is taken from the Storage count. Dictionary.Add below throws if a key
			// repeats, which aborts Open part way through.
			Map = new Dictionary<short, Data>(Storage<short, RubyStoreData>.Count);

			var node = Storage<short, RubyStoreData>.First;

			while (node != null) {
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);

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
		/// Returns null when the wrapper is closed or the code is absent.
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
		/// Refills the existing list in place, so callers holding a reference see the new contents.
		/// Failing entries are logged and skipped, and the result is ordered by Index.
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

				DisplayList.Sort(RubyStoreDataWrapper.sortComparsion);
			}
		}

		#endregion
	}
}
