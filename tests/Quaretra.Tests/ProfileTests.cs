using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quaretra.Tests
{
	/// <summary>Profile, my room, advancement and the weekly league, through the first commit's controls once logged in.</summary>
	public class ProfileTests
	{
		[Fact]
		public void ChangingTheProfileImageAndNationIsKeptByUserControl()
		{
			using (var s = new TestServer())
			{
				s.Login();
				Assert.Equal(-1, UserControl.ProfileCode);
				Assert.Equal(-32768, UserControl.NationCode);

				// ProfileScene.OnCahngeProfile: with no nation yet, nation 0 is sent and kept with the profile.
				Assert.Equal(1000, TestServer.Call(cb => UserControl.ChangeProfile(ProfileDataWrapper.GetData(2), cb)));
				Assert.Equal(2, UserControl.ProfileCode);
				Assert.Equal(2, UserControl.ProfileData.Code);
				Assert.Equal(0, UserControl.NationCode);

				// OnCahngeNation sends the same call with the current profile.
				Assert.Equal(1000, TestServer.Call(cb => UserControl.ChangeNation(NationDataWrapper.GetData(1), cb)));
				Assert.Equal(2, UserControl.ProfileCode);
				Assert.Equal(1, UserControl.NationCode);
				Assert.Equal(1, UserControl.NationData.Code);
				JToken u = s.Server.Snapshot()["user"];
				Assert.Equal(2, (long)u["profileCode"]);
				Assert.Equal(1, (int)u["nationCode"]);
			}
		}

		[Fact]
		public void ClaimingACompletedAchievementPaysItsRewardAndMarksItDone()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var last = AchievementControl.Map[3];   // the last of its chain: 3 clears, 10 free diamonds
				Assert.False(last.IsReceive);
				MyRoomControl.CheckNewMark();   // as the lobby does when it opens: the mark is static and outlives a login
				Assert.False(AchievementControl.IsNewMark);
				// Below its target the server refuses the claim with the code AchievementPresenter reads as "not complete".
				Assert.Equal(-14002, TestServer.Call(cb => AchievementControl.GetReward(last, cb)));
				for (int i = 0; i < 3; i++) TestServer.Play(Difficult.EASY);   // each reports a clear (MissionControl.Record)
				Assert.True(last.IsReceive);
				Assert.True(AchievementControl.IsNewMark);
				// The server counted the same clears: a new login reads them back.
				Assert.Equal(1000, TestServer.Relogin());
				last = AchievementControl.Map[3];
				Assert.True(last.IsReceive);

				int diamond = (int)s.Server.Snapshot()["user"]["freeDiamond"];
				Assert.Equal(1000, TestServer.Call(cb => AchievementControl.GetReward(last, cb)));
				Assert.True(last.IsCompleted);
				Assert.Same(last, AchievementControl.DisplayList.Last());   // done items go after the open ones
				Assert.Equal(10, ProvideControl.GetData("all").FreeDiamond);
				Assert.Equal(diamond + 10, (int)s.Server.Snapshot()["user"]["freeDiamond"]);
				// Done: a second claim is refused the same way.
				Assert.Equal(-14002, TestServer.Call(cb => AchievementControl.GetReward(last, cb)));
				Assert.Equal(10, ProvideControl.GetData("all").FreeDiamond);
			}
		}

		[Fact]
		public void ExpPastALevelsAccruedExpMovesUserControlToTheNextLevel()
		{
			using (var s = new TestServer())
			{
				s.Login();
				Assert.Equal(1, UserControl.Level);
				Assert.Equal(100, UserControl.ExpMax);

				UserControl.SetExp(99, UserControl.CanAdvancement);
				Assert.Equal(1, UserControl.Level);
				Assert.Equal(99, UserControl.Exp);

				// Level 2 starts at 100 accrued exp and takes 200 more.
				UserControl.SetExp(150, UserControl.CanAdvancement);
				Assert.Equal(2, UserControl.Level);
				Assert.Equal(2, UserControl.LevelData.Level);
				Assert.Equal(50, UserControl.Exp);
				Assert.Equal(200, UserControl.ExpMax);
			}
		}

		[Fact]
		public void TheLeagueRankingIsOrderedByScoreAndThePlayersOwnRowAndStateAreFound()
		{
			using (var s = new TestServer())
			{
				s.Login();
				// A new player skips the league at login; the Lobby fetches it (LobbyScene: !IsOpened).
				Assert.Equal(1000, TestServer.Call(cb => LeagueWeeklyControl.GetRank(cb)));
				var league = LeagueWeeklyControl.League;
				// The empty rows are filled with NPCs from NpcControl's cache file, frames later.
				Assert.True(TestServer.Pump(() => league.RankingList.ToArray().All(r => r.User != null)), "npc fill");
				var rows = league.RankingList.ToArray();

				var rivals = s.Server.Snapshot()["league"]["ranking"]
					.OrderByDescending(r => Enumerable.Range(1, 5).Sum(i => (int)r["score" + i])).Select(r => (long)r["objectId"]);
				Assert.Equal(rivals, rows.Take(5).Select(r => r.User.ObjectId));
				Assert.Equal(Enumerable.Range(0, 20), rows.Select(r => r.Rank));
				Assert.Equal(rows.Select(r => r.Score).OrderByDescending(x => x), rows.Select(r => r.Score));
				Assert.All(rows.Skip(6), r => Assert.Equal(-1, r.User.ObjectId));
				Assert.True(System.IO.File.Exists(AssetPathControl.NPC_CACHE_PATH));

				// The player's row: below the five rivals with no score this week.
				var me = league.MyRanking;
				Assert.Same(rows[5], me);
				Assert.True(me.IsMe);
				Assert.Equal(UserControl.ObjectId, me.User.ObjectId);
				Assert.Equal(LeagueWeeklyControl.RankState.Up, LeagueWeeklyControl.GetRankingChangeState(rows[0]));
				// Outside the 5 promoted; a zero score would go down, but class 0 demotes no one.
				Assert.Equal(LeagueWeeklyControl.RankState.Freeze, LeagueWeeklyControl.GetRankingChangeState(me));
			}
		}
	}
}
