using System;

namespace Quaretra
{
	/// <summary>
	/// The build's version and server settings. Every value here is a setting the build (or the
	/// host running it) may change before SystemControl.Open; the remote addresses come from the
	/// manifest at run time (BuiltInAddress) or from the server select popup (BypassServerAddress).
	/// </summary>
	public static class VersionControl
	{
		public static string VersionString = "1.0.0";
		public static string ServerCode = "live";
		public static Language BuildLanguage = Language.koKR;
		public static Device TargetDevice = Device.UNITY3D;

		public static class TARGET_DEVICE
		{
			public const Device iOS = Device.IOS;
		}

		/// <summary>
		/// Development builds ask for a server before the manifest is read.
		/// </summary>
		public static bool IsSelectServer = false;
		public static ServerType SelectServerType = ServerType.Unknown;
		public static string BypassServerAddress;

		public static string BuiltInAddress;

		/// <summary>
		/// The asset data version the asset server offers (AssetControl sets it from a.json).
		/// </summary>
		public static int VersionServer;

		public static string VersionStringDevelopment {
			get { return string.Format("{0} ({1}, {2})", VersionString, ServerCode, TargetDevice); }
		}

		private static string cutlineVersion;

		/// <summary>
		/// Keeps the lowest client version the server still accepts on this device.
		/// </summary>
		public static void SetCutlineVersion(string ios, string aos)
		{
			cutlineVersion = (TargetDevice == Device.IOS) ? ios : aos;
		}

		/// <summary>
		/// True when this build is below the cutline, compared part by part ("1.2.10" > "1.2.9").
		/// An empty or unreadable cutline never blocks.
		/// </summary>
		public static bool IsLessVersion {
			get {
				Version cutline, current;
				if (Version.TryParse(cutlineVersion, out cutline) && Version.TryParse(VersionString, out current)) {
					return current < cutline;
				}
				return false;
			}
		}
	}
}
