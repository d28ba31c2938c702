// Stand-in for the Google Sign-In plug-in for Unity (Google, Google.Impl): there is no Google account here, so a
// sign-in ends as cancelled and a silent sign-in fails as not signed in; the game stays on its guest account.
using System;
using System.Threading.Tasks;
using Google.Impl;

namespace Google
{
	public enum GoogleSignInStatusCode { SignInRequired, Canceled }

	public class GoogleSignInConfiguration
	{
		public string WebClientId;
		public bool RequestIdToken;
		public bool UseGameSignIn;
	}

	public class GoogleSignInUser
	{
		public string UserId { get; internal set; }
	}

	public class GoogleSignIn
	{
		public class SignInException : Exception
		{
			public SignInException(GoogleSignInStatusCode status) : base("Google sign-in: " + status) { }
		}

		public static GoogleSignInConfiguration Configuration { get; set; }
		public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

		public Task<GoogleSignInUser> SignIn() { return ToTask(new SignInResult(GoogleSignInStatusCode.Canceled)); }
		public Task<GoogleSignInUser> SignInSilently() { return ToTask(new SignInResult(GoogleSignInStatusCode.SignInRequired)); }
		public void SignOut() { }
		public void Disconnect() { }

		static Task<GoogleSignInUser> ToTask(FutureAPIImpl<GoogleSignInUser> future)
		{
			var tcs = new TaskCompletionSource<GoogleSignInUser>();
			if (future.Status == GoogleSignInStatusCode.Canceled) tcs.SetCanceled();
			else tcs.SetException(new SignInException(future.Status));
			return tcs.Task;
		}
	}
}

namespace Google.Impl
{
	/// <summary>The finished answer of one sign-in request.</summary>
	internal class SignInResult : FutureAPIImpl<GoogleSignInUser>
	{
		public SignInResult(GoogleSignInStatusCode status) { Status = status; }

		public bool Pending { get { return false; } }
		public GoogleSignInStatusCode Status { get; private set; }
		public GoogleSignInUser Result { get { return null; } }
	}
}
