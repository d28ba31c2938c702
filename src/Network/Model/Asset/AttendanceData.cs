/*
 * Holds one day's attendance row, keyed by years, months and days, with up to five reward slots
 * spread across numbered fields.
 */
namespace Quaretra.Network.Model.Asset
{
	public class AttendanceData : IAsset
	{
		public short years;
		public short months;
		public short days;
		/// <summary>
		/// Every field after days is nullable, so a slot whose JSON values are absent or null stays
		/// null rather than zero. Slot n is read from iconTypeN, iconN, quantityN and localeNameN.
		/// </summary>
		public short? packageIcon;
		public long? iconText;
		public string iconTextColor;
		public IconType? iconType1;
		public IconType? iconType2;
		public IconType? iconType3;
		public IconType? iconType4;
		public IconType? iconType5;
		public short? icon1;
		public short? icon2;
		public short? icon3;
		public short? icon4;
		public short? icon5;
		public int? quantity1;
		public int? quantity2;
		public int? quantity3;
		public int? quantity4;
		public int? quantity5;
		public long? localeName1;
		public long? localeName2;
		public long? localeName3;
		public long? localeName4;
		public long? localeName5;
		public short? birthday;
		public long? popupMsg;
	}
}
