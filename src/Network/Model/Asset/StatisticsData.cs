/*
 * Holds the title value of one statistics entry as a long.
 */
namespace Quaretra.Network.Model.Asset
{
	public class StatisticsData : IAsset
	{
		public long title;
	}
}
