using Newtonsoft.Json;

namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// A notice popup; it is shown between startAt and endAt (ms), null meaning no bound.
	/// </summary>
	public class Notice : Ext.ITiming
	{
		public short code;
		public int index;
		public int targetLanguage;
		public string imageUrl;
		public string clickUrl;

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }
	}
}
