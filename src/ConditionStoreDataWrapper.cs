/*
 * Keeps a static, code-keyed cache of condition store products read from Storage<short,
 * ConditionStoreData>. It splits them into a DisplayList and a HideList by display term and by a
 * per-user day limit counted from account creation. Open rebuilds the map and calls
 * UpdateDisplayList. IsUpdateDisplayList lets a caller poll whether any hidden entry has since
 * entered its term, the cue to call UpdateDisplayList again. Each Data registers its SKU with
 * StoreControl and its image with AssetControl when built, and keeps per-user counters and flags
 * in PlayerPrefs.
 */
using Quaretra;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Ext;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using System;
using System.Collections.Generic;
using UnityEngine;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;
namespace Quaretra
{
	public class ConditionStoreDataWrapper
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

		public static List<Data> HideList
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
			Map = new Dictionary<short, Data>(Storage<short, ConditionStoreData>.Count);

			LinkedListNode<KeyValuePair<short, ConditionStoreData>> node = Storage<short, ConditionStoreData>.First;
			while (node != null)
			{
				// 데이터 획득.
				KeyValuePair<short, ConditionStoreData> pair = node.Value;
				node = node.Next;

				// 생성.
				var data = new Data(pair.Value);
				Map.Add(pair.Key, data);
			}

			// Update.
			UpdateDisplayList();
		}

		/// <summary>
		/// Setting the lists to null makes IsUpdateDisplayList return false until the next Open.
		/// </summary>
		public static void Close()
		{
			if (IsOpened)
			{
				// Assign.
				IsOpened = false;

				// Release.
				Map = null;
				DisplayList = null;
				HideList = null;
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
		/// Both lists are reused and cleared, and the clock is read once. Entries outside their
		/// term go to HideList. Entries inside it go to DisplayList unless a LimitedDay window cuts
		/// them off. An exception from one entry is logged, and that entry lands in neither list.
		/// </summary>
		public static void UpdateDisplayList()
		{
			if (IsOpened)
			{
				if (DisplayList == null)
				{
					DisplayList = new List<Data>();
				}
				if( HideList == null)
				{
					HideList = new List<Data>();
				}

				// Init.
				DisplayList.Clear();
				HideList.Clear();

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
							if ( 0 < data.LimitedDay )
							{
								// The window ends LimitedDay days after account creation, e.g.
								// created at day 0 with LimitedDay 3 it ends at day 3. With no
								// term end (IsTimeLimit false), or a term ending after day 3, the
								// entry shows only while now is before day 3. If the term ends
								// first, the term alone decides.
								var displayEndDate = UserControl.CreatedAt.MsToDateTime().AddDays( data.LimitedDay );
								if ( false == data.IsTimeLimit || displayEndDate < data.DisplayTerm.EndAt )
								{
									if (displayEndDate > now)
									{
										DisplayList.Add(data);
									}
								}
								else if (data.IsTimeLimit && displayEndDate > data.DisplayTerm.EndAt)
								{
									DisplayList.Add(data);
								}
							}
							else
								DisplayList.Add(data);
						}
						else
						{
							HideList.Add(data);
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning(e);
					}
				}

				// Sort.
				DisplayList.Sort((Data l, Data r) =>
				{
					// Only DisplayList is sorted, ascending by Index; HideList keeps map
					// enumeration order.
					return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
				});
			}
		}

		/// <summary>
		/// Checks against the current time without changing anything, and returns false before the
		/// first UpdateDisplayList or after Close because HideList is null. It ignores the
		/// LimitedDay rule, so true means only that some hidden term has opened.
		/// </summary>
		public static bool IsUpdateDisplayList()
		{
			if (null == HideList)
				return false;

			var now = TimeControl.CurrentTime;
			for (var i = 0; i < HideList.Count; ++i)
			{
				 var data = HideList[i];
				if (data.IsDisplayed(now))
				{			
					return true;
				}
			}

			return false;
		}

		#endregion 

		#region Class

		#region Data

		public class Data
		{
			#region Field

			private ConditionStoreData data = null;
			private DownloadPath productImagePathKR = null;
			private DownloadPath productImagePathUS = null;
			private DateTime openTime = SystemExtension.DateNone;

			#endregion

			#region Constructor

			/// <summary>
			/// Both registrations happen on every construction, so each Open registers every SKU
			/// and image again.
			/// </summary>
			public Data(ConditionStoreData data)
			{
				// Set.
				this.data = data;

				// Add.
				StoreControl.PushSku(Sku);
				AssetControl.AddDownloadPath(ProductImagePath);
			}

			#endregion

			#region Property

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

			public double Price
			{
				get
				{
					return data.price;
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

			public Term DisplayTerm
			{
				get
				{
					return data.ToTerm(5, -5);
				}
			}

			public bool IsTimeLimit
			{
				get
				{
					// 종료 일시가 최대값이 아니라면 시간 제한이 있는 것.
					if( DisplayTerm.EndAt != DateTime.MaxValue )
						return true;
					return false;
				}
			}

			public int Index
			{
				get
				{
					return data.index;
				}
			}

			public string Subject
			{
				get
				{
					return LocaleControl.GetString(data.popupSubject);
				}
			}

			public string Description
			{
				get
				{
					return LocaleControl.GetString(data.storeDescription);
				}
			}

			public string DetailDescription
			{
				get
				{
					return LocaleControl.GetString(data.productDescription);
				}
			}

			public PrintSight PrintSight
			{
				get
				{
					return data.printSight;
				}
			}

			public ActionType ActionType
			{
				get
				{
					return data.actionType;
				}
			}

			public short MaxActionCount
			{
				get
				{
					return data.actionCount;
				}
			}

			public short MaxDayCount
			{
				get
				{
					return data.dayCount;
				}
			}

			public string AnalyticsData
			{
				get
				{
					return data.analyticsData;
				}
			}


			public string CurrencyCode
			{
				get
				{
					return data.currencyCode;
				}
			}

			public short LimitedDay
			{
				get
				{
					return data.limitedDay;
				}
			}

			public short LimitedCount
			{
				get
				{
					return data.limitedCount;
				}
			}

			public bool IsLimited
			{
				get
				{
					return data.isLimited;
				}
			}

			/// <summary>
			/// A per-user, per-product counter stored in PlayerPrefs under a key built from
			/// ObjectId, Code and SKU, so it survives restarts and stays separate between accounts;
			/// an unset value reads as 0.
			/// </summary>
			public Int32 ActionCount
			{
				get
				{
					return PlayerPrefs.GetInt(string.Format("condition_store_action_{0}_{1}_{2}", UserControl.ObjectId, Code, data.sku), 0);
				}
				set
				{
					PlayerPrefs.SetInt(string.Format("condition_store_action_{0}_{1}_{2}", UserControl.ObjectId, Code, data.sku), value);
				}
			}
			public Int32 DayCount
			{
				get
				{
					return PlayerPrefs.GetInt(string.Format("condition_store_day_{0}_{1}_{2}", UserControl.ObjectId, Code, data.sku), 0);
				}
				set
				{
					PlayerPrefs.SetInt(string.Format("condition_store_day_{0}_{1}_{2}", UserControl.ObjectId, Code, data.sku), value);
				}
			}

			/// <summary>
			/// On the first read with nothing stored, the current time is used and written through
			/// the setter, which fixes the open time for later sessions. Later reads return the
			/// cached field, and the value is stored as Unix milliseconds text.
			/// </summary>
			public DateTime OpenTime
			{
				get
				{
					if (openTime == SystemExtension.DateNone)
					{
						var time = PlayerPrefs.GetString(string.Format("condition_store_open_time_{0}_{1}", UserControl.ObjectId, Code));
						if (string.IsNullOrEmpty(time))
						{
							time = TimeControl.CurrentTime.DateTimeToUnixTimeMsString();
						}

						OpenTime = long.Parse(time).MsToDateTime();
					}

					return openTime;
				}

				set
				{
					// Skipping an equal value avoids rewriting PlayerPrefs.
					if (openTime == value)
					{
						return;
					}

					openTime = value;
					PlayerPrefs.SetString(string.Format("condition_store_open_time_{0}_{1}", UserControl.ObjectId, Code), openTime.DateTimeToUnixTimeMsString());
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
							productImagePathKR = data.productImageKR.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_CONDITION, Code.ToString(), "_kr");
						}
						return productImagePathKR;
					}
					else
					{
						if (productImagePathUS == null)
						{
							productImagePathUS = data.productImageUS.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_STORE_CONDITION, Code.ToString(), "_us");
						}
						return productImagePathUS;
					}
				}
			}

			/// <summary>
			/// Defaults to 1, so an entry counts as available until something sets it false; the
			/// value is stored as 1 or 0 per user and code.
			/// </summary>
			public bool IsAvailable
			{
				get
				{
					return PlayerPrefs.GetInt(string.Format("condition_store_available_{0}_{1}", UserControl.ObjectId, Code), 1) == 1;
				}
				set
				{
					PlayerPrefs.SetInt(string.Format("condition_store_available_{0}_{1}", UserControl.ObjectId, Code), value ? 1 : 0);
				}
			}

			#endregion

			#region Method

			public bool IsDisplayed(DateTime now)
			{
				return DisplayTerm.Contains(now);
			}

			#endregion
		}

		#endregion

		#endregion
	}
}
