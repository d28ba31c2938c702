/*
 * Holds a card store product with a payment type, an event code and KR and US images.
 */
namespace Quaretra.Network.Model.Asset
{
	public class CardStoreData : IStoreGameMoneyAsset
	{
		public long paymentType;
		public string eventCode;
		public string productImageKR;
		public string productImageUS;
		public string analyticsData;
	}
}
