/*
 * Holds one filtered keyword as a plain string.
 */
namespace Quaretra.Network.Model.Asset
{
	public class WordFilterData : IAsset
	{
		public string keyword;
	}
}
