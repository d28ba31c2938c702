/*
 * Holds one theme with its order from orderIndex, a locale name and analytics text.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class ThemeData : IAsset, ISorted
	{
		[JsonProperty("orderIndex")]
		public short index { get; set; }

		public long localeName;
		public string analyticsData;
	}
}
