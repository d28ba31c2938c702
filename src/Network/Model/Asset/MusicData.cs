/*
 * Holds one song: sound and image paths, plus sequence files, pattern counts and headphone values
 * for each difficulty. orderIndex, startAt, endAt and albumCode map onto index, timeStartAt,
 * timeEndAt and album.
 */
using Ext;
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class MusicData : IAsset, ITiming, ISorted
	{
		public bool isLocked;

		[JsonProperty("orderIndex")]
		public short index { get; set; }

		[JsonProperty("startAt")]
		public long? timeStartAt { get; set; }

		[JsonProperty("endAt")]
		public long? timeEndAt { get; set; }

		public long localeName;

		[JsonProperty("albumCode")]
		public short album;

		public string previewSound;
		public string sound;
		public string image;
		public string seqEasy;
		public string seqNormal;
		public string seqHard;
		public short easyPatternCount;
		public short normalPatternCount;
		public short hardPatternCount;
		public short easyHeadphone;
		public short normalHeadphone;
		public short hardHeadphone;
		/// <summary>
		/// The three miss limits are doubles, one for each star level, so they can hold fractional
		/// values.
		/// </summary>
		public double oneStarMaxMiss;
		public double twoStarMaxMiss;
		public double threeStarMaxMiss;
		public string analyticsData;
	}
}
