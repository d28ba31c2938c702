/*
 * Holds one profile image entry with a display order, optional start and end times, a linked
 * artist and theme, user level and achievement fields, and sale terms.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class ProfileData : IAsset64, ITiming, ISorted
	{
		/// <summary>
		/// The JSON key isLocked fills onlyReward, so the C# name and the server name differ.
		/// paymentType is nullable while price is not.
		/// </summary>
		[JsonProperty("isLocked")]
		public bool onlyReward { get; set; }

		[JsonProperty("orderIndex")]
		public short index { get; set; }

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }

		[JsonProperty("artistID")]
		public short artist;

		[JsonProperty("themeID")]
		public short theme;

		public long desc;
		public long desc2;
		public long desc3;
		public string profileImage;
		public short userLevel;
		public short achievementCode;
		public short achievementLevel;
		public bool sell;
		public long? paymentType;
		public int price;
	}
}
