/*
 * Holds a player's progress on one schedule entry read from JSON. The code looks up static data,
 * while progressId, status and progress are per-player values. The getters fall back to MinValue,
 * an empty string or null when no data matches the code. IncreaseValue advances progress and moves
 * the status to the reward step once the goal is reached.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using Newtonsoft.Json.Linq;

namespace Quaretra
{
	public class Schedule
	{
		public ScheduleDataWrapper.Data Data { get; private set; }
		public long ObjectId { get; private set; }
		public int Value { get; private set; }
		public ScheduleStatus Status { get; set; }

		public int Index { get { return ( Data != null ) ? Data.Index : int.MinValue; } }
		public string Name { get { return ( Data != null ) ? Data.Name : ( string.Empty ); } }
		public string Description { get { return ( Data != null ) ? Data.Description : ( string.Empty ); } }
		public short Type { get { return ( Data != null ) ? Data.Type : short.MinValue; } }
		public short ValueMax { get { return ( Data != null ) ? Data.Value : short.MinValue; } }
		public int Exp { get { return ( Data != null ) ? Data.Exp : int.MinValue; } }
		public short IconType { get { return ( Data != null ) ? Data.IconType : short.MinValue; } }
		public Uri Uri { get { return ( Data != null ) ? Data.Uri : null; } }
		public MissionDataWrapper.Data MissionData { get { return ( Data != null ) ? Data.MissionData : null; } }

		/// <summary>
		/// The code is read as a short and used to look up Data. The status integer is cast
		/// directly to ScheduleStatus.
		/// </summary>
		public Schedule( JToken token )
		{
			short index			= token["code"].Value<short>();
			long id				= token["progressId"].Value<long>();
			int status			= token["status"].Value<int>();
			int value			= token["progress"].Value<int>();

			Data = ScheduleDataWrapper.GetData( index );
			ObjectId = id;
			Status = (ScheduleStatus)status;
			Value = value;
		}

		/// <summary>
		/// Ignores non-positive amounts and any status other than PROGRESS. Progress is clamped to
		/// ValueMax: with Value 8, ValueMax 10 and value 5, Value becomes 10 and Status becomes
		/// BEFORE_REWARD. Without Data, ValueMax is short.MinValue, so any increase reaches it at
		/// once.
		/// </summary>
		public void IncreaseValue ( int value ) {
			if ( value <= 0 ) return;
			if ( this.Status != ScheduleStatus.PROGRESS ) return;

			this.Value += value;
			if ( this.Value >= this.ValueMax ) {
				this.Value = this.ValueMax;
				this.Status = ScheduleStatus.BEFORE_REWARD;
			}
		}
	}
}
