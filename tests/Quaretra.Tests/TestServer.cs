// The shared helper of the tests: the server stand-in on a free loopback port, the cipher setting that
// the Sysb stand-in and the server read, the manifest address pointed at it, and a frame pump.
using System;
using Xunit;

// The game keeps static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quaretra.Tests
{
	public sealed class TestServer : IDisposable
	{
		public const string Key = "0123456789abcdef0123456789abcdef";   // a test key: 32 bytes for AES-256

		public GameServer.Server Server { get; private set; }
		readonly string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quaretra-test-" + Guid.NewGuid().ToString("N"));

		public TestServer()
		{
			Environment.SetEnvironmentVariable("SYSB_STRING_7145493", Key);
			// A fresh device for each test: PlayerPrefs and the download cache start empty.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(dir, "persistent"));
			Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", System.IO.Path.Combine(dir, "cache"));
			GameServer.Server.Verbose = false;
			Server = new GameServer.Server();
			Server.Start(0);
			NetworkControl.ManifestAddress = Server.BaseAddress;
		}

		/// <summary>Runs engine frames until the condition holds or the frame limit is reached; true if it held.</summary>
		public static bool Pump(Func<bool> until, int maxFrames = 1000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (until()) return true;
				UnityEngine.Player.RunFrame();
				System.Threading.Thread.Sleep(5);
			}
			return until();
		}

		/// <summary>Runs a call that answers with a code and waits for the answer.</summary>
		public static int Call(Action<Action<int>> call, int maxFrames = 1000)
		{
			int code = 0;
			call(c => code = c);
			Assert.True(Pump(() => code != 0, maxFrames), "no answer");
			return code;
		}

		/// <summary>Starts the game as the host does (the "Application" object with Startup) and waits for the server check.</summary>
		public void StartGame()
		{
			new UnityEngine.GameObject("Application").AddComponent<Startup>();
			Assert.True(Pump(() => NetworkControl.IsDone), "server check");
		}

		/// <summary>StartGame, the asset data as TitleScene loads it, then a new guest account signed up and logged in.</summary>
		public void Login(string nickname = "tester")
		{
			StartGame();
			AssetControl.Open(false);
			Assert.True(Pump(() => AssetControl.State == AssetControl.STATE.Done || AssetControl.State == AssetControl.STATE.Except, 3000), "asset load");
			Assert.Equal(AssetControl.STATE.Done, AssetControl.State);
			// The guest path of the sign-up presenter (CreateUserPresenter.OnClickedSelectLogin).
			AccountControl.AllSignOut(PlatformChannel.GUEST);
			AccountControl.SignIn(PlatformChannel.GUEST, false, ok => AccountControl.TempChannel = PlatformChannel.GUEST);
			int code = 0;
			LoginControl.SignUp(0, nickname, 0, c => code = c);
			Assert.True(Pump(() => code != 0), "sign-up");
			Assert.Equal(1000, code);
			Assert.Equal(1000, Relogin());
		}

		/// <summary>The saved account's login, as the title does it.</summary>
		public static int Relogin()
		{
			return Call(cb => LoginControl.LoginAuto((c, list) => cb(c)), 3000);
		}

		/// <summary>Starts a stage of music 1 as IngameLoadingScene does: headphones are spent once the tutorial is complete.</summary>
		public static void StartStage(Difficult difficult)
		{
			GameControl.SelectedMusicCode = 1;
			GameControl.SelectedDifficult = difficult;
			Assert.Equal(1000, Call(cb => GameControl.StageStart(cb, GameControl.PlayMode == GameControl.PLAYMODE_TYPE.Game && TutorialControl.IsCompleted)));
		}

		/// <summary>A stage of music 1 started and reported: 123456 points, 90 perfect, 10 good, no miss.</summary>
		public static void Play(Difficult difficult, int specialNotes = 0)
		{
			StartStage(difficult);
			var results = GameControl.OpenResults();
			results.TotalScore = 123456;
			results.PerfectCount = 90;
			results.GoodCount = 10;
			results.MaxCombo = 100;
			results.SpecialNoteCount.Add(specialNotes);
			Assert.Equal(1000, Call(cb => GameControl.StageComplete(cb)));
		}

		public void Dispose()
		{
			Quaretra.Network.Client.instance.stopAll();   // its request loop dies with the engine objects
			Server.Stop();
			UnityEngine.Player.Reset();
			try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
		}
	}
}
