/*
 * Holds a time-bounded diamond store event that points at a product by diamondStoreCode. startAt
 * and endAt fill the nullable timeStartAt and timeEndAt properties.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class DiamondStoreEventData : IAsset, ITiming
	{
		public short diamondStoreCode;
		public string productImageKR;
		public string productImageUS;
		public ItemCategory paymentCategory;
		public short buyCount;
		public string analyticsData;

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }
	}
}
