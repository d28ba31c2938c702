/*
 * Holds one condition store product. JsonProperty maps name to popupSubject and actionValue to
 * actionCount; the other fields bind by their own names.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class ConditionStoreData : IStoreRealMoneyAsset
	{
		/// <summary>
		/// popupSubject is a long read from the JSON key name, so the JSON must give a number
		/// there, not text.
		/// </summary>
		[JsonProperty("name")]
		public long popupSubject { get; set; }

		[JsonProperty("storeDescription")]
		public long storeDescription { get; set; }

		[JsonProperty("productDescription")]
		public long productDescription { get; set; }

		public PrintSight printSight;
		public ActionType actionType;
		public short dayCount;

		[JsonProperty("actionValue")]
		public short actionCount;

		public short limitedDay;
		public short limitedCount;
		public bool isLimited;
		public string currencyCode;
		public string productImageKR;
		public string productImageUS;
		public string analyticsData;
	}
}
