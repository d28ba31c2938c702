namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The best player of one song; user is null while nobody holds it.
	/// </summary>
	public class HallOfFameInfo
	{
		public short music;
		public RankingUserInfo user;
	}
}
