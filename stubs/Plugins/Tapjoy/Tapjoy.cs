// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity, TapjoyUnity.Internal, TapjoyUnity.Internal.UnityCompat):
// tracking calls are accepted and do nothing; placements never get content.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void SetAppDataVersion(string version) { }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int level) { }
		public static void SetUserCohortVariable(int index, string value) { }
		public static void SetUserFriendCount(int count) { }
		public static void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId) { }
		public static void TrackEvent(string name, long value) { }
		public static void TrackEvent(string category, string name, long value) { }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3) { }
	}

	public class TJPlacement
	{
		public delegate void OnRequestSuccessHandler(TJPlacement placement);
		public delegate void OnRequestFailureHandler(TJPlacement placement);
		public delegate void OnContentReadyHandler(TJPlacement placement);
		public delegate void OnContentShowHandler(TJPlacement placement);
		public delegate void OnContentDismissHandler(TJPlacement placement);
		public delegate void OnPurchaseRequestHandler(TJPlacement placement);
		public delegate void OnRewardRequestHandler(TJPlacement placement);

		public static event OnRequestSuccessHandler OnRequestSuccess;
		public static event OnRequestFailureHandler OnRequestFailure;
		public static event OnContentReadyHandler OnContentReady;
		public static event OnContentShowHandler OnContentShow;
		public static event OnContentDismissHandler OnContentDismiss;
		public static event OnPurchaseRequestHandler OnPurchaseRequest;
		public static event OnRewardRequestHandler OnRewardRequest;

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(); }
		/// <summary>
		/// Does nothing in this stub, so OnRequestSuccess, OnRequestFailure and OnContentReady are
		/// never raised; the Tapjoy SDK asks its server for the placement's content and answers
		/// through those events.
		/// </summary>
		public void RequestContent() { }
		public void ShowContent() { }
	}

	public class TapjoyRuntimeCallbacks
	{
		public virtual string GetFyberUserId() { return null; }
	}
}

namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static void Install() { }
	}
}

namespace TapjoyUnity.Internal.UnityCompat
{
	/// <summary>One engine scene's data, handed to the SDK, which keeps none of it here.</summary>
	public class SceneCompat
	{
		public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
		{
		}
	}

	/// <summary>What the SDK asks of the engine; TapjoyUnityInit fills it in.</summary>
	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<SceneCompat> GetActiveScene;
		public static Func<int, SceneCompat> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene) { }
		public static void OnSceneLoaded(SceneCompat scene, int mode) { }
		public static void OnSceneUnloaded(SceneCompat scene) { }
	}
}
