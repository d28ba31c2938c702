using System;
using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Follows a link from news, notices, schedules and messages. The game's own links use the
	/// "ss" scheme with a scene name as host (for example "ss://store"); "ss://" alone links
	/// nowhere. Any other absolute link opens in the browser.
	/// </summary>
	public static class UriExecuteControl
	{
		public const string SCHEME = "ss";

		public enum URI_RESULT
		{
			None,
			Scene,
			Web,
		}

		public static bool IsOpenScene(Uri uri)
		{
			SceneControl.SCENE_TYPE scene;
			return TryGetScene(uri, out scene);
		}

		public static void OpenUri(Uri uri, Action<URI_RESULT> callback = null)
		{
			URI_RESULT result = URI_RESULT.None;
			SceneControl.SCENE_TYPE scene;
			if (TryGetScene(uri, out scene)) {
				result = URI_RESULT.Scene;
				SceneControl.OpenScene(scene);
			} else if (uri != null && uri.IsAbsoluteUri && uri.Scheme != SCHEME) {
				result = URI_RESULT.Web;
				Application.OpenURL(uri.AbsoluteUri);
			}
			if (callback != null) {
				callback(result);
			}
		}

		private static bool TryGetScene(Uri uri, out SceneControl.SCENE_TYPE scene)
		{
			scene = SceneControl.SCENE_TYPE.None;
			// Uri lowercases the host, so the scene name is matched without case.
			return uri != null && uri.IsAbsoluteUri && uri.Scheme == SCHEME
				&& Enum.TryParse(uri.Host, true, out scene) && scene != SceneControl.SCENE_TYPE.None;
		}
	}
}
