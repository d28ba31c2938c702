namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// A returning player's attendance: one taken flag per day and the end time (ms).
	/// </summary>
	public class ComebackStatus
	{
		public short comebackAttendanceID;
		public bool isTakeReward1;
		public bool isTakeReward2;
		public bool isTakeReward3;
		public bool isTakeReward4;
		public bool isTakeReward5;
		public bool isTakeReward6;
		public bool isTakeReward7;
		public long endAt;
	}
}
