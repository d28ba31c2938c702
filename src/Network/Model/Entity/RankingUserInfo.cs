namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// One row of a song's ranking; rank counts from 0 for the top player.
	/// </summary>
	public class RankingUserInfo : UserEntity
	{
		public int rank;
		public int score;
	}
}
