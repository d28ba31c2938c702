/*
 * Loads stored user level records into a map keyed by level, and groups them by star type into
 * ranges of lowest and highest level. Open rebuilds both from storage, Close drops them, and the
 * lookups return null while closed. Each Data reads its fields from the stored record on demand,
 * except PaymentType, which is resolved once in its constructor. Missions are addressed by index 0
 * to 2.
 */
namespace Quaretra
{
	using System.Collections.Generic;

	using Quaretra.Network.Storage;
	using Quaretra.Network.Model.Asset;


	public class UserLevelDataWrapper
	{
		public class Data : Product
		{
			private UserLevelData data;


			public Data(UserLevelData data) : base(data)
			{
				this.data = data;
				this.PaymentType = AssetControl.GetItemCategory(this.data.missionPaymentType);
			}

			public short Level
			{
				get { return this.data.code; }
			}

			public int Exp
			{
				get { return this.data.exp; }
			}

			public int AccrueExp
			{
				get { return this.data.expAccrue; }
			}

			public short HeadphoneMax
			{
				get { return this.data.headphoneMax; }
			}

			public short InventoryMax
			{
				get { return this.data.inventoryMax; }
			}

			public short ScheduleMax
			{
				get { return this.data.scheduleMax; }
			}

			public ItemCategory PaymentType
			{
				get; private set;
			}

			public int Price
			{
				get { return this.data.missionPrice; }
			}

			public short StarType
			{
				get { return this.data.starType; }
			}

			public string Title
			{
				get { return LocaleControl.GetString(data.titleLocale); }
			}

			public MissionDataWrapper.Data GetMissionData(int index)
			{
				// An index outside 0 to 2 returns null here. For the same indexes,
				// GetMissionDescription returns string.Empty and GetMissionValue returns 0.
				switch (index)
				{
					case 0:
						return MissionDataWrapper.GetData(this.data.mission1);
					case 1:
						return MissionDataWrapper.GetData(this.data.mission2);
					case 2:
						return MissionDataWrapper.GetData(this.data.mission3);
				}
				return null;
			}

			public string GetMissionDescription(int index)
			{
				switch (index)
				{
					case 0:
						return LocaleControl.GetString(this.data.missionName1);
					case 1:
						return LocaleControl.GetString(this.data.missionName2);
					case 2:
						return LocaleControl.GetString(this.data.missionName3);
				}
				return string.Empty;
			}

			public long GetMissionValue(int index)
			{
				switch (index)
				{
					case 0:
						return this.data.missionValue1;
					case 1:
						return this.data.missionValue2;
					case 2:
						return this.data.missionValue3;
				}
				return 0;
			}
		}

		/// <summary>
		/// Covers the levels seen for one star type. Min and Max start at the first level found and
		/// widen as Open meets more levels of that type.
		/// </summary>
		public class Range
		{
			public Range(short starType, short level)
			{
				this.StarType = starType;
				this.Min = level;
				this.Max = level;
			}

			public short StarType { get; private set; }

			public short Min { get; set; }
			public short Max { get; set; }
		}


		public static bool IsOpened { get; private set; }
		public static Dictionary<short, Data> Map { get; private set; }
		public static List<Range> RangeList { get; private set; }


		public static void Open()
		{
			Close();
			// IsOpened is set before the loop because GetRange below returns null while closed,
			// which would add a new Range for every record.
			IsOpened = true;

			Map = new Dictionary<short, Data>();
			RangeList = new List<Range>();

			var node = Storage<short, UserLevelData>.First;
			while (null != node)
			{
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);

				var range = GetRange(data.StarType);
				if (null != range)
				{
					// For star type 2 with levels met in the order 5, 3, 8, the range starts at
					// 5–5, becomes 3–5, then 3–8.
					range.Min = (data.Level < range.Min) ? data.Level : range.Min;
					range.Max = (data.Level > range.Max) ? data.Level : range.Max;
				}
				else
				{
					RangeList.Add(new Range(data.StarType, data.Level));
				}

				Map.Add(pair.Key, data);
			}

			// Sorts the ranges by star type, ascending. Before this they are in the order in which
			// their star type first appeared.
			RangeList.Sort((Range l, Range r) =>
			{
				if (l.StarType < r.StarType)
					return -1;
				else if (l.StarType > r.StarType)
					return 1;
				return 0;
			});
		}

		public static void Close()
		{
			if (IsOpened)
			{
				IsOpened = false;
				Map = null;
				RangeList = null;
			}
		}

		public static Data GetData(short level)
		{
			if (IsOpened)
			{
				Data data = null;
				if (Map.TryGetValue(level, out data))
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first level, in the map's enumeration order, whose threshold (AccrueExp plus
		/// Exp) covers accrueExp. A level with Exp 0, or any level when canAdvancement is true,
		/// matches when accrueExp equals the threshold; otherwise accrueExp must be below it. With
		/// AccrueExp 100 and Exp 50, accrueExp 150 matches only in the inclusive case.
		/// </summary>
		public static Data GetDataWithAccrueExp(int accrueExp, bool canAdvancement)
		{
			if (IsOpened)
			{
				var enumerator = Map.GetEnumerator();
				while (enumerator.MoveNext())
				{
					var kvp = enumerator.Current;
					var data = kvp.Value;
					if ((0 == data.Exp) || canAdvancement)
					{
						if (accrueExp <= (data.AccrueExp + data.Exp))
						{
							return data;
						}
					}
					else
					{
						if (accrueExp < (data.AccrueExp + data.Exp))
						{
							return data;
						}
					}
				}
			}
			return null;
		}

		public static Range GetRange(short starType)
		{
			if (IsOpened)
			{
				// A linear scan; Open calls this once for each record.
				for (int loop = 0; loop < RangeList.Count; ++loop)
				{
					var range = RangeList[loop];
					if (range.StarType == starType)
					{
						return range;
					}
				}
			}
			return null;
		}
	}
}
