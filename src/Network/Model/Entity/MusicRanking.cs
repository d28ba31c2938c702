namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// A song's ranking rows and the time (ms) the ranking period ends.
	/// </summary>
	public class MusicRanking
	{
		public RankingUserInfo[] rankingUserInfo;
		public long endTime;
	}
}
