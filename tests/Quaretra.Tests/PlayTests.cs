/*
 * Exercises play: headphones spent at stage start, the score of one judgement, the freeing of
 * touches whose finger was lifted, and the stage-complete rewards. The server tests go through
 * TestServer. The two IngameView tests build their view by hand and reset the engine in finally.
 */
using System.Linq;
using Quaretra.Network;
using Xunit;

namespace Quaretra.Tests
{
	public class PlayTests
	{
		[Fact]
		public void StageStartSpendsTheSongsHeadphonesOnceTheTutorialIsCompleteAndKeepsTheSessionId()
		{
			using (var s = new TestServer())
			{
				s.Login("player");
				int before = UserControl.Headphone;
				// In the tutorial a stage spends no headphones, on either side.
				TestServer.StartStage(Difficult.HARD);
				Assert.Equal(before, UserControl.Headphone);
				Assert.Equal(before, (int)s.Server.Snapshot()["user"]["freeHeadphone"]);

				Assert.Equal(1000, TestServer.Call(cb => TutorialControl.TutorialStepComplete(TutorialStep.Reward, cb)));
				// The completed tutorial is read back at login before the next stage counts on it.
				Assert.Equal(1000, TestServer.Relogin());
				TestServer.StartStage(Difficult.HARD);
				// The cost comes from music 1's hard column, the same difficulty the stage was
				// started with.
				int spent = MusicDataWrapper.GetData(1).HardHeadphone;
				Assert.Equal(before - spent, UserControl.Headphone);
				var u = s.Server.Snapshot()["user"];
				Assert.Equal(UserControl.Headphone, (int)u["headphone"] + (int)u["freeHeadphone"]);
				Assert.NotEqual(0, s.Server.SessionId);
				// The session id the server issued at stage start is the one the client keeps.
				Assert.Equal(s.Server.SessionId, Client.sessionId);
			}
		}

		[Fact]
		public void APerfectScoresTwiceAGoodAtTheSameCardAndDifficulty()
		{
			// IngameView.Awake takes the judgement score rates from GameControl.
			var go = new UnityEngine.GameObject("IngameView");
			// The object starts inactive so that Awake runs only on activation, after BtnPause is
			// set.
			go.SetActive(false);
			go.AddComponent<IngameView>().BtnPause = go.AddComponent<UIButton>();
			go.SetActive(true);
			try
			{
				// CurrentCardPointValue is static, so finally puts it back to 0.
				IngameView.CurrentCardPointValue = 22;
				var good = new ScoreData(100, 3, Difficult.NORMAL, 0);
				var perfect = new ScoreData(100, 3, Difficult.NORMAL, 0);
				good.AddScore(IngameView.JUDGEMENT.Good, Note.NOTE_TYPE.Default);
				perfect.AddScore(IngameView.JUDGEMENT.Perfect, Note.NOTE_TYPE.Default);

				// 10000 / 100 notes x (card 22 + 3) x Good 0.5 x normal 0.9
				Assert.Equal(1125, good.CurrentScore);
				// Traced: 10000 / 100 = 100, x 25 = 2500, x 0.5 = 1250, x 0.9 = 1125; Perfect's
				// rate gives 2250.
				Assert.Equal(2 * good.CurrentScore, perfect.CurrentScore);
			}
			finally
			{
				IngameView.CurrentCardPointValue = 0;
				UnityEngine.Player.Reset();
			}
		}

		[Fact]
		public void ATouchWhoseFingerIsLiftedIsCanceledThenFreed()
		{
			var go = new UnityEngine.GameObject("IngameView");
			go.SetActive(false);
			var view = go.AddComponent<IngameView>();
			view.BtnPause = go.AddComponent<UIButton>();
			go.SetActive(true);
			try
			{
				// A finger that was down last frame; the input list of this frame (no touches here) no longer holds it.
				var touch = view.Touches.Alloc();
				touch.Id = 3;
				touch.Phase = UnityEngine.TouchPhase.Moved;

				// The first read hands back the stale touch, now marked Canceled.
				Assert.Same(touch, view.MakeIngameTouches[0]);
				Assert.Equal(UnityEngine.TouchPhase.Canceled, touch.Phase);
				// The next read has freed that touch, so the list is empty.
				Assert.Equal(0, view.MakeIngameTouches.Count);
			}
			finally
			{
				UnityEngine.Player.Reset();
			}
		}

		[Fact]
		public void StageCompleteGivesTheCardTheRhythmPointsTheResultShowsAndExp()
		{
			using (var s = new TestServer())
			{
				s.Login("player");
				int points = (int)s.Server.Snapshot()["user"]["freeRhythmPoint"];
				TestServer.Play(Difficult.EASY);

				// IngameScene's GameMoney for 123456 points, perfect dominating, easy: x = 123456 / 9000 + 275 + 30 x 1,
				// round(2x) - ceil(x) = 637 - 319.
				var got = ProvideControl.GetData("all");
				Assert.Equal(318, got.FreeRhythmPoint);
				Assert.Equal(50, got.Exp);
				var u = s.Server.Snapshot()["user"];
				// The server added the same 318 to the free points read before the play.
				Assert.Equal(points + 318, (int)u["freeRhythmPoint"]);
				Assert.Equal(50, (int)u["exp"]);
				// The rewarded card is the one with the largest objectID; it must be in both the
				// inventory and the card book.
				long id = s.Server.Snapshot()["cards"].Max(c => (long)c["objectID"]);
				Assert.Equal(4, InventoryControl.CardMap.Count);
				Assert.True(InventoryControl.CardMap.ContainsKey(id));
				Assert.True(CardBookControl.CardBook.IsContains(InventoryControl.CardMap[id]));
			}
		}
	}
}
