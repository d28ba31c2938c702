/*
 * Keeps a static map of statistics entries keyed by code. Each entry builds Korean and US header
 * image paths at construction from its title localized to each language, and queues both for
 * download regardless of the current language. HeaderImagePath then picks one of them by the
 * built-in language. There is no display list; Open only rebuilds Map.
 */
using System.Collections.Generic;

using Ext.Unity3D.Cdn;

using Quaretra.Network.Storage;
using Quaretra.Network.Model.Asset;
using System.Text;

namespace Quaretra
{
	public class StatisticsDataWrapper
	{
		public static bool IsOpened { get; private set; }

		public class Data
		{
			private StatisticsData data;

			public Data(StatisticsData data)
			{
				this.data = data;

				// The title is looked up explicitly in Korean and passed as the first argument to
				// ToImagePath, independent of the active language.
				this.headerImagePathKR = AssetPathControl.ToImagePath(
					LocaleControl.GetString(this.data.title, Language.koKR),
					AssetPathControl.PATH_FOLDER_IMAGE_STATISTICS_HEADER, this.Code.ToString(), "_kr");

				this.headerImagePathUS = AssetPathControl.ToImagePath(
					LocaleControl.GetString(this.data.title, Language.enUS),
					AssetPathControl.PATH_FOLDER_IMAGE_STATISTICS_HEADER, this.Code.ToString(), "_us");

				AssetControl.AddDownloadPath(this.headerImagePathKR);
				AssetControl.AddDownloadPath(this.headerImagePathUS);
			}

			public short Code { get { return this.data.code; } }

			private WWWFile.DownloadPath headerImagePathKR;
			private WWWFile.DownloadPath headerImagePathUS;
			public WWWFile.DownloadPath HeaderImagePath
			{
				get {
					switch (LocaleControl.LanguageBuiltInType) {
					case Language.koKR:
						return this.headerImagePathKR;
					case Language.enUS:
						return this.headerImagePathUS;

					default:
						// Any built-in language other than koKR and enUS yields null, so callers
						// must handle a missing header.
						return null;
					}
				}
			}
		}

		public static Dictionary<short, Data> Map { get; private set; }

		#region - Open, Close, Data -
		/// <summary>
		/// Close runs first, so reopening discards the old Map. Dictionary.Add throws on a
		/// duplicate key.
		/// </summary>
		public static void Open()
		{
			Close();

			IsOpened = true;

			Map = new Dictionary<short, Data>();

			var node = Storage<short, StatisticsData>.First;

			while (node != null) {
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);

				Map.Add(pair.Key, data);
			}
		}

		public static void Close()
		{
			if (IsOpened) {
				IsOpened = false;

				Map = null;
			}
		}

		public static Data GetData(short code)
		{
			if (IsOpened) {
				Data data = null;

				if (Map.TryGetValue(code, out data)) {
					return data;
				}
			}

			return null;
		}

		#endregion
	}
}
