/*
 * Holds one achievement row read by Newtonsoft.Json. The JSON keys orderIndex and rewardQuantity
 * are mapped onto the index and quantity properties.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class AchievementData : IAsset64, IProduct, ISorted
	{
		public long titleLocale;
		public long descLocale;
		public short type;
		public short achievementLink;

		[JsonProperty("orderIndex")]
		public short index { get; set; }

		public short conditionCode;
		public long value;
		public long item { get; set; }
		public long itemName{ get; set; }

		[JsonProperty("rewardQuantity")]
		public int quantity { get; set; }
	}
}
