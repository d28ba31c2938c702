// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises at once, is never logged in, and answers a
// log-in request as cancelled, so the game stays on its guest account.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }

		/// <summary>The token of the logged-in user; null while not logged in.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }
	}

	public static class FB
	{
		class Result : IResult
		{
			public string Error { get; set; }
			public bool Cancelled { get; set; }
			public string RawResult { get; set; }
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(Action onInitComplete, Action<bool> onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		/// <summary>No Facebook account here: the request ends as cancelled.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<IResult> callback)
		{
			if (callback != null) callback(new Result { Cancelled = true });
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }
	}
}
