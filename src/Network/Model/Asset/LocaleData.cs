/*
 * Holds one localized string in its koKR and enUS variants.
 */
namespace Quaretra.Network.Model.Asset
{
	public class LocaleData : IAsset64
	{
		public string koKR;
		public string enUS;
	}
}
