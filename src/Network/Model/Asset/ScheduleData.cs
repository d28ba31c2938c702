/*
 * Holds one schedule task with title and description locale values, a condition code and value,
 * exp and an item reward. orderIndex and rewardQuantity map to index and quantity.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class ScheduleData : IAsset, IProduct, ISorted
	{
		public long titleLocale;
		public long descLocale;
		public short type;

		[JsonProperty("orderIndex")]
		public short index { get; set; }

		public short conditionCode;
		public short value;
		public int exp;
		public long item { get; set; }
		public long itemName{ get; set; }

		[JsonProperty("rewardQuantity")]
		public int quantity { get; set; }

		public string uri;
		public short iconType;
	}
}
