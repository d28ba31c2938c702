using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ext.Debugging;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quaretra.Network;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;

namespace Quaretra
{
	/// <summary>
	/// Loads the game's asset data. Open runs the steps as a coroutine, one state each:
	/// Network reads the context file ("a.json": {"version": n, "files": [keys]}) from Address,
	/// OpenStorage downloads each listed table ("key.bin", a JSON array of records, cached under
	/// data/asset/ with the version) through WWWFile into its Storage, OpenContents opens the
	/// *DataWrappers in dependency order, Download fetches the files they registered with
	/// AddDownloadPath, then Done. Any failure stops in Except.
	/// </summary>
	public static class AssetControl
	{
		public enum STATE
		{
			None,
			Network,
			OpenStorage,
			OpenContents,
			Download,
			Done,
			Except,
			UpdatedClientVersion,
		}

		/// <summary>
		/// Base address of the asset files, ending in '/': the manifest's "mra" (set by
		/// NetworkControl), or any http:// or file:/// base.
		/// </summary>
		public static string Address;
		/// <summary>
		/// The manifest's optional "fsc": when set, the files are read from Address + fsc + "/".
		/// </summary>
		public static string ForcedServerCode;

		public static bool IsOpened { get; private set; }
		public static STATE State { get; private set; }
		public static float Progress { get; private set; }
		public static bool IsUpdating { get; private set; }

		/// <summary>
		/// Set by Open(true) when downloads wait for the player's consent; TryDownload gives it.
		/// </summary>
		public static bool IsRequireTryDownload { get; private set; }
		public static bool IsDownloading { get { return State == STATE.Download; } }

		public static int InstalledAssetVersion {
			get { return Client.assetVersion; }
			private set { Client.assetVersion = value; }
		}

		private static UnityEngine.Coroutine task;
		private static List<WWWFile.DownloadPath> downloadPaths = new List<WWWFile.DownloadPath>();

		private class Table
		{
			public string FilePath;
			public Action<string> Open;
			public Action Close;
		}

		private static Table T<K, V>(string filePath, Func<V, K> keyOf)
		{
			return new Table {
				FilePath = filePath,
				// A table the set does not list is opened empty, unless it is open already
				// (config and locales come from the built-in data).
				Open = text => {
					if (text != null || !Storage<K, V>.IsOpened) {
						V[] list = (text != null) ? JsonConvert.DeserializeObject<V[]>(text) : new V[0];
						Storage<K, V>.Open(list, v => keyOf(v), "Asset");
					}
				},
				Close = () => Storage<K, V>.Close(),
			};
		}

		private static readonly Table[] Tables = {
			T<long, GameConfigData>(AssetPathControl.PATH_FILE_ASSET_GAME_CONFIG, v => v.code64),
			T<long, LocaleData>(AssetPathControl.PATH_FILE_ASSET_LOCALE, v => v.code64),
			T<long, PopupLocaleData>(AssetPathControl.PATH_FILE_ASSET_POPUP_LOCALE, v => v.code64),
			T<long, ProvidableItemData>(AssetPathControl.PATH_FILE_ASSET_PROVIDABLE_ITEM, v => v.code64),
			T<short, ExtraResourceData>(AssetPathControl.PATH_FILE_ASSET_EXTRA_RESOURCE, v => v.code),
			T<short, WordFilterData>(AssetPathControl.PATH_FILE_ASSET_WORD_FILTER, v => v.code),
			T<short, InputCharRangeData>(AssetPathControl.PATH_FILE_ASSET_INPUT_CHAR_RANGE, v => v.code),
			T<short, ArtistData>(AssetPathControl.PATH_FILE_ASSET_ARTIST, v => v.code),
			T<short, ThemeTypeData>(AssetPathControl.PATH_FILE_ASSET_THEME_TYPE, v => v.code),
			T<short, ThemeData>(AssetPathControl.PATH_FILE_ASSET_THEME, v => v.code),
			T<short, AlbumData>(AssetPathControl.PATH_FILE_ASSET_ALBUM, v => v.code),
			T<short, CardBalanceData>(AssetPathControl.PATH_FILE_ASSET_CARD_BALANCE, v => v.code),
			T<short, CardGradeData>(AssetPathControl.PATH_FILE_ASSET_CARD_GRADE, v => v.code),
			T<short, CardData>(AssetPathControl.PATH_FILE_ASSET_CARD, v => v.code),
			T<short, AttendanceData>(AssetPathControl.PATH_FILE_ASSET_ATTENDANCE, v => v.code),
			T<short, AttendanceConsecutiveData>(AssetPathControl.PATH_FILE_ASSET_ATTENDANCE_CONSECUTIVE, v => v.code),
			T<short, ComebackAttendanceData>(AssetPathControl.PATH_FILE_ASSET_COMEBACK_ATTENDANCE, v => v.code),
			T<short, MusicData>(AssetPathControl.PATH_FILE_ASSET_MUSIC, v => v.code),
			T<long, ProfileData>(AssetPathControl.PATH_FILE_ASSET_PROFILE, v => v.code64),
			T<long, AchievementData>(AssetPathControl.PATH_FILE_ASSET_ACHIEVEMENT, v => v.code64),
			T<short, UserLevelData>(AssetPathControl.PATH_FILE_ASSET_USER_LEVEL, v => v.code),
			T<short, NationData>(AssetPathControl.PATH_FILE_ASSET_NATION, v => v.code),
			T<short, BackgroundData>(AssetPathControl.PATH_FILE_ASSET_BACKGROUND, v => v.code),
			T<short, ScheduleData>(AssetPathControl.PATH_FILE_ASSET_SCHEDULE, v => v.code),
			T<short, MissionData>(AssetPathControl.PATH_FILE_ASSET_MISSION, v => v.code),
			T<short, StatisticsData>(AssetPathControl.PATH_FILE_ASSET_STATISTICS, v => v.code),
			T<long, MyRoomData>(AssetPathControl.PATH_FILE_ASSET_MY_ROOM, v => v.code64),
			T<short, CardBookRewardData>(AssetPathControl.PATH_FILE_ASSET_CARD_BOOK_REWARD, v => v.code),
			T<short, HelpData>(AssetPathControl.PATH_FILE_ASSET_HELP, v => v.code),
			T<short, LeagueWeeklyInfoData>(AssetPathControl.PATH_FILE_ASSET_LEAGUE_WEEKLY_INFO, v => v.code),
			T<short, NpcData>(AssetPathControl.PATH_FILE_ASSET_NPC, v => v.code),
			T<short, LeagueWeeklyRewardData>(AssetPathControl.PATH_FILE_ASSET_LEAGUE_WEEKLY_REWARD, v => v.code),
			T<short, DiamondStoreData>(AssetPathControl.PATH_FILE_ASSET_DIAMOND_STORE, v => v.code),
			T<short, DiamondStoreEventData>(AssetPathControl.PATH_FILE_ASSET_DIAMOND_STORE_EVENT, v => v.code),
			T<short, RhythmPointStoreData>(AssetPathControl.PATH_FILE_ASSET_RHYTHMPOINT_STORE, v => v.code),
			T<short, HeadphoneStoreData>(AssetPathControl.PATH_FILE_ASSET_HEADPHONE_STORE, v => v.code),
			T<short, CardStoreData>(AssetPathControl.PATH_FILE_ASSET_CARD_STORE, v => v.code),
			T<short, CardInvenExpandStoreData>(AssetPathControl.PATH_FILE_ASSET_CARD_INVEN_EXPAND_STORE, v => v.code),
			T<short, RecommendStoreData>(AssetPathControl.PATH_FILE_ASSET_RECOMMEND_STORE, v => v.code),
			T<short, RubyStoreData>(AssetPathControl.PATH_FILE_ASSET_RUBY_STORE, v => v.code),
			T<short, ConditionStoreData>(AssetPathControl.PATH_FILE_ASSET_CONDITION_STORE, v => v.code),
		};

		/// <summary>
		/// Each one reads only tables and wrappers opened before it: ExtraResource and Mission feed
		/// several, Artist, Album and Theme feed Card and Profile, Album feeds Music, and
		/// DiamondStoreEvent feeds DiamondStore.
		/// </summary>
		private static readonly Action[] Contents = {
			ExtraResourceDataWrapper.Open, MissionDataWrapper.Open, ArtistDataWrapper.Open,
			ThemeTypeDataWrapper.Open, ThemeDataWrapper.Open, AlbumDataWrapper.Open,
			CardGradeDataWrapper.Open, CardBalanceDataWrapper.Open, CardDataWrapper.Open,
			CardBookRewardDataWrapper.Open, MusicDataWrapper.Open, ProfileDataWrapper.Open,
			NationDataWrapper.Open, UserLevelDataWrapper.Open, AchievementDataWrapper.Open,
			ScheduleDataWrapper.Open, StatisticsDataWrapper.Open, MyRoomDataWrapper.Open,
			NpcDataWrapper.Open, BackgroundDataWrapper.Open, HelpDataWrapper.Open, HelpControl.Open,
			AttendanceDataWrapper.Open, AttendanceConsecutiveDataWrapper.Open,
			ComebackAttendanceDataWrapper.Open, LeagueWeeklyInfoDataWrapper.Open,
			LeagueWeeklyRewardDataWrapper.Open, DiamondStoreEventDataWrapper.Open,
			DiamondStoreDataWrapper.Open, RhythmPointStoreDataWrapper.Open,
			HeadphoneStoreDataWrapper.Open, CardStoreDataWrapper.Open,
			CardInvenExpandStoreDataWrapper.Open, RecommendStoreDataWrapper.Open,
			RubyStoreDataWrapper.Open, ConditionStoreDataWrapper.Open,
			InputControl.Open, TutorialHelpControl.Open,
		};

		/// <summary>
		/// requireTryDownload: the file downloads wait for TryDownload (the title asks first when
		/// the device is not on Wi-Fi).
		/// </summary>
		public static void Open(bool requireTryDownload)
		{
			Close(true);
			IsOpened = true;
			IsRequireTryDownload = requireTryDownload;
			IsUpdating = false;
			Progress = 0.0f;
			downloadPaths.Clear();
			State = STATE.Network;
			task = CoroutineTaskManager.AddTask(OnOpen());
		}

		public static void Close(bool keepBuiltIn = false)
		{
			if (IsOpened) {
				IsOpened = false;
				if (task != null) { CoroutineTaskManager.RemoveTask(task); task = null; }
				State = STATE.None;
				CloseAssetStorages(keepBuiltIn);
			}
		}

		/// <summary>
		/// keepBuiltIn: the first three tables (config and locales, which the splash opened from the
		/// built-in data) stay open, for a set that does not list them.
		/// </summary>
		public static void CloseAssetStorages(bool keepBuiltIn = false)
		{
			for (int i = keepBuiltIn ? 3 : 0; i < Tables.Length; ++i) {
				Tables[i].Close();
			}
		}

		public static void TryDownload()
		{
			IsRequireTryDownload = false;
		}

		/// <summary>
		/// Drops the installed version, so the next load counts as a first install (basic layout)
		/// and reads every table again.
		/// </summary>
		public static void SetBasicStorage()
		{
			InstalledAssetVersion = 0;
		}

		public static void AddDownloadPath(WWWFile.DownloadPath path)
		{
			if (path != null) {
				downloadPaths.Add(path);
			}
		}

		/// <summary>
		/// The category of an item code, from the providable item table; None when unknown.
		/// </summary>
		public static ItemCategory GetItemCategory(long code)
		{
			ProvidableItemData data = Storage<long, ProvidableItemData>.Find(code);
			return (data != null) ? data.category : ItemCategory.None;
		}

		private static void Except(string message)
		{
			DebugX.LogWarning("ASSET_EXCEPT: {0}", message);
			State = STATE.Except;
		}

		private static IEnumerator OnOpen()
		{
			string address = Address + (string.IsNullOrEmpty(ForcedServerCode) ? string.Empty : ForcedServerCode + "/");

			// Network: the context is always read from the server.
			WWWFile.Result ret = null;
			WWWFile.LoadFrom_Location(WWWFile.TYPE.Json, WWWFile.Location.CreateNet(address + "a.json"), 0, WWWFile.ORDER.Slow, r => ret = r);
			while (ret == null) { yield return null; }
			int version;
			HashSet<string> files;
			try {
				if (!ret.Value.IsSucceed) { throw new Exception(ret.Value.Error); }
				JObject context = JObject.Parse(ret.Value.Utf8);
				version = context["version"].Value<int>();
				files = new HashSet<string>(context["files"].ToObject<string[]>());
			} catch (Exception e) {
				Except("a.json: " + e.Message);
				yield break;
			}
			VersionControl.VersionServer = version;
			IsUpdating = (version != InstalledAssetVersion);

			// OpenStorage
			State = STATE.OpenStorage;
			for (int i = 0; i < Tables.Length; ++i) {
				string name = Path.GetFileName(Tables[i].FilePath);
				string text = null;
				if (files.Contains(Path.GetFileNameWithoutExtension(name))) {
					var path = new WWWFile.DownloadPath(WWWFile.TYPE.ASSET, address + name, Tables[i].FilePath, version.ToString(), true);
					ret = null;
					WWWFile.LoadFrom_File_or_Location(path._UnsafeAccess_Type(), path._UnsafeAccess_FilePath(), path._UnsafeAccess_Version(), path._UnsafeAccess_Locations(), 16u, WWWFile.ORDER.Fast, r => ret = r);
					while (ret == null) { yield return null; }
					if (!ret.Value.IsSucceed) {
						Except(name + ": " + ret.Value.Error);
						yield break;
					}
					text = ret.Value.Utf8;
				}
				try {
					Tables[i].Open(text);
				} catch (Exception e) {
					Except(name + ": " + e);
					yield break;
				}
				Progress = 0.5f * (i + 1) / Tables.Length;
			}
			InstalledAssetVersion = version;

			// OpenContents
			State = STATE.OpenContents;
			yield return null;
			try {
				foreach (Action open in Contents) {
					open();
				}
			} catch (Exception e) {
				Except("contents: " + e);
				yield break;
			}

			// Download: only what is not on the device yet, once the player has agreed.
			State = STATE.Download;
			List<WWWFile.DownloadPath> pending = downloadPaths.FindAll(path => !WWWFile.DownloadPathExists(path, (string)null));
			if (pending.Count == 0) {
				IsRequireTryDownload = false;
			}
			while (IsRequireTryDownload) { yield return null; }
			var waiter = new WWWFileWaiting();
			string failure = null;
			foreach (WWWFile.DownloadPath path in pending) {
				waiter.Add(WWWFile.LoadFrom_File_or_Location(path._UnsafeAccess_Type(), path._UnsafeAccess_FilePath(), path._UnsafeAccess_Version(), path._UnsafeAccess_Locations(), 16u, WWWFile.ORDER.NEW, r => {
					if (!r.Value.IsSucceed) {
						failure = r.Value.Url + ": " + r.Value.Error;
					}
				}));
			}
			waiter.Start();
			while (!waiter.IsDone && failure == null) {
				Progress = 0.5f + 0.5f * waiter.Progress;
				yield return null;
			}
			if (failure != null) {
				waiter.Cancel();
				Except(failure);
				yield break;
			}

			Progress = 1.0f;
			State = STATE.Done;
			task = null;
		}
	}
}
