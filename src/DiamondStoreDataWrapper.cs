/*
 * Caches diamond store products from Storage<short, DiamondStoreData> by code and keeps a
 * DisplayList of them, filtered by time and sorted by Index. At construction each Data links
 * itself to the DiamondStoreEventDataWrapper entries that share its code, so the event wrapper
 * must be opened before this one for Events to be filled. Open rebuilds everything and refreshes
 * the list, and Close drops it. Each Data pushes its SKU to StoreControl and its image to
 * AssetControl.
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
using UnityEngine;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;
namespace Quaretra
{
	public class DiamondStoreDataWrapper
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

		public static void Open()
		{
			// Close.
			Close();

			// Assign.
			IsOpened = true;

			// Create.
			Map = new Dictionary<short, Data>(Storage<short, DiamondStoreData>.Count);
			
			LinkedListNode<KeyValuePair<short, DiamondStoreData>> node = Storage<short, DiamondStoreData>.First;
			while (node != null)
			{
				// 데이터 획득.
				KeyValuePair<short, DiamondStoreData> pair = node.Value;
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
		/// The list instance is reused, and all entries are judged at one instant. A failing entry
		/// is logged and skipped, then the result is sorted ascending by Index.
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
					return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
				});
			}
		}

		#endregion 

		#region Class

		#region Data

		public class Data
		{
			// Field.
			private DiamondStoreData data = null;
			private DownloadPath productImagePathKR = null;
			private DownloadPath productImagePathUS = null;

			// Constructor.
			public Data(DiamondStoreData data)
			{
				// Set.
				this.data = data;
				// FindWithDiamondCode returns null when the event wrapper is closed or Code is
				// negative, and otherwise an array that may be empty. The array holds the same
				// Data objects as the event map, so PaymentCount changes made here are visible
				// through DiamondStoreEventDataWrapper.GetData.
				Events = DiamondStoreEventDataWrapper.FindWithDiamondCode(Code);

				// Add.
				StoreControl.PushSku(Sku);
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

			public string Sku
			{
				get
				{
					return data.sku;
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

			public Device TargetDevice
			{
				get
				{
					return data.targetDevice;
				}
			}

			public double Price
			{
				get
				{
					return data.price;
				}
			}

			public string CurrencyCode
			{
				get
				{
					return data.currencyCode;
				}
			}

			public string AnalyticsData
			{
				get
				{
					return data.analyticsData;
				}
			}
			
			public short TagIcon
			{
				get
				{
					return data.tagIcon;
				}
			}

			public short EffectIndex
			{
				get
				{
					return data.effect;
				}
			}

			public DownloadPath ProductImagePath
			{
				get
				{
					if (LocaleControl.LanguageBuiltInType == LanguageControl.BuiltInType.KR)
					{
						if (productImagePathKR == null)
						{
							productImagePathKR = data.productImageKR.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_DIAMOND, Code.ToString(), "_kr");
						}
						return productImagePathKR;
					}
					else
					{
						if (productImagePathUS == null)
						{
							productImagePathUS = data.productImageUS.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_DIAMOND, Code.ToString(), "_us");
						}
						return productImagePathUS;
					}
				}
			}

			// Added.
			public DiamondStoreEventDataWrapper.Data[] Events
			{
				get;
				private set;
			} = null;

			public int DisplayIndex
			{
				get;
				set;
			}

			// Method.
			public bool IsEvent(DateTime time)
			{
				// 이벤트 유효 갯수.
				int eventCount = 0;

				// 이벤트 순환. (0개 ~ N개) 
				for (int i = 0; i < Events.Length; i++)
				{
					// An event counts when its term contains time and its PaymentCount is still
					// below BuyCount; e.g. two events with one used up gives a count of 1 and a
					// result of true. This reads Events.Length, so it relies on Events having been
					// set.
					DiamondStoreEventDataWrapper.Data data = Events[i];

					// 유효한 이벤트 체크.
					if (data.IsValid(time))
						eventCount++;
				}

				// 0보다 많다면 이벤트 대상.
				return 0 < eventCount;
			}

			/// <summary>
			/// Each event whose Code appears in eventDataCodes gains one payment per occurrence, so
			/// codes {7, 7} raise event 7's count by 2. Codes not linked to this product are
			/// ignored. Counts live only in memory and start at 0 when the event wrapper reopens.
			/// </summary>
			public void OnPurchase(short[] eventDataCodes)
			{
				// 이벤트 순회.
				for (int i = 0; i < Events.Length; i++)
				{
					DiamondStoreEventDataWrapper.Data eventData = Events[i];

					// 반응 코드 순회.
					for (int j = 0; j < eventDataCodes.Length; j++)
					{
						// 이벤트 코드 충족 체크.
						if (eventData.Code == eventDataCodes[j])
						{
							// 카운트 증가.
							eventData.PaymentCount++;
						}
					}
				}
			}

			/// <summary>
			/// Only the term is checked here; event validity is separate and has no effect on
			/// DisplayList.
			/// </summary>
			public bool IsDisplayed(DateTime now)
			{
				return DisplayTerm.Contains(now);
			}
		}

		#endregion

		#endregion
	}
}
