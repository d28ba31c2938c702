using System;
using UnityEngine;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;

namespace Quaretra
{
	/// <summary>
	/// The platform accounts (Google, Facebook) beside the game's own guest account, and the
	/// channels the login flow keeps: SaveAccountChannel is the channel of the account last logged
	/// in, CacheAccountChannel a platform waiting to be linked to a guest account at the next login
	/// (both kept across launches), TempChannel the channel being tried now.
	/// </summary>
	public static class AccountControl
	{
		private const string KEY_SAVE_CHANNEL = "account_save_channel";
		private const string KEY_CACHE_CHANNEL = "account_cache_channel";

		/// <summary>
		/// Terms and privacy policy addresses from the manifest, indexed by language code (kr, en).
		/// </summary>
		public static string[] TermsAdress;
		public static string[] PolicyAddress;

		public static PlatformChannel TempChannel = PlatformChannel.NONE;
		public static bool IsNewPlatformAccount;

		public static PlatformChannel SaveAccountChannel {
			get { return (PlatformChannel)PlayerPrefs.GetInt(KEY_SAVE_CHANNEL, (int)PlatformChannel.NONE); }
			set { PlayerPrefs.SetInt(KEY_SAVE_CHANNEL, (int)value); PlayerPrefs.Save(); }
		}

		public static PlatformChannel CacheAccountChannel {
			get { return (PlatformChannel)PlayerPrefs.GetInt(KEY_CACHE_CHANNEL, (int)PlatformChannel.NONE); }
			set { PlayerPrefs.SetInt(KEY_CACHE_CHANNEL, (int)value); PlayerPrefs.Save(); }
		}

		public static void Open()
		{
			GoogleAccountControl.Init();
			FacebookAccountControl.Init();
		}

		public static void ChangeSaveAccountChannel(PlatformChannel channel)
		{
			SaveAccountChannel = channel;
			CacheAccountChannel = PlatformChannel.NONE;
		}

		private static IPlatformAccount Platform(PlatformChannel channel)
		{
			switch (channel) {
			case PlatformChannel.GOOGLE: return GoogleAccountControl.Instance;
			case PlatformChannel.FACEBOOK: return FacebookAccountControl.Instance;
			}
			return null;
		}

		/// <summary>
		/// The guest account needs no platform, so it always signs in.
		/// </summary>
		public static void SignIn(PlatformChannel channel, bool isSilent, Action<bool> callback)
		{
			IPlatformAccount platform = Platform(channel);
			if (platform != null) {
				platform.SignIn(isSilent, callback);
			} else if (callback != null) {
				callback(channel == PlatformChannel.GUEST);
			}
		}

		/// <summary>
		/// Signs out of every platform except the given channel.
		/// </summary>
		public static void AllSignOut(PlatformChannel except)
		{
			foreach (PlatformChannel channel in new[] { PlatformChannel.GOOGLE, PlatformChannel.FACEBOOK }) {
				if (channel != except && IsSignIn(channel)) {
					Platform(channel).SignOut();
				}
			}
		}

		public static bool IsSignIn(PlatformChannel channel)
		{
			IPlatformAccount platform = Platform(channel);
			return platform != null && platform.IsSignIn;
		}

		/// <summary>
		/// True while the platform of the saved account is signed in.
		/// </summary>
		public static bool IsConnectPlatform()
		{
			return IsSignIn(SaveAccountChannel);
		}

		private static string UniqueKey(PlatformChannel channel)
		{
			IPlatformAccount platform = Platform(channel);
			return (platform != null) ? platform.GetUserUniqueID() : null;
		}

		/// <summary>
		/// Looks up the game account bound to the platform account of TempChannel: 1000 with its
		/// authentication, or -5104 when none is bound yet.
		/// </summary>
		public static void FindSNSAccount(Action<int, Authentication> callback)
		{
			string key = UniqueKey(TempChannel);
			AccountCommand.findSNSAccount((handle, auth) => {
				if (callback != null) {
					callback(handle.code, auth);
				}
			}, key, null, TempChannel, key);
		}

		/// <summary>
		/// Binds the signed-in platform account of the channel to the logged-in game account.
		/// </summary>
		public static void ConnectPlatform(PlatformChannel channel, Action<int> callback)
		{
			AccountCommand.connectSNSAccount(handle => {
				if (callback != null) {
					callback(handle.code);
				}
			}, channel, UniqueKey(channel));
		}

		/// <summary>
		/// Unbinds the platform account; the account goes back to guest and, unless keepSignIn,
		/// the platform is signed out.
		/// </summary>
		public static void DisconnectSNSAccount(PlatformChannel channel, bool keepSignIn, Action<int> callback)
		{
			AccountCommand.disconnectSNSAccount(handle => {
				if (handle.isSucceed) {
					ChangeSaveAccountChannel(PlatformChannel.GUEST);
					if (!keepSignIn && IsSignIn(channel)) {
						Platform(channel).SignOut();
					}
				}
				if (callback != null) {
					callback(handle.code);
				}
			});
		}
	}
}
