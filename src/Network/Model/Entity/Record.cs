namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The player's record of one song; a null grade means that difficulty was never cleared.
	/// </summary>
	public class Record
	{
		public short musicID;
		public int easyHighscore;
		public int normalHighscore;
		public int hardHighscore;
		public ScoreGrade? easyScoreGrade;
		public ScoreGrade? normalScoreGrade;
		public ScoreGrade? hardScoreGrade;
		public int count;
		public bool isBuy;
		public long updatedAt;
	}
}
