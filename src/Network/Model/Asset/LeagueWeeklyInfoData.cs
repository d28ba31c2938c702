/*
 * Holds one weekly league class: its degrade and promote values, name, color and npcCardMingrade.
 */
namespace Quaretra.Network.Model.Asset
{
	public class LeagueWeeklyInfoData : IAsset
	{
		public short degrade;
		public short promote;
		public long className;
		public string classColor;
		public short npcCardMingrade;
	}
}
