/*
 * Holds one config value in whichever of four typed, optional fields the JSON fills.
 */
namespace Quaretra.Network.Model.Asset
{
	public class GameConfigData : IAsset64
	{
		public string stringValue;
		public int? integerValue;
		public float? floatValue;
		public bool? booleanValue;
	}
}
