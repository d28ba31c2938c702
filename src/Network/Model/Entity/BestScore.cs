/*
 * Holds a best score: the key target fills musicCode and the key count fills score.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Entity
{
	public class BestScore
	{
		[JsonProperty("target")]
		public int musicCode;

		[JsonProperty("count")]
		public int score;
	}
}
