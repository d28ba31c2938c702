/*
 * Holds a weekly league reward for a class and grade, with three icon and count pairs and nullable
 * start and end times read from startAt and endAt.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class LeagueWeeklyRewardData : IAsset, ITiming
	{
		public short leagueClass;
		public int grade;
		public string item;
		public short icon1;
		public short icon2;
		public short icon3;
		public int rewardCount1;
		public int rewardCount2;
		public int rewardCount3;

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }
	}
}
