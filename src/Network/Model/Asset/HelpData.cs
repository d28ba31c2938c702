/*
 * Holds one help entry, grouped by group and ordered by index (read from orderIndex), with KR and
 * US contents strings.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class HelpData : IAsset, ISorted
	{
		[JsonProperty("orderIndex")]
		public short index { get; set; }

		public short group;
		public long groupName;
		public long tabTitle;
		public long contentTitle;
		public string contentsKR;
		public string contentsUS;
	}
}
