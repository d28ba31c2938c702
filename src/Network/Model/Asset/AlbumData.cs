/*
 * Holds one album row. JsonProperty maps orderIndex, displayStartAt and displayEndAt onto index,
 * timeStartAt and timeEndAt, and both time bounds are nullable, so either may be absent.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class AlbumData : IAsset, ITiming, ISorted
	{
		[JsonProperty("orderIndex")]
		public short index { get; set; }

		[JsonProperty("displayStartAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("displayEndAt")]
		public long? timeEndAt { get; set; }

		public long categoryName;
		public long localeName;
		public short equipableSlot;
		public long releaseAt;
		public string imageSmall;
		public string imageLarge;
		public string analyticsData;
	}
}
