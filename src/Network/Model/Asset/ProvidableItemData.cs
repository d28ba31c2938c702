/*
 * Holds an item category paired with a selectedCode value.
 */
namespace Quaretra.Network.Model.Asset
{
	public class ProvidableItemData : IAsset64
	{
		public ItemCategory category;
		public short selectedCode;
	}
}
