/*
 * Holds a mission type and its condition script text.
 */
namespace Quaretra.Network.Model.Asset
{
	public class MissionData : IAsset
	{
		public MissionType type;
		public string conditionScript;
	}
}
