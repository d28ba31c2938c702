/*
 * Holds a card book reward for a level. The JSON key rewardQuantity fills quantity, and item and
 * itemName are longs.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class CardBookRewardData : IAsset, IProduct
	{
		public long item { get; set; }
		public long itemName { get; set; }

		[JsonProperty("rewardQuantity")]
		public int quantity { get; set; }

		public short level;
		public long heartValue;
	}
}
