// Does the Unity player's part and no more: points the game at the server stand-in, creates the
// "Application" object with Startup and runs the engine stand-in's frame loop, whose log (Debug) goes
// to the console.
//   usage: Host [manifestAddress] [frames]   (manifestAddress also from QUARETRA_MANIFEST_ADDRESS;
//   frames: default 600, 0 = until stopped with Ctrl+C)
using System;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		string address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("QUARETRA_MANIFEST_ADDRESS");
		if (string.IsNullOrEmpty(address))
		{
			Console.Error.WriteLine("usage: Host <manifestAddress> [frames]  (or set QUARETRA_MANIFEST_ADDRESS), e.g. http://127.0.0.1:8080/");
			return 2;
		}
		int frames = args.Length > 1 ? int.Parse(args[1]) : 600;
		bool stop = false;
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };

		Quaretra.NetworkControl.ManifestAddress = address;
		new UnityEngine.GameObject("Application").AddComponent<Quaretra.Startup>();
		for (int i = 0; (frames == 0 || i < frames) && !stop && !UnityEngine.Player.quitRequested; i++)
		{
			UnityEngine.Player.RunFrame();
			Thread.Sleep(16);
		}
		Console.WriteLine("[host] stopped after the frame loop: NetworkControl.State " + Quaretra.NetworkControl.State + ", SceneControl.SceneId " + Quaretra.SceneControl.SceneId);
		return 0;
	}
}
