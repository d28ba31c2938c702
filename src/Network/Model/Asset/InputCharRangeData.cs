/*
 * Holds one allowed character range as min and max strings.
 */
namespace Quaretra.Network.Model.Asset
{
	public class InputCharRangeData : IAsset
	{
		public string min;
		public string max;
	}
}
