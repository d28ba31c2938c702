/*
 * Holds an NPC's nickname as a long, plus profile and nation codes.
 */
namespace Quaretra.Network.Model.Asset
{
	public class NpcData : IAsset
	{
		public long nickname;
		public short profile;
		public short nation;
	}
}
