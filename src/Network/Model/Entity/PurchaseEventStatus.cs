namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// How many purchases the player made toward the purchase event with this code.
	/// </summary>
	public class PurchaseEventStatus
	{
		public short code;
		public int count;
	}
}
