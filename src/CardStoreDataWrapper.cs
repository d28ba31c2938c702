/*
 * Builds a static, code-keyed cache of card store entries from Storage<short, CardStoreData>, plus
 * a list of the entries to show, filtered by time and sorted by Index. Open clears any previous
 * state, wraps every stored record in a Data object, then calls UpdateDisplayList. Close drops
 * both collections. GetData and UpdateDisplayList return nothing until Open has run. Each Data
 * registers its product image download with AssetControl when it is built.
 */
using Quaretra;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Ext;
using Ext.Debugging;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using System;
using System.Collections.Generic;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;
namespace Quaretra
{
	public class CardStoreDataWrapper
	{
		#region Static Property

		public static bool IsOpened
		{
			get;
			private set;
		}

		public static Dictionary<short, Data> Map
		{
			get;
			private set;
		} = null;

		public static List<Data> DisplayList
		{
			get;
			private set;
		} = null;

		#endregion

		#region Static Constructor

		/// <summary>
		/// Calling Close first makes a second Open rebuild everything from current storage instead
		/// of merging into the old map, which is presized to the storage count.
		/// </summary>
		public static void Open()
		{
			// Close.
			Close();

			// Assign.
			IsOpened = true;

			// Create.
			Map = new Dictionary<short, Data>(Storage<short, CardStoreData>.Count);
			
			// Storage is walked as a linked list, and the node advances before wrapping, so the
			// loop ends when Next is null; Dictionary.Add throws on a repeated key.
			LinkedListNode<KeyValuePair<short, CardStoreData>> node = Storage<short, CardStoreData>.First;
			while (node != null)
			{
				// 데이터 획득.
				KeyValuePair<short, CardStoreData> pair = node.Value;
				node = node.Next;

				// 생성.
				var data = new Data(pair.Value);
				Map.Add(pair.Key, data);
			}

			// Update.
			UpdateDisplayList();
		}

		public static void Close()
		{
			if (IsOpened)
			{
				// Assign.
				IsOpened = false;

				// Release.
				Map = null;
				DisplayList = null;
			}
		}

		#endregion

		#region  Static Method

		public static Data GetData(short code)
		{
			if (IsOpened)
			{
				Data data = null;
				if (Map.TryGetValue(code, out data))
				{
					return data;
				}
			}

			// Return.
			return null;
		}

		/// <summary>
		/// The same DisplayList instance is reused, so a caller holding it sees it emptied and
		/// refilled. The clock is read once, so every entry is judged against one instant. An
		/// exception from one entry is logged as a warning, and only that entry is skipped.
		/// </summary>
		public static void UpdateDisplayList()
		{
			if (IsOpened)
			{
				if (DisplayList == null)
				{
					DisplayList = new List<Data>();
				}

				// Init.
				DisplayList.Clear();

				// Update.
				var now = TimeControl.CurrentTime;
				Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
				while (enumerator.MoveNext())
				{
					try
					{
						Data data = enumerator.Current.Value;
						if (data.IsDisplayed(now))
						{
							DisplayList.Add(data);
						}
					}
					catch (Exception e)
					{
						DebugX.LogWarning(e);
					}
				}

				// Sort.
				DisplayList.Sort((Data l, Data r) =>
				{
					// Ascending by Index, e.g. Index 3, 1, 2 ends as 1, 2, 3; List.Sort is
					// unstable, so entries with equal Index keep no set order.
					return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
				});
			}
		}

		#endregion 

		#region Class

		#region Data

		/// <summary>
		/// Wraps one CardStoreData; PaymentType is resolved once in the constructor, while the
		/// other properties read the record on each call.
		/// </summary>
		public class Data
		{
			// Field.
			private CardStoreData data = null;
			private DownloadPath productImagePathKR = null;
			private DownloadPath productImagePathUS = null;

			// Constructor.
			public Data(CardStoreData data)
			{
				// Set.
				this.data = data;

				// 재화 타입.
				PaymentType = AssetControl.GetItemCategory(this.data.paymentType);

				// Add.
				AssetControl.AddDownloadPath(ProductImagePath);
			}

			// Property.
			public short Code
			{
				get
				{
					return data.code;
				}
			}

			public Term DisplayTerm
			{
				get
				{
					return data.ToTerm(5, -5);
				}
			}

			public int Index
			{
				get
				{
					return data.index;
				}
			}

			public int Quantity
			{
				get
				{
					return data.quantity;
				}
			}

			public int BonusQuantity
			{
				get
				{
					return data.bonusQuantity;
				}
			}

			public ItemCategory PaymentType
			{
				get;
				private set;
			}

			public int Price
			{
				get
				{
					return data.price;
				}
			}

			public short TagIcon
			{
				get
				{
					return data.tagIcon;
				}
			}

			public string EventCode
			{
				get
				{
					return data.eventCode;
				}
			}

			public string AnalyticsData
			{
				get
				{
					return data.analyticsData;
				}
			}

			/// <summary>
			/// The language is checked on every read, and each language's path is built once and
			/// then cached; the constructor registers only the path for the language active at that
			/// moment.
			/// </summary>
			public DownloadPath ProductImagePath
			{
				get
				{
					if (LocaleControl.LanguageBuiltInType == LanguageControl.BuiltInType.KR)
					{
						if (productImagePathKR == null)
						{
							productImagePathKR = data.productImageKR.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD, Code.ToString(), "_kr");
						}
						return productImagePathKR;
					}
					else
					{
						if (productImagePathUS == null)
						{
							productImagePathUS = data.productImageUS.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD, Code.ToString(), "_us");
						}
						return productImagePathUS;
					}
				}
			}

			// Method.
			public bool IsDisplayed(DateTime now)
			{
				return DisplayTerm.Contains(now);
			}
		}

		#endregion

		#endregion
	}
}
