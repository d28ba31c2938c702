/*
 * Holds one card definition. JsonProperty maps albumID and artistID to album and artist, and maps
 * sellStartAt and sellEndAt to the nullable timeStartAt and timeEndAt.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class CardData : IAsset, ITiming
	{
		public CardType type;

		[JsonProperty("albumID")]
		public short album;

		public short theme;
		public short themeTypeLarge;
		public short themeTypeSmall;

		[JsonProperty("artistID")]
		public short artist;

		[JsonProperty("sellStartAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("sellEndAt")]
		public long? timeEndAt { get; set; }

		public string cardImageSmall;
		public string cardImageLarge;
	}
}
