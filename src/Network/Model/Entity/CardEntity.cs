/*
 * Holds one card instance. objectID and cardID fill objectId and card, alongside grade, level,
 * exp, energy, score, and equip and lock flags.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Entity
{
	public class CardEntity
	{
		[JsonProperty("objectID")]
		public long objectId;

		[JsonProperty("cardID")]
		public short card;

		public CardGrade grade;
		public int level;
		public int exp;
		public int energy;
		public int score;
		public bool isEquip;
		public bool isLock;
	}
}
