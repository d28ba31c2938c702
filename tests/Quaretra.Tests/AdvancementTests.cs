using Quaretra.Network.Command;
using Xunit;

namespace Quaretra.Tests
{
	public class AdvancementTests
	{
		/// <summary>Level 1 takes 100 exp, level 2 200 more; level 3 is of the next star type, so level 2 ends in advancement.
		/// Its missions: 1 clear, 2 special notes, 3 perfects.</summary>
		[Fact]
		public void StagesBringTheAdvancementWhichTheMissionsOpen()
		{
			using (var s = new TestServer())
			{
				s.Login("climber");
				AccountCommand.userLevel = 0;   // the pushed flags are static; ProvidePresenter clears them once applied
				AccountCommand.canAdvancement = false;
				// A hard stage gives 150 exp: into level 2, then to the end of level 2, where advancement opens.
				TestServer.Play(Difficult.HARD);
				Assert.Equal(2, AccountCommand.userLevel);
				Assert.False(AccountCommand.canAdvancement);
				TestServer.Play(Difficult.HARD);
				Assert.True(AccountCommand.canAdvancement);

				// A new login reads the server's level, exp and advancement, and fetches the missions.
				Assert.Equal(1000, TestServer.Relogin());
				Assert.Equal(2, UserControl.Level);
				Assert.Equal(300, UserControl.AccrueExp);
				Assert.True(UserControl.CanAdvancement);
				Assert.All(AdvancementControl.DisplayList, m => Assert.Equal(0, m.Value));
				Assert.Equal(-9006, TestServer.Call(cb => AdvancementControl.Advancement(cb)));

				TestServer.Play(Difficult.HARD, specialNotes: 2);
				Assert.All(AdvancementControl.DisplayList, m => Assert.True(m.IsCompleted));
				Assert.Equal(1000, TestServer.Relogin());
				Assert.All(AdvancementControl.DisplayList, m => Assert.True(m.IsCompleted));
				Assert.Equal(300, UserControl.AccrueExp);   // no exp while advancement is open

				Assert.Equal(1000, TestServer.Call(cb => AdvancementControl.Advancement(cb)));
				Assert.Equal(3, AccountCommand.userLevel);
				Assert.Equal(1000, TestServer.Relogin());
				Assert.Equal(3, UserControl.Level);
				Assert.False(UserControl.CanAdvancement);
				var u = s.Server.Snapshot()["user"];
				Assert.Equal(UserControl.Level, (int)u["level"]);
				Assert.Equal(UserControl.AccrueExp, (int)u["exp"]);
			}
		}
	}
}
