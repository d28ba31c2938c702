/*
 * Holds the card inventory expansion product, with the current expand count, an event code, and KR
 * and US product images in two sizes.
 */
namespace Quaretra.Network.Model.Asset
{
	public class CardInvenExpandStoreData : IStoreGameMoneyAsset
	{
		public int currentExpandCount;
		public string eventCode;
		public string productImageKR;
		public string productImageUS;
		public string productSmallImageKR;
		public string productSmallImageUS;
		public string analyticsData;
	}
}
