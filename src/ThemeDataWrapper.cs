/*
 * Keeps a static map of theme records keyed by code, each wrapped to expose its code, index,
 * localized name and analytics data. Open rebuilds the map from Storage, and GetData returns null
 * when the wrapper is closed or the code is unknown.
 */
using System.Collections.Generic;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;

namespace Quaretra
{
	public sealed class ThemeDataWrapper
	{
		public class Data : System.IComparable<Data>
		{
			private ThemeData data;

			public Data(ThemeData data)
			{
				this.data = data;
			}

			public short Code { get { return this.data.code; } }
			public short Index { get { return this.data.index; } }
			public string Name { get { return LocaleControl.GetString(this.data.localeName); } }
			public string AnalyticsData { get { return this.data.analyticsData; } }

			#region System.IComparable<Data> members

			/// <summary>
			/// Orders by Code, not Index, and a null other sorts first. The two shorts are promoted
			/// to int before subtracting, so the result cannot overflow: Code 5 against -3 gives 8.
			/// </summary>
			public int CompareTo(Data other)
			{
				if (other == null) {
					return 1;
				}

				return Code - other.Code;
			}
			#endregion
		}

		public static bool IsOpened { get; private set; }

		#region - Open, Close, Get -
		public static Dictionary<short, Data> Map { get; private set; }

		public static void Open()
		{
			Close();
			IsOpened = true;

			// Capacity is taken from the Storage count. Map.Add throws if a key repeats.
			Map = new Dictionary<short, Data>(Storage<short, ThemeData>.Count);

			var node = Storage<short, ThemeData>.First;

			while (node != null) {
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);

				Map.Add(pair.Key, data);
			}
		}

		public static void Close()
		{
			if (IsOpened) {
				IsOpened = false;

				Map = null;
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
		#endregion
	}
}
