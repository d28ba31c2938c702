/*
 * Holds a diamond store product with an effect code, a currency code, KR and US images and
 * analytics text.
 */
namespace Quaretra.Network.Model.Asset
{
	public class DiamondStoreData : IStoreRealMoneyAsset
	{
		public short effect;
		public string currencyCode;
		public string productImageKR;
		public string productImageUS;
		public string analyticsData;
	}
}
