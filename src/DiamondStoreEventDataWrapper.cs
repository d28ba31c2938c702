/*
 * Loads every DiamondStoreEventData record into a static, code-keyed map of Data objects, each
 * tracking in memory how many purchases have counted toward its limit. FindWithDiamondCode lets
 * the diamond store attach the events for one product, so this wrapper must be opened first for
 * that lookup to return anything.
 */
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Ext;
using Ext.Unity3D.Cdn;
using System.Collections.Generic;
using UnityEngine;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;
namespace Quaretra
{
	public class DiamondStoreEventDataWrapper
	{
		#region Static Open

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

		#endregion

		#region Static Constructor

		public static void Open()
		{
			// Close.
			Close();

			// Assign.
			IsOpened = true;

			// Create.
			Map = new Dictionary<short, Data>(Storage<short, DiamondStoreEventData>.Count);

			LinkedListNode<KeyValuePair<short, DiamondStoreEventData>> node = Storage<short, DiamondStoreEventData>.First;
			while (node != null)
			{
				// 데이터 획득.
				KeyValuePair<short, DiamondStoreEventData> pair = node.Value;
				node = node.Next;

				// 생성.
				var data = new Data(pair.Value);
				Map.Add(pair.Key, data);
			}
		}

		public static void Close()
		{
			if (IsOpened)
			{
				// Assign.
				IsOpened = false;

				// Release.
				Map = null;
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
		/// Scans the whole map, so the cost grows with the number of events. It returns null when
		/// closed or for a negative code, and an empty array when nothing matches; results follow
		/// dictionary enumeration order.
		/// </summary>
		public static Data[] FindWithDiamondCode(short diamondCode)
		{
			if (IsOpened && 0 <= diamondCode)
			{
				var eventDatas = new List<Data>();
				Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
				while (enumerator.MoveNext())
				{
					try
					{
						Data data = enumerator.Current.Value;
						if (data.DiamondStoreCode == diamondCode)
						{
							eventDatas.Add(data);
						}
					}
					catch (System.Exception e)
					{
						Debug.LogWarning(e);
					}
				}

				return eventDatas.ToArray();
			}

			return null;
		}

		#endregion 

		#region Class

		#region Data

		public class Data
		{
			// Field.
			private DiamondStoreEventData data = null;
			private DownloadPath productImagePathKR = null;
			private DownloadPath productImagePathUS = null;

			// Constructor.
			public Data(DiamondStoreEventData data)
			{
				// Set.
				this.data = data;
				// PaymentCount starts at 0 on each construction and is not persisted, so reopening
				// resets every count.
				PaymentCount = 0;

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

			public ItemCategory PaymentType
			{
				get
				{
					return data.paymentCategory;
				}
			}

			public short DiamondStoreCode
			{
				get
				{
					return data.diamondStoreCode;
				}
			}

			public short BuyCount
			{
				get
				{
					return data.buyCount;
				}
			}

			public string AnalyticsData
			{
				get
				{
					return data.analyticsData;
				}
			}

			public Term DisplayTerm
			{
				get
				{
					return data.ToTerm(5, -60);
				}
			}

			/// <summary>
			/// Cached per language on first read; only the language current at construction is
			/// registered for download.
			/// </summary>
			public DownloadPath ProductImagePath
			{
				get
				{
					if (LocaleControl.LanguageBuiltInType == LanguageControl.BuiltInType.KR)
					{
						if (productImagePathKR == null)
						{
							productImagePathKR = data.productImageKR.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_DIAMOND_EVENT, Code.ToString(), "_kr");
						}
						return productImagePathKR;
					}
					else
					{
						if (productImagePathUS == null)
						{
							productImagePathUS = data.productImageUS.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_DIAMOND_EVENT, Code.ToString(), "_us");
						}
						return productImagePathUS;
					}
				}
			}

			// Additional.
			public int PaymentCount
			{
				get;
				set;
			}

			// Method.
			public bool IsValid(System.DateTime time)
			{
				// Valid only inside the term and while fewer than BuyCount purchases have counted.
				// With BuyCount 2 the event stops being valid after the second matching
				// OnPurchase, and with BuyCount 0 it is never valid.
				return
					DisplayTerm.Contains(time) &&
					PaymentCount < BuyCount;
			}
		}

		#endregion

		#endregion
	}
}
