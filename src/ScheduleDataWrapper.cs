/*
 * Wraps schedule records in Product-derived Data objects. Each one resolves its linked mission
 * through MissionDataWrapper and parses its uri when constructed. Open rebuilds Map and
 * DisplayList from Storage. Unlike the store wrappers, DisplayList holds every entry regardless of
 * time, ordered by Index. Close nulls both collections.
 */
using System;
using System.Collections.Generic;

using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using System.Text;

namespace Quaretra
{
	public class ScheduleDataWrapper
	{
		private static Comparison<Data> sortComparsion = delegate(Data l, Data r) {

			return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
		};

		public static bool IsOpened { get; private set; }

		public class Data : Product
		{
			private ScheduleData data;

			/// <summary>
			/// MissionData keeps whatever MissionDataWrapper.GetData returns at this moment and is
			/// never refreshed. new Uri throws on a null or malformed string, and that exception
			/// escapes Open.
			/// </summary>
			public Data(ScheduleData data) : base(data)
			{
				this.data = data;
				this.MissionData = MissionDataWrapper.GetData(this.data.conditionCode);

				this.Uri = new Uri(this.data.uri);
			}

			public short Code { get { return this.data.code; } }
			public int Index { get { return this.data.index; } }
			public string Name { get { return LocaleControl.GetString(this.data.titleLocale); } }
			public string Description { get { return LocaleControl.GetString(this.data.descLocale); } }
			public short Type { get { return this.data.type; } }
			public MissionDataWrapper.Data MissionData { get; private set; }
			public short Value { get { return this.data.value; } }
			public int Exp { get { return this.data.exp; } }
			public short IconType { get { return this.data.iconType; } }

			public Uri Uri { get; private set; }
		}

		public static Dictionary<short, Data> Map { get; private set; }
		public static List<Data> DisplayList { get; private set; }

		#region - Open, Close, GetData, Update -

		public static void Open()
		{
			Close();

			IsOpened = true;

			// DisplayList is created here and again on demand in UpdateDisplayList, so it is
			// non-null while the wrapper is open.
			Map = new Dictionary<short, Data>();
			DisplayList = new List<Data>();

			var node = Storage<short, ScheduleData>.First;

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
		/// No time filter is applied: every Map entry is copied and sorted by Index. An entry that
		/// throws is logged and skipped.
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
						DisplayList.Add(data);
					} catch (Exception e) {
						Ext.Debugging.DebugX.LogWarning(e);
					}
				}

				DisplayList.Sort(ScheduleDataWrapper.sortComparsion);
			}
		}

		#endregion
	}
}
