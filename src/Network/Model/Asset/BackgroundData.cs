/*
 * Holds a background image path with optional start and end times read from the JSON keys startAt
 * and endAt.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class BackgroundData : IAsset, ITiming
	{
		public string image;

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }
	}
}
