/*
 * Holds a popup's icon and title values, plus the msgs and btns arrays.
 */
namespace Quaretra.Network.Model.Asset
{
	public class PopupLocaleData : IAsset64
	{
		public long icon;
		public long title;
		public long[] msgs;
		public long[] btns;
	}
}
