/*
 * Holds a seven-slot comeback attendance reward table, where slot n is described by iconTypeN,
 * iconN, quantityN and localeNameN.
 */
namespace Quaretra.Network.Model.Asset
{
	public class ComebackAttendanceData : IAsset
	{
		/// <summary>
		/// Unlike AttendanceData, these fields are not nullable, so a missing JSON value leaves the
		/// slot at zero or at the enum's default.
		/// </summary>
		public IconType iconType1;
		public IconType iconType2;
		public IconType iconType3;
		public IconType iconType4;
		public IconType iconType5;
		public IconType iconType6;
		public IconType iconType7;
		public short icon1;
		public short icon2;
		public short icon3;
		public short icon4;
		public short icon5;
		public short icon6;
		public short icon7;
		public int quantity1;
		public int quantity2;
		public int quantity3;
		public int quantity4;
		public int quantity5;
		public int quantity6;
		public int quantity7;
		public long localeName1;
		public long localeName2;
		public long localeName3;
		public long localeName4;
		public long localeName5;
		public long localeName6;
		public long localeName7;
	}
}
