namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// How many times the player bought the item with this code.
	/// </summary>
	public class ConditionStoreBuyCount
	{
		public short code;
		public long buyCount;
	}
}
