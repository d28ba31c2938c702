/*
 * Holds a recommended store product with a payment type, description, buy count, and KR and US
 * images in two sizes.
 */
namespace Quaretra.Network.Model.Asset
{
	public class RecommendStoreData : IStoreGameMoneyAsset
	{
		public long paymentType;
		public long description;
		public short buyCount;
		public string productImageKR;
		public string productImageUS;
		public string productSmallImageKR;
		public string productSmallImageUS;
		public string analyticsData;
	}
}
