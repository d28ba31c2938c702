/*
 * Holds one consecutive-attendance reward row. The JSON key "year" is bound to the field years,
 * while months and the rest keep their own names.
 */
using Newtonsoft.Json;

namespace Quaretra.Network.Model.Asset
{
	public class AttendanceConsecutiveData : IAsset
	{
		[JsonProperty("year")]
		public short years;
		public short months;
		public short consecutive;
		public IconType iconType;
		public short icon;
		public int quantity;
		public string iconTextColor;
	}
}
