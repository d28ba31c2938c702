using System.IO;
using Xunit;

namespace Quaretra.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void AStringIsLookedUpInThePlayersLanguageAndFallsBackAsLocaleControlSays()
		{
			using (var s = new TestServer())
			{
				s.Login();   // signs up in Korean (language 0) and loads the locale tables from the asset data
				Assert.Equal("아리", LocaleControl.GetString(1100L));
				Assert.Equal("약관 동의", LocaleControl.GetString(6024L, LocaleType.Title, 0));

				// The settings popup's language choice: the server accepts it, then the lookups follow it.
				Assert.Equal(1000, TestServer.Call(cb => UserControl.ChangeLanguage((short)Language.enUS, cb)));
				Assert.Equal(Language.enUS, UserControl.Language);
				Assert.Equal((int)Language.enUS, (int)s.Server.Snapshot()["user"]["language"]);
				Assert.Equal("Ari", LocaleControl.GetString(1100L));
				Assert.Equal("Privacy policy", LocaleControl.GetString(6024L, LocaleType.Message, 1));
				Assert.Equal("Agree", LocaleControl.GetString(6024L, LocaleType.Button, 0));

				// No such code, a language with no column, a message index out of range: empty text.
				Assert.Equal("", LocaleControl.GetString(1099L));
				Assert.Equal("", LocaleControl.GetString(1100L, Language.None));
				Assert.Equal("", LocaleControl.GetString(6024L, LocaleType.Message, 2));
				// Nothing saved: the build's language.
				UnityEngine.PlayerPrefs.DeleteKey("language");
				Assert.Equal("아리", LocaleControl.GetString(1100L));
			}
		}

		[Fact]
		public void TheTermsTextIsCutInThreePartsAtLineBreaks()
		{
			using (var s = new TestServer())
			{
				s.StartGame();   // the manifest gives the terms addresses
				string text = File.ReadAllText(Path.Combine(s.Server.DataDir, "terms_kr.txt"));
				string[] parts = null;
				new TermsAndPolicyPresenter().GetTerms((t1, t2, t3) => parts = new[] { t1, t2, t3 });
				Assert.True(TestServer.Pump(() => parts != null));

				// Each cut is the first line break in its third of the text; the two breaks are dropped.
				int cut1 = text.IndexOf('\n', text.Length / 3), cut2 = text.IndexOf('\n', text.Length / 3 * 2);
				Assert.Equal(new[] { text.Substring(0, cut1), text.Substring(cut1 + 1, cut2 - cut1 - 1), text.Substring(cut2 + 1) }, parts);
			}
		}
	}
}
