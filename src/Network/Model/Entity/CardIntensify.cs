/*
 * Holds a card together with an array of CardIntensifyType results.
 */
namespace Quaretra.Network.Model.Entity
{
	public class CardIntensify
	{
		public CardIntensifyType[] intensifyResult;
		public CardEntity card;
	}
}
