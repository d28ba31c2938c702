/*
 * Holds card stats for each grade and level. The JSON keys prizmScore and signScore fill
 * prismScore and signPrismScore, so renaming either field keeps its JSON name.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class CardBalanceData : IAsset
	{
		public CardGrade grade;
		public short level;
		public short energy;
		public short score;

		[JsonProperty("prizmScore")]
		public short prismScore;

		[JsonProperty("signScore")]
		public short signPrismScore;

		public int cardExp;
		public int cardAccrueExp;
		public int materialExp;
		public int materialPrice;
		public int sellPrice;
	}
}
