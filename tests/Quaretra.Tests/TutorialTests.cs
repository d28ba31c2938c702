using System.Linq;
using Newtonsoft.Json.Linq;
using Quaretra.Network.Command;
using Xunit;

namespace Quaretra.Tests
{
	public class TutorialTests
	{
		[Fact]
		public void ProfileStepReachesTheServerAndRegistersTheRewardedCards()
		{
			using (var s = new TestServer())
			{
				s.Login("rookie");
				Assert.Equal(TutorialStep.None, TutorialControl.Step);
				int before = InventoryControl.CardMap.Count;

				// The profile step as TutorialProfilePresenter sends it: the profile and nation, then step 0.
				Assert.Equal(1000, TestServer.Call(cb => AccountCommand.changeProfileImage(h => cb(h.code), 1, 0), 3000));
				Assert.Equal(1000, TestServer.Call(cb => TutorialControl.TutorialStepComplete(TutorialStep.ProfileSetting, cb), 3000));

				JObject st = s.Server.Snapshot();
				Assert.Equal((int)TutorialStep.ProfileSetting, (int)st["user"]["tutorialStep"]);
				Assert.Equal(1L, (long)st["user"]["profileCode"]);
				Assert.Contains("CardBook.regist", s.Server.CallLog.SkipWhile(n => n != "Game.tutorialStepComplete"));
				// The rewarded cards are in the inventory and in the card book, as the server holds them.
				Assert.True(InventoryControl.CardMap.Count > before);
				Assert.Equal(st["cards"].Select(c => (long)c["objectID"]).OrderBy(x => x), InventoryControl.CardMap.Keys.OrderBy(x => x));
				Assert.All(InventoryControl.CardMap.Values, c => Assert.True(CardBookControl.CardBook.IsContains(c)));
				Assert.Equal(st["cardBook"]["card"].Count(), InventoryControl.CardMap.Values.Select(c => new { c.Code, c.Grade }).Distinct().Count());

				// The step follows the player's: the next login reads step 0, then the skip and reward steps complete it,
				// and a completed player's login fetches the league.
				Assert.Equal(1000, TestServer.Relogin());
				Assert.Equal(TutorialStep.ProfileSetting, TutorialControl.Step);
				Assert.False(TutorialControl.IsCompleted);
				Assert.Equal(1000, TestServer.Call(cb => TutorialControl.TutorialStepComplete(TutorialStep.AutoSync, cb), 3000));
				Assert.Equal(1000, TestServer.Call(cb => TutorialControl.TutorialStepComplete(TutorialStep.Reward, cb), 3000));
				Assert.Equal(1000, TestServer.Relogin());
				Assert.True(TutorialControl.IsCompleted);
				Assert.Contains("LeagueWeekly.getRank", s.Server.CallLog.Reverse().TakeWhile(n => n != "Account.login"));
			}
		}
	}
}
