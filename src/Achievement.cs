/*
 * Wraps one achievement progress record read from JSON and links it to its static definition,
 * which is looked up by achievement code. Progress is kept in Value and compared with the
 * definition's target to decide whether the reward can be received.
 */
using System;
using UnityEngine;

using Newtonsoft.Json.Linq;

namespace Quaretra
{
	public class Achievement
	{
		public Achievement(JToken token)
		{
			SetAchievement(token);
		}

		public AchievementDataWrapper.Data Data
		{
			get;
			private set;
		}

		public long Code
		{
			// Code, Index, Name, Description and Type fall back to a minimum value or an empty
			// string when the lookup found no definition.
			get { return Data != null ? Data.Code : long.MinValue; }
		}

		public int Index
		{
			get { return Data != null ? Data.Index : int.MinValue; }
		}

		public string Name
		{
			get { return Data != null ? Data.Name : string.Empty; }
		}

		public string Description
		{
			get { return Data != null ? Data.Description : string.Empty; }
		}

			public short Type
		{
			get { return Data != null ? Data.Type : short.MinValue; }
		}

		public MissionDataWrapper.Data MissionData
		{
			get { return Data.MissionData; }
		}

		public long ValueMax
		{
			get { return Data.Value; }
		}

		public long Value
		{
			get;
			private set;
		}

		public bool IsReceive
		{
			// True once progress reaches the target. For example, a Value of 10 against a ValueMax
			// of 10 is receivable.
			get { return Value >= ValueMax; } 
		}

		public bool IsLast
		{
			get;
			private set;
		}

		public bool IsCompleted
		{
			get;
			private set;
		}

		public void IncreaseValue(int value)
		{
			if (0 >= value)
			{
				return;
			}

			// Only the last achievement with its target reached is pinned to ValueMax. Any other
			// achievement keeps adding, even past the target.
			if (IsLast && IsReceive)
			{	
				Value = ValueMax;
				return;
			}

			Value += value;
		}

		/// <summary>
		/// All four fields are read without a presence check. The JSON key "isComplete" fills
		/// IsCompleted, and calling this again replaces the definition and all progress.
		/// </summary>
		public void SetAchievement(JToken token)
		{
			long achievementCode = token["achievementCode"].Value<long>();
			long value = token["value"].Value<long> ();
			bool isLast = token ["isLast"].Value<bool> ();
			bool isCompleted = token ["isComplete"].Value<bool> ();

			Data = AchievementDataWrapper.GetData(achievementCode);
			Value = value;
			IsLast = isLast;
			IsCompleted = isCompleted;
		}
	}
}
