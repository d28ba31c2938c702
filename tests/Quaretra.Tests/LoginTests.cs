/*
 * Checks that the client's static controls end up matching what the server holds, first after a
 * guest sign-up and login, then after two nickname changes. Each test signs up and logs in through
 * TestServer.Login, reads the server's JSON state through Snapshot, and compares its fields with
 * UserControl, InventoryControl and the other controls. Because those controls are static, each
 * test opens its own TestServer in a using block, and its Dispose resets the engine before the
 * next test.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quaretra.Tests
{
	public class LoginTests
	{
		[Fact]
		public void GuestSignUpAndLoginOpenThePlayerTheServerHolds()
		{
			using (var s = new TestServer())
			{
				s.Login("rookie");
				JObject st = s.Server.Snapshot();
				JToken u = st["user"];

				// Every step of the chain went to the server, in order; a new player (tutorial not done,
				// no promotion, guest) skips the level-up missions, the SNS link and the league.
				var log = s.Server.CallLog.SkipWhile(n => n != "Account.createAuthentication").ToArray();
				// SkipWhile drops whatever StartGame and the asset load sent before
				// createAuthentication. The rest must match this list exactly, so any added,
				// missing or reordered call in the login chain fails the test.
				Assert.Equal(new[] {
					"Account.createAuthentication", "Account.createAccount", "Account.login", "MyRoom.getAchievements",
					"Schedule.getScheduleData", "CardInventory.getCardList", "Game.getStageStatus", "Account.getBuyProfileImage",
					"CardBook.getList", "Store.getBuyCount", "Store.getPopupStoreBuyCount", "Store.getPurchaseEvent",
					"Promotion.getNoticePopupData" }, log);

				// The player is the one createAccount made, with its nickname, currencies and cards.
				Assert.True(UserControl.IsOpened);
				Assert.Equal("rookie", UserControl.Nickname);
				Assert.Equal((string)u["nickname"], UserControl.Nickname);
				Assert.Equal((long)u["objectId"], UserControl.ObjectId);
				// Diamond, Ruby and RhythmPoint on the client are the server's paid and free
				// amounts added together, while FreeDiamond is the free part alone.
				Assert.Equal((int)u["diamond"] + (int)u["freeDiamond"], UserControl.Diamond);
				Assert.Equal((int)u["freeDiamond"], UserControl.FreeDiamond);
				Assert.Equal((int)u["ruby"] + (int)u["freeRuby"], UserControl.Ruby);
				Assert.Equal((int)u["rhythmPoint"] + (int)u["freeRhythmPoint"], UserControl.RhythmPoint);
				Assert.Equal((int)u["nicknameChanger"], UserControl.NicknameChanger);
				Assert.Equal((long)st["favoriteCard"], UserControl.FavoriteCard.ObjectId);
				Assert.Equal(TutorialStep.None, TutorialControl.Step);
				Assert.False(TutorialControl.IsCompleted);

				// What the chain's steps read is in the controls.
				Assert.Equal(st["cards"].Select(c => (long)c["objectID"]).OrderBy(x => x), InventoryControl.CardMap.Keys.OrderBy(x => x));
				// The server's cardID is cast to short so it compares with each card's Code; both
				// sides are sorted because the map's order is not the server's.
				Assert.Equal(st["cards"].Select(c => (short)c["cardID"]).OrderBy(x => x), InventoryControl.CardMap.Values.Select(c => c.Code).OrderBy(x => x));
				Assert.Equal(st["schedules"].Select(x => (long)x["progressId"]).OrderBy(x => x), ScheduleControl.Map.Keys.OrderBy(x => x));
				// Notice codes are compared unsorted, so NoticeControl.Map must keep the server's
				// order.
				Assert.Equal(st["notices"].Select(x => (short)x["code"]), NoticeControl.Map.Keys);
				Assert.NotNull(UserControl.LevelData);
				Assert.True(LoginControl.IsAccountExists);
				Assert.Equal(AuthProvider.TEMP, LoginControl.Auth);
				Assert.Equal(PlatformChannel.GUEST, AccountControl.SaveAccountChannel);
			}
		}

		[Fact]
		public void NicknameChangeSpendsTheChangerBeforeDiamonds()
		{
			using (var s = new TestServer())
			{
				s.Login("rookie");
				int diamonds = UserControl.Diamond;
				Assert.Equal(1, UserControl.NicknameChanger);

				// 1000 is the success code here: the name is accepted before it is used.
				Assert.Equal(1000, TestServer.Call(cb => UserControl.ValidNickname("second", cb)));

				// The first change uses the nickname changer, the second 50 diamonds, on both sides.
				foreach (string nick in new[] { "second", "third" })
				{
					Assert.Equal(1000, TestServer.Call(cb => UserControl.ChangeNickname(nick, cb)));
					Assert.Equal(nick, UserControl.Nickname);
				}
				JToken u = s.Server.Snapshot()["user"];
				Assert.Equal(0, UserControl.NicknameChanger);
				// Only one payment hits diamonds. The changer goes from 1 to 0 on the first
				// change, and the second change costs NicknameChangeDiamondCost.
				Assert.Equal(diamonds - UserControl.NicknameChangeDiamondCost, UserControl.Diamond);
				Assert.Equal((int)u["nicknameChanger"], UserControl.NicknameChanger);
				Assert.Equal((int)u["diamond"] + (int)u["freeDiamond"], UserControl.Diamond);
				Assert.Equal("third", (string)u["nickname"]);
			}
		}
	}
}
