/*
 * Holds caps for each level, three mission slots and an item reward. The JSON key
 * dailyMissionCount fills scheduleMax, and rewardQuantity fills quantity.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class UserLevelData : IAsset, IProduct
	{
		public int exp;
		public int expAccrue;
		public short headphoneMax;
		public short inventoryMax;

		[JsonProperty("dailyMissionCount")]
		public short scheduleMax;

		public short starType;
		/// <summary>
		/// Mission slot n is missionN with missionValueN and missionNameN, and a single
		/// missionPaymentType and missionPrice sit alongside them.
		/// </summary>
		public short mission1;
		public short mission2;
		public short mission3;
		public int missionValue1;
		public int missionValue2;
		public int missionValue3;
		public long missionName1;
		public long missionName2;
		public long missionName3;
		public long missionPaymentType;
		public int missionPrice;
		public long titleLocale;
		public long item { get; set; }
		public long itemName { get; set; }

		[JsonProperty("rewardQuantity")]
		public int quantity { get; set; }
	}
}
