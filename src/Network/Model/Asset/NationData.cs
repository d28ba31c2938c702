/*
 * Holds a nation's flag image path, read from flagImage, and its name as a long.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class NationData : IAsset
	{
		[JsonProperty("flagImage")]
		public string nationImage { get; set; }

		public long name;
	}
}
