/*
 * Checks the game's start-up. With the test server running, it reaches the Online state and loads
 * SplashScene. With the manifest address pointed at a closed port, it ends in a state that is
 * neither Online nor Unknown. The second test restarts SceneControl while scene loads are queued
 * and checks that a fresh OpenScene still loads its scene.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine.SceneManagement;
using Xunit;

namespace Quaretra.Tests
{
	public class StartupTests
	{
		[Fact]
		public void StartReachesOnlineAndSplashOrEndsFailedWithoutServer()
		{
			using (var s = new TestServer())
			{
				s.StartGame();
				Assert.True(TestServer.Pump(() => SceneManager.GetActiveScene().name == "SplashScene"), "SplashScene loaded");
				Assert.Equal(NetworkControl.ServerState.Online, NetworkControl.State);
				Assert.Equal(SceneControl.SCENE_TYPE.Splash, SceneControl.SceneId);
			}
			using (var s = new TestServer())
			{
				var listener = new TcpListener(IPAddress.Loopback, 0);   // a port nothing listens on
				listener.Start();
				// The port is read and then released, so the address below points at a closed
				// port.
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop();
				// This overrides the address the TestServer constructor set, so StartGame's server
				// check fails.
				NetworkControl.ManifestAddress = "http://127.0.0.1:" + port + "/";
				s.StartGame();
				Assert.NotEqual(NetworkControl.ServerState.Online, NetworkControl.State);
				Assert.NotEqual(NetworkControl.ServerState.Unknown, NetworkControl.State);
			}
		}

		[Fact]
		public void AfterARestartDuringASceneChangeTheNextSceneStillLoads()
		{
			using (var s = new TestServer())
			{
				s.StartGame();
				// The splash load must finish first, so the Title and Lobby requests below are
				// queued behind no earlier load.
				Assert.True(TestServer.Pump(() => !SceneControl.IsSceneChanging), "splash loaded");
				SceneControl.OpenScene(SceneControl.SCENE_TYPE.Title);
				SceneControl.OpenScene(SceneControl.SCENE_TYPE.Lobby);   // waits for the Title load
				// A restart closes the scene control and the new start opens it again (Restart.Start, Startup).
				SceneControl.Close();
				SceneControl.Open();
				SceneControl.OpenScene(SceneControl.SCENE_TYPE.Title);
				// Only the request made after the reopen must land; the Lobby request queued
				// before the restart is not expected to load.
				Assert.True(TestServer.Pump(() => SceneManager.GetActiveScene().name == "TitleScene"), "TitleScene loaded");
				Assert.Equal(SceneControl.SCENE_TYPE.Title, SceneControl.SceneId);
			}
		}
	}
}
