/*
 * Holds a ruby store product with an event code, KR and US images, a bgType and an inventoryMax
 * flag.
 */
namespace Quaretra.Network.Model.Asset
{
	public class RubyStoreData : IStoreGameMoneyAsset
	{
		public string eventCode;
		public string productImageKR;
		public string productImageUS;
		public short bgType;
		public string analyticsData;
		public bool inventoryMax;
	}
}
