using System.Collections.Generic;

namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// Last week's result: the class played in, the class moved to, the rewards and the rows.
	/// </summary>
	public class LeagueWeeklyReward
	{
		public class Ranking : UserEntity, IUpdatedAt
		{
			public int totalScore;
			public long updatedAt { get; set; }
		}

		public LeagueWeeklyClass leagueClass;
		public LeagueWeeklyClass updateClass;
		public List<RecentProvide> reward;
		public Ranking[] ranking;
	}
}
