/*
 * Holds a best card, read from the JSON key target into card.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Entity
{
	public class BestCard
	{
		[JsonProperty("target")]
		public CardEntity card { get; set; }
	}
}
