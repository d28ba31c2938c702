/*
 * Holds a rhythm point product. The lowercase JSON key storedesc fills the nullable storeDesc, so
 * a missing key leaves it null.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class RhythmPointStoreData : IStoreGameMoneyAsset
	{
		public short effect;
		public string eventCode;
		public string productImageKR;
		public string productImageUS;
		public string analyticsData;

		[JsonProperty("storedesc")]
		public long? storeDesc;
	}
}
