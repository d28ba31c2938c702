/*
 * Holds tuning values for each grade: grade value bounds as doubles, a level cap, an upgrade
 * price, a rare rate and three AP amounts.
 */
namespace Quaretra.Network.Model.Asset
{
	public class CardGradeData : IAsset
	{
		public double gradeValue;
		public double minGradeValue;
		public double maxGradeValue;
		public short maxLevel;
		public int upgradePrice;
		public short rareRate;
		public int normalAP;
		public int prizmAP;
		public int signAP;
	}
}
