namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The player's weekly league: its class, the rows and the end of the week (ms).
	/// </summary>
	public class LeagueWeekly
	{
		public LeagueWeeklyClass leagueClass;
		public LeagueWeeklyRanking[] ranking;
		public long endAt;
	}
}
