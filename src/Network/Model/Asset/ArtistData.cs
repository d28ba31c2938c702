/*
 * Holds one artist row read by Newtonsoft.Json: orderIndex maps to index, while the long fields
 * and the string image fields bind by their own names.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class ArtistData : IAsset, ISorted
	{
		[JsonProperty("orderIndex")]
		public short index { get; set; }

		/// <summary>
		/// localeName, realName, birthday and bloodType are longs, not strings, so the JSON must
		/// carry numbers for them.
		/// </summary>
		public long localeName;
		public long realName;
		public long birthday;
		public long bloodType;
		public short height;
		public short weight;
		public string signImageSmall;
		public string signImageLarge;
		public string emptyImage;
		public string nameImage;
		public string nameCardSignImage;
		public string nameCardNameImage;
		public string bestArtistImage;
		public string tutorialArtistImage;
		public string analyticsData;
		public string cardAlbumArtistImage;
		public string cardAlbumNameImage;
		public string ingameArtistImage;
	}
}
