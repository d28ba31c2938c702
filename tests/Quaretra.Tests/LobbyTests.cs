/*
 * Exercises lobby services once logged in to the test server: the postbox, daily attendance,
 * schedules fed by cleared stages, and the language filter on news and notices. Each test runs a
 * control through TestServer.Call, then checks the control's static state and, where it matters,
 * the server's snapshot.
 */
using System;
using System.Linq;
using Xunit;

namespace Quaretra.Tests
{
	/// <summary>The lobby's services, each through the first commit's controls once logged in.</summary>
	public class LobbyTests
	{
		[Fact]
		public void TakingAPostboxAttachmentMovesItOutOfTheListAndIntoTheItems()
		{
			using (var s = new TestServer())
			{
				s.Login();
				Assert.Equal(1000, TestServer.Call(cb => MessageControl.GetMessageList(true, cb)));
				Assert.Equal(3, MessageControl.DisplayList.Count);   // two seeded and the pulled notice
				// Single throws unless exactly one message carries a card pack and exactly one,
				// the notice, has no receipt.
				var pack = MessageControl.Map.Values.Single(m => m.IsCardProvideItem);
				var notice = MessageControl.Map.Values.Single(m => !m.IsReceipt);
				int cards = InventoryControl.CardMap.Count;

				// Taking the pack adds exactly one card to the inventory.
				Assert.Equal(1000, TestServer.Call(cb => MessageControl.TakeAttachment(false, pack.ObjectID, cb)));
				Assert.Equal(cards + 1, InventoryControl.CardMap.Count);
				// TakeAttachmentAll takes the rest; ProvideControl's "all" entry records the 10
				// free diamonds it paid.
				Assert.Equal(1000, TestServer.Call(cb => MessageControl.TakeAttachmentAll(cb)));
				Assert.Equal(10, ProvideControl.GetData("all").FreeDiamond);
				// After a reload only the notice is left, and no message with something to receive
				// remains.
				Assert.Equal(1000, TestServer.Call(cb => MessageControl.GetMessageList(true, cb)));
				Assert.Equal(notice.ObjectID, MessageControl.DisplayList.ToArray().Single().ObjectID);
				Assert.False(MessageControl.HasReceipt());

				Assert.Equal(1000, TestServer.Call(cb => MessageControl.Delete(notice.ObjectID, cb)));
				// Deleting the notice leaves the map empty on the next reload.
				Assert.Equal(1000, TestServer.Call(cb => MessageControl.GetMessageList(true, cb)));
				Assert.Empty(MessageControl.Map);
			}
		}

		[Fact]
		public void TodaysAttendanceCheckIsRecordedAndTheNextDayIsNot()
		{
			using (var s = new TestServer())
			{
				s.Login();
				// AttendancePresenter.OnOpen and TakeReward, without the popups.
				DateTime now = TimeControl.CurrentTime;
				// Today is valid before the check; after it, today is not, while the next day
				// still is.
				Assert.True(AttendanceControl.IsValid(now));
				AttendanceDataWrapper.UpdateDisplayList();
				AttendanceConsecutiveDataWrapper.UpdateDisplayList();
				Assert.Equal(1000, TestServer.Call(cb => AttendanceControl.GetAttendanceInfo(cb)));
				Assert.False(AttendanceControl.Find(now.Day).IsTakeReward);

				Assert.Equal(1000, TestServer.Call(cb => AttendanceControl.CheckAttendance(cb, "attendanceReward")));
				// The reward of the check is kept in ProvideControl under the key passed to
				// CheckAttendance.
				Assert.NotNull(ProvideControl.GetData("attendanceReward"));
				Assert.Equal(1000, TestServer.Call(cb => AttendanceControl.GetAttendanceInfo(cb)));
				// Only today's item is marked taken, and the consecutive count starts at 1.
				Assert.Equal(new[] { now.Day }, AttendanceControl.ItemList.Where(i => i.IsTakeReward).Select(i => (int)i.Data.Days));
				Assert.Equal(1, AttendanceControl.ConsecutiveCount);
				Assert.False(AttendanceControl.IsValid(now));
				Assert.True(AttendanceControl.IsValid(now.AddDays(1)));
				// A second check the same day is refused with the code the presenter reads as "already taken".
				Assert.Equal(-12009, TestServer.Call(cb => AttendanceControl.CheckAttendance(cb, "attendanceReward")));
			}
		}

		[Fact]
		public void AScheduleCountsClearedStagesAcrossALoginAndIsPaidOnceReached()
		{
			using (var s = new TestServer())
			{
				s.Login();
				// A cleared stage feeds the MUSIC_CLEAR schedules (ScheduleDataWrapper: mission 0) on both sides.
				TestServer.Play(Difficult.EASY);
				// The relogin reloads schedules from the server, so matching values show the
				// server counted the clear too.
				Assert.Equal(1000, TestServer.Relogin());
				var schedule = ScheduleControl.Map[1];
				Assert.Equal(new[] { 1, 1 }, new[] { schedule.Value, ScheduleControl.Map[2].Value });
				Assert.Equal(ScheduleStatus.PROGRESS, schedule.Status);
				int points = (int)s.Server.Snapshot()["user"]["freeRhythmPoint"];
				Assert.Equal(-9006, TestServer.Call(cb => ScheduleControl.GetReward(schedule, cb)));   // below its target
				// A refused claim leaves the server's free rhythm points unchanged.
				Assert.Equal(points, (int)s.Server.Snapshot()["user"]["freeRhythmPoint"]);

				TestServer.Play(Difficult.EASY);
				TestServer.Play(Difficult.EASY);
				// By three clears the schedule's target is reached: it waits for its reward and
				// raises the new mark.
				Assert.Equal(ScheduleStatus.BEFORE_REWARD, schedule.Status);
				Assert.True(ScheduleControl.IsNewMark);
				points = (int)s.Server.Snapshot()["user"]["freeRhythmPoint"];
				Assert.Equal(1000, TestServer.Call(cb => ScheduleControl.GetReward(schedule, cb)));
				Assert.Equal(ScheduleStatus.COMPLETE, schedule.Status);
				Assert.Equal(100, ProvideControl.GetData("all").FreeRhythmPoint);
				Assert.Equal(-9006, TestServer.Call(cb => ScheduleControl.GetReward(schedule, cb)));   // already done
				// The claim paid 100 free rhythm points on the server, while the second claim got
				// -9006 and paid nothing.
				Assert.Equal(points + 100, (int)s.Server.Snapshot()["user"]["freeRhythmPoint"]);
				Assert.Equal(1000, TestServer.Call(cb => ScheduleControl.GetSchedule(cb)));
				// A fresh GetSchedule keeps the claimed schedule COMPLETE.
				Assert.Equal(ScheduleStatus.COMPLETE, ScheduleControl.Map[1].Status);

				// Opening a closed schedule costs 10 diamonds.
				int diamond = UserControl.Diamond;
				Assert.Equal(1000, TestServer.Call(cb => ScheduleControl.AddSchedule(ScheduleControl.Map[3], cb)));
				Assert.Equal(diamond - 10, UserControl.Diamond);
				Assert.Equal(ScheduleStatus.PROGRESS, ScheduleControl.Map[3].Status);
			}
		}

		[Fact]
		public void NewsAndNoticesOfTheOtherLanguageAreLeftOut()
		{
			using (var s = new TestServer())
			{
				s.Login();
				Assert.Equal(Language.koKR, UserControl.Language);
				// Before the news is fetched, or after a failed fetch, the lobby still reads the list (LobbyScene.SetStateLoading).
				Assert.Empty(NewsControl.GetList);
				Assert.Equal(1000, TestServer.Call(cb => NewsControl.GetNewsData(cb)));
				// With the account in Korean, news 1 and notice 1 are the only entries kept after
				// the fetch.
				Assert.Equal(new long[] { 1 }, NewsControl.GetList.Select(n => n.ObjectID));
				Assert.Equal(new short[] { 1 }, NoticeControl.GetList.Select(n => n.Code));
			}
		}
	}
}
