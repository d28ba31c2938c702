using System.Linq;
using Quaretra.Network;
using Xunit;

namespace Quaretra.Tests
{
	public class PlayTests
	{
		// Starts music 1 (easy 1, hard 2 headphones in the test data) as IngameLoadingScene does.
		static void Start(Difficult difficult)
		{
			GameControl.SelectedMusicCode = 1;
			GameControl.SelectedDifficult = difficult;
			int code = 0;
			GameControl.StageStart(c => code = c, true);
			Assert.True(TestServer.Pump(() => code != 0), "stage start");
			Assert.Equal(1000, code);
		}

		[Fact]
		public void StageStartSpendsTheSongsHeadphonesAndKeepsTheSessionId()
		{
			using (var s = new TestServer())
			{
				s.Login("player");
				int before = UserControl.Headphone;
				Start(Difficult.HARD);

				int spent = MusicDataWrapper.GetData(1).HardHeadphone;
				Assert.Equal(before - spent, UserControl.Headphone);
				var u = s.Server.Snapshot()["user"];
				Assert.Equal(UserControl.Headphone, (int)u["headphone"] + (int)u["freeHeadphone"]);
				Assert.NotEqual(0, s.Server.SessionId);
				Assert.Equal(s.Server.SessionId, Client.sessionId);
			}
		}

		[Fact]
		public void APerfectScoresTwiceAGoodAtTheSameCardAndDifficulty()
		{
			// IngameView.Awake takes the judgement score rates from GameControl.
			var go = new UnityEngine.GameObject("IngameView");
			go.SetActive(false);
			go.AddComponent<IngameView>().BtnPause = go.AddComponent<UIButton>();
			go.SetActive(true);
			try
			{
				IngameView.CurrentCardPointValue = 22;
				var good = new ScoreData(100, 3, Difficult.NORMAL, 0);
				var perfect = new ScoreData(100, 3, Difficult.NORMAL, 0);
				good.AddScore(IngameView.JUDGEMENT.Good, Note.NOTE_TYPE.Default);
				perfect.AddScore(IngameView.JUDGEMENT.Perfect, Note.NOTE_TYPE.Default);

				// 10000 / 100 notes x (card 22 + 3) x Good 0.5 x normal 0.9
				Assert.Equal(1125, good.CurrentScore);
				Assert.Equal(2 * good.CurrentScore, perfect.CurrentScore);
			}
			finally
			{
				IngameView.CurrentCardPointValue = 0;
				UnityEngine.Player.Reset();
			}
		}

		[Fact]
		public void StageCompletePutsTheRewardedCardIntoTheInventory()
		{
			using (var s = new TestServer())
			{
				s.Login("player");
				Start(Difficult.EASY);
				var results = GameControl.OpenResults();
				results.TotalScore = 123456;
				results.PerfectCount = 90;
				results.GoodCount = 10;
				results.MaxCombo = 100;
				int code = 0;
				GameControl.StageComplete(c => code = c);
				Assert.True(TestServer.Pump(() => code != 0), "stage complete");
				Assert.Equal(1000, code);

				long id = s.Server.Snapshot()["cards"].Max(c => (long)c["objectID"]);
				Assert.Equal(4, InventoryControl.CardMap.Count);
				Assert.True(InventoryControl.CardMap.ContainsKey(id));
				Assert.True(CardBookControl.CardBook.IsContains(InventoryControl.CardMap[id]));
			}
		}

		[Fact]
		public void TheTopHundredRankingIsKeyedByTheServersRanks()
		{
			using (var s = new TestServer())
			{
				s.Login("player");
				int code = 0;
				MusicRankingControl.GetRankTopHundred(1, Difficult.EASY, c => code = c);
				Assert.True(TestServer.Pump(() => code != 0), "ranking");
				Assert.Equal(1000, code);

				// The seeded players of music 1, easy: Ari 90000 (rank 0), Boa 85000 (rank 1).
				var map = MusicRankingControl.MusicRankingMap;
				Assert.Equal(new short[] { 0, 1 }, map.Keys.OrderBy(k => k).ToArray());
				Assert.Equal("Ari", map[0].nickname);
				Assert.Equal(85000, map[1].score);
			}
		}
	}
}
