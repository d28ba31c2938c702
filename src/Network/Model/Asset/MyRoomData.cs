/*
 * Holds one room entry. The JSON keys orderIndex and artistCode fill index and artist, while
 * setCode and description bind directly.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class MyRoomData : IAsset64, ISorted
	{
		[JsonProperty("orderIndex")]
		public short index { get; set; }

		[JsonProperty("artistCode")]
		public short artist;

		public short setCode;
		public long description;
	}
}
