/*
 * Holds one string for each card grade letter: C, B, A, S and R.
 */
namespace Quaretra.Network.Model.Asset
{
	public class ThemeTypeData : IAsset
	{
		public string gradeC;
		public string gradeB;
		public string gradeA;
		public string gradeS;
		public string gradeR;
	}
}
