using System;
using System.IO;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Xunit;

namespace Quaretra.Tests
{
	public class AssetControlTests
	{
		[Fact]
		public void ASecondLoadKeepsTheBuiltInTextAndMusicWrapperFindsTheMusic()
		{
			string dir = Path.Combine(Path.GetTempPath(), "quaretra-assets-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
			Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "cache"));
			try
			{
				string preview = Path.Combine(dir, "preview.ogg");
				File.WriteAllBytes(preview, new byte[] { 1, 2, 3 });
				// A version of its own, unlike the server stand-in's set: the download cache keys files by version.
				File.WriteAllText(Path.Combine(dir, "a.json"), "{\"version\":70,\"files\":[\"msd\"]}");
				File.WriteAllText(Path.Combine(dir, "msd.bin"), "[{\"code\":31,\"albumCode\":1,\"orderIndex\":0,\"localeName\":0,\"previewSound\":\"" + new Uri(preview).AbsoluteUri + "\"}]");

				AssetControl.Address = new Uri(dir).AbsoluteUri + "/";
				AssetControl.ForcedServerCode = null;
				// The built-in text as the splash opens it; the set does not list lcd.
				Storage<long, LocaleData>.Open(new[] { new LocaleData { code64 = 60240001, enUS = "Terms" } }, v => v.code64, "Asset");
				// Opened twice, as the title's retry after a failed download does.
				for (int load = 0; load < 2; load++)
				{
					AssetControl.Open(false);
					for (int i = 0; i < 1000 && AssetControl.State != AssetControl.STATE.Done && AssetControl.State != AssetControl.STATE.Except; i++)
					{
						UnityEngine.Player.RunFrame();
						Ext.Unity3D.Cdn.WWWFile.Update();   // SystemControl.Update steps the loads in the game
						System.Threading.Thread.Sleep(5);
					}

					Assert.Equal(AssetControl.STATE.Done, AssetControl.State);
					Assert.Equal(70, AssetControl.InstalledAssetVersion);
					Assert.Equal("Terms", LocaleControl.GetString(60240001, Language.enUS));
					MusicDataWrapper.Open();
					Assert.NotNull(MusicDataWrapper.GetData(31));
					Assert.Null(MusicDataWrapper.GetData(32));
				}
			}
			finally
			{
				AssetControl.Close();
				UnityEngine.Player.Reset();
				try { Directory.Delete(dir, true); } catch (IOException) { }
			}
		}
	}
}
