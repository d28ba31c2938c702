/*
 * Loads every ComebackAttendanceData record from storage into a static map keyed by code. Each
 * record is wrapped in a Data that turns its seven numbered reward slots into a Products list.
 * Open must run before GetData, which returns null when closed or when the code is absent. Unlike
 * the store wrappers, nothing here filters by time.
 */
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Ext;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
	public class ComebackAttendanceDataWrapper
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

		#endregion

		#region Static Constructor

		/// <summary>
		/// Close runs first so a reopen replaces the map instead of adding to it.
		/// </summary>
		public static void Open()
		{
			// Close.
			Close();

			// Assign.
			IsOpened = true;

			// Create.
			Map = new Dictionary<short, Data>(Storage<short, ComebackAttendanceData>.Count);

			LinkedListNode<KeyValuePair<short, ComebackAttendanceData>> node = Storage<short, ComebackAttendanceData>.First;
			while (node != null)
			{
				// 데이터 획득.
				KeyValuePair<short, ComebackAttendanceData> pair = node.Value;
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

		#endregion

		#region Class

		#region Data

		public class Data
		{
			// Field.
			private ComebackAttendanceData data = null;

			// Constructor.
			public Data(ComebackAttendanceData data)
			{
				// Set.
				this.data = data;
				// Slots are added in order 1 to 7, and only those AttendanceProduct reports as
				// valid are kept, so a product's list position need not match its slot number;
				// e.g. with slots 1, 2 and 4 valid, there are three products and slot 4 sits at
				// index 2.
				Products = new List<AttendanceProduct>();

				AddItem(this.data.iconType1, this.data.icon1, this.data.quantity1, this.data.localeName1);
				AddItem(this.data.iconType2, this.data.icon2, this.data.quantity2, this.data.localeName2);
				AddItem(this.data.iconType3, this.data.icon3, this.data.quantity3, this.data.localeName3);
				AddItem(this.data.iconType4, this.data.icon4, this.data.quantity4, this.data.localeName4);
				AddItem(this.data.iconType5, this.data.icon5, this.data.quantity5, this.data.localeName5);
				AddItem(this.data.iconType6, this.data.icon6, this.data.quantity6, this.data.localeName6);
				AddItem(this.data.iconType7, this.data.icon7, this.data.quantity7, this.data.localeName7);
			}

			// Property.
			public List<AttendanceProduct> Products
			{
				get;
				private set;
			}

			// Method.
			void AddItem(IconType? iconType, short? icon, int? quantity, long localeName)
			{
				var attendanceItem = new AttendanceProduct(iconType, icon, quantity, localeName);
				if (attendanceItem.IsValid)
				{
					Products.Add(attendanceItem);
				}
			}
		}

		#endregion

		#endregion
	}
}
