namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// One entry per song, and the time (ms) the period ends.
	/// </summary>
	public class HallOfFame
	{
		public HallOfFameInfo[] hallOfFameInfo;
		public long endTime;
	}
}
