/*
 * Holds the URL of one extra resource as a plain string.
 */
namespace Quaretra.Network.Model.Asset
{
	public class ExtraResourceData : IAsset
	{
		public string url;
	}
}
