/*
 * Tracks progress on one user-level mission, identified by the JSON "num" index. Its target,
 * description and mission data come from the level data passed to the constructor. Progress is
 * added until the target is reached, then clamped and marked completed, and a per-index animation
 * flag is kept in PlayerPrefs.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;

namespace Quaretra
{
	public class Advancement
	{
		private UserLevelDataWrapper.Data data;

		public Advancement(JToken token, UserLevelDataWrapper.Data data)
		{
			short num = token["num"].Value<short>();
			long count = token["count"].Value<long>();
			bool isCompleted = token ["isComplete"].Value<bool>();

			this.data = data;
			Index = num;
			Value = count;
			IsCompleted = isCompleted;
		}

		public short Index
		{
			get;
			private set;
		}

		public MissionDataWrapper.Data MissionData
		{
			// These properties delegate to the level data by Index, so they always reflect the
			// supplied level row.
			get { return data.GetMissionData(Index); }
		}

		public long Value
		{
			get;
			private set;
		}

		public long ValueMax
		{
			get { return data.GetMissionValue(Index); }
		}

		public string Description
		{
			get { return data.GetMissionDescription(Index); }
		}

		public bool IsCompleted
		{
			get;
			private set;
		}

		public bool IsAnimation
		{
			// The flag is stored as the text of bool.ToString and parsed back. A missing key reads
			// as false, and Advancements with the same Index share one key.
			get { return bool.Parse(PlayerPrefs.GetString(string.Format("fawfwafwef{0}", Index), bool.FalseString)); }
			set { PlayerPrefs.SetString(string.Format("fawfwafwef{0}", Index), value.ToString()); }
		}

		public void IncreaseValue(int value)
		{
			if (0 >= value)
			{
				return;
			}

			if (IsCompleted)
			{
				return; // 사용자 레벨 달성 보상을 모두 획득한경우 조건체크 X
			}

			// For example, Value 8 with ValueMax 10 plus 5 gives 13, which is clamped to 10 and
			// marks the mission completed.
			Value += value;
			if (Value >= ValueMax)
			{
				Value = ValueMax;
				IsCompleted = true;
			}
		}
	}
}
