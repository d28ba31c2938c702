using Newtonsoft.Json;

namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// A lobby news item; it is shown between startAt and endAt (ms), null meaning no bound.
	/// </summary>
	public class News : Ext.ITiming
	{
		public long objectID;
		public int index;
		public int targetLanguage;
		public string uri;
		public string image;

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }
	}
}
