/*
 * Holds a headphone store product with an effect code, an event code, KR and US images and
 * analytics text.
 */
namespace Quaretra.Network.Model.Asset
{
	public class HeadphoneStoreData : IStoreGameMoneyAsset
	{
		public short effect;
		public string eventCode;
		public string productImageKR;
		public string productImageUS;
		public string analyticsData;
	}
}
