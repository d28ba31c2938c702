/*
 * Builds local cache paths for downloadable assets, rewrites image URLs for variants, and holds
 * the fixed folder, data-file and sound-file names used elsewhere. Each typed helper picks a
 * download type and a file extension, then passes the call to ToPath. ToPath joins folder, file
 * name, optional suffix and extension into a local path and wraps it with the source url in a
 * DownloadPath. ToPath and ConvertImageURL share one static StringBuilder: each clears it first
 * and turns it into a string before returning. The path fields are static and built once, in
 * declaration order, from the app's document, temp and streaming-assets folders.
 */
using Ext.String;
using System.IO;
using System.Text;
using UnityEngine;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;
using DownloadType = Ext.Unity3D.Cdn.WWWFile.TYPE;

namespace Quaretra
{
    public static class AssetPathControl
    {
        /// <summary>
        /// Starting capacity of sbPath in characters; a longer path still works because the builder
        /// grows on its own, so this only sets how much room is reserved up front.
        /// </summary>
        private const int STRING_BUILDER_CAPACITY = 512;

        /// <summary>
        /// Scratch buffer shared by ToPath and ConvertImageURL. Both set Length to 0 before
        /// appending, so text left from an earlier call never leaks into a new result.
        /// </summary>
        private static readonly StringBuilder sbPath = new StringBuilder(STRING_BUILDER_CAPACITY);

        /// <summary>
        /// Turns a remote url and a file name into a DownloadPath. With a file name, the local path
        /// is folder + filename + suffix + ext: folder ".../image/card/", filename "c7", suffix
        /// "_s" and ext ".i.bytes" give ".../image/card/c7_s.i.bytes". Without a file name no local
        /// path is built.
        /// </summary>
        public static DownloadPath ToPath(DownloadType type, string url, string folder, string filename, string suffix, string ext)
        {
            // A null or empty url is replaced by a fixed URL ending in ext, so every DownloadPath
            // made here gets a non-empty url carrying the requested extension.
            if (string.IsNullOrEmpty(url))
            {
                url = string.Format("http://unknown-service-provider.empty-url-exception.com/unknwon/data{0}", ext);
            }
            // With no file name there is nothing to name a local copy after, so the two-argument
            // DownloadPath is used; folder and suffix are ignored, and ext only matters if the url
            // was replaced above.
            if (string.IsNullOrEmpty(filename))
            {
                return new DownloadPath(type, url);
            }

            // Reset the shared builder; without this the new path would be appended to the
            // previous one.
            sbPath.Length = 0;
            // StringBuilder.Append with a null string appends nothing, so a null folder yields a
            // path that starts with the file name.
            sbPath.Append(folder);
            sbPath.Append(filename);
            // The suffix sits between the name and the extension, so two variants of one file name
            // get separate cache files.
            if (string.IsNullOrEmpty(suffix) == false)
            {
                sbPath.Append(suffix);
            }
            sbPath.Append(ext);

            string localPath = sbPath.ToString();
            // The query text goes into DownloadPath separately from the local path, which is built
            // from the file name alone, so the query never appears in the cache file name.
            string query = UriQuery.ExtractQueryText(url);
            return new DownloadPath(type, url, localPath, query, true);
        }

        /// <summary>
        /// Extension method on the url string, unlike the other helpers, so it can be called as
        /// url.ToImagePath(folder, name). Images are requested as TEXTURE, while every helper below
        /// requests BYTES.
        /// </summary>
        public static DownloadPath ToImagePath(this string url, string folder, string filename, string suffix = null)
        {
            return ToPath(DownloadType.TEXTURE, url, folder, filename, suffix, ".i.bytes");
        }

        /// <summary>
        /// The video, sound, binary and sequence helpers differ only in the extension appended:
        /// ".w.bytes", ".a.bytes", ".b.bytes" and ".seq". A suffix left at null adds nothing to the
        /// name.
        /// </summary>
        public static DownloadPath ToVideoPath(string url, string folder, string filename, string suffix = null)
        {
            return ToPath(DownloadType.BYTES, url, folder, filename, suffix, ".w.bytes");
        }

        public static DownloadPath ToSoundPath(string url, string folder, string filename, string suffix = null)
        {
            return ToPath(DownloadType.BYTES, url, folder, filename, suffix, ".a.bytes");
        }

        public static DownloadPath ToBinaryPath(string url, string folder, string filename, string suffix = null)
        {
            return ToPath(DownloadType.BYTES, url, folder, filename, suffix, ".b.bytes");
        }

        /// <summary>
        /// The only helper whose extension does not end in ".bytes".
        /// </summary>
        public static DownloadPath ToSeqPath(string url, string folder, string filename, string suffix = null)
        {
            return ToPath(DownloadType.BYTES, url, folder, filename, suffix, ".seq");
        }

        public static string ConvertImageURL(string url, string suffix)
        {
            string extension = Path.GetExtension(url);
            // This is a case-sensitive substring test on the extension, so ".png" passes, while
            // ".PNG" or a url with no extension (an empty extension) is rejected.
            if (extension.Contains("png") == false)
            {
                Debug.LogError(string.Format("ImgaeURL extension is not contain png ({0})", url));
                return string.Empty;
            }

            sbPath.Length = 0;
            // Path.GetDirectoryName folds "//" to "/" and may use "\" on some platforms. The two
            // steps after this put back "/" separators and the double slash after "http:" or "https:".
            sbPath.Append(Path.GetDirectoryName(url));
            sbPath.Append("/").Append(Path.GetFileNameWithoutExtension(url));
            sbPath.Append("_").Append(suffix);
            sbPath.Append(extension);
            sbPath.Replace("\\", "/");
            if (sbPath.ToString().Contains("http://") == false)
            {
                sbPath.Replace("http:/", "http://");
            }
            // The "http:/" replacement above cannot match "https:/" because of the extra "s", so
            // https URLs need their own repair.
            if (sbPath.ToString().Contains("https://") == false)
            {
                sbPath.Replace("https:/", "https://");
            }
            return sbPath.ToString();
        }

        /// <summary>
        /// Every folder constant ends in "/", so a file name can be appended directly. Static
        /// initializers run in the order written, so each field built from another must stay below
        /// it. Moving one above its base would concatenate a null base as empty and leave a bare
        /// relative folder.
        /// </summary>
        public static readonly string PATH_FOLDER_DOCUMENT = UnityPath.DocumentPath + "/ss/";
        /// <summary>
        /// Temp-folder root with the same "ss" subfolder as the document root; no other field here
        /// builds on it.
        /// </summary>
        public static readonly string PATH_FOLDER_TEMP = UnityPath.TempPath + "/ss/";
        /// <summary>
        /// Streaming-assets root for files shipped with the app. Only the built-in BGM and
        /// sound-effect folders hang off it; every other folder here lives under the document root.
        /// </summary>
        public static readonly string PATH_FOLDER_BUILTIN = Application.streamingAssetsPath + '/';
        public static readonly string PATH_FOLDER_DATA = PATH_FOLDER_DOCUMENT + "data/";
        public static readonly string PATH_FOLDER_IMAGE = PATH_FOLDER_DOCUMENT + "image/";
        public static readonly string PATH_FOLDER_VIDEO = PATH_FOLDER_DOCUMENT + "video/";
        public static readonly string PATH_FOLDER_BUILTIN_BGM = PATH_FOLDER_BUILTIN + "new_bgm/";
        public static readonly string PATH_FOLDER_BUILTIN_SOUNDFX = PATH_FOLDER_BUILTIN + "new_soundfx/";
        public static readonly string PATH_FOLDER_SEQ = PATH_FOLDER_DOCUMENT + "seq/";
        public static readonly string PATH_FOLDER_SOUND = PATH_FOLDER_DOCUMENT + "sound/";
        public static readonly string PATH_FOLDER_SOUND_PREVIEW = PATH_FOLDER_SOUND + "preview/";
        public static readonly string PATH_FOLDER_ASSET = PATH_FOLDER_DATA + "asset/";
        public static readonly string PATH_FOLDER_ASSET_STORE = PATH_FOLDER_ASSET + "store/";
        public static readonly string PATH_FOLDER_IMAGE_ICON = PATH_FOLDER_IMAGE + "icon/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_SIGN = PATH_FOLDER_IMAGE + "artistSign/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_EMPTY = PATH_FOLDER_IMAGE + "artistEmpty/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_NAME = PATH_FOLDER_IMAGE + "artistName/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_NAME_CARDNAME = PATH_FOLDER_IMAGE + "cardName/name/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_SIGN_CARDNAME = PATH_FOLDER_IMAGE + "cardName/sign/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_BEST_ARTIST = PATH_FOLDER_IMAGE + "bestArtist/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_TUTORIAL = PATH_FOLDER_IMAGE + "tutorialArtist/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_CARD_BOOK_PHOTO = PATH_FOLDER_IMAGE + "cardBook/photo/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_CARD_BOOK_NAME = PATH_FOLDER_IMAGE + "cardBook/name/";
        public static readonly string PATH_FOLDER_IMAGE_ARTIST_INGAME = PATH_FOLDER_IMAGE + "ingame/";
        public static readonly string PATH_FOLDER_IMAGE_THEME_TYPE_GRADE = PATH_FOLDER_IMAGE + "themeType/grade/";
        public static readonly string PATH_FOLDER_IMAGE_ALBUM = PATH_FOLDER_IMAGE + "album/";
        public static readonly string PATH_FOLDER_IMAGE_CARD = PATH_FOLDER_IMAGE + "card/";
        public static readonly string PATH_FOLDER_IMAGE_NEWS = PATH_FOLDER_IMAGE + "news/";
        public static readonly string PATH_FOLDER_IMAGE_NOTICE = PATH_FOLDER_IMAGE + "notice/";
        public static readonly string PATH_FOLDER_IMAGE_MUSIC_BG = PATH_FOLDER_IMAGE + "music/Bg/";
        public static readonly string PATH_FOLDER_IMAGE_PROFILE = PATH_FOLDER_IMAGE + "profile/";
        public static readonly string PATH_FOLDER_IMAGE_NATION = PATH_FOLDER_IMAGE + "nation/";
        public static readonly string PATH_FOLDER_IMAGE_MESSAGE = PATH_FOLDER_IMAGE + "message/";
        public static readonly string PATH_FOLDER_IMAGE_HELP = PATH_FOLDER_IMAGE + "help/";
        public static readonly string PATH_FOLDER_IMAGE_HELP_FULL = PATH_FOLDER_IMAGE + "helpFull/";
        public static readonly string PATH_FOLDER_IMAGE_UPDATE_NOTICE = PATH_FOLDER_IMAGE + "updateNotice/";
        public static readonly string PATH_FOLDER_IMAGE_ACHIEVEMENT_ICON = PATH_FOLDER_IMAGE + "achievement/";
        public static readonly string PATH_FOLDER_IMAGE_ACHIEVEMENT_RANGE_ICON = PATH_FOLDER_IMAGE + "achievementRange/";
        public static readonly string PATH_FOLDER_IMAGE_BACK_GROUND = PATH_FOLDER_IMAGE + "background/";
        public static readonly string PATH_FOLDER_IMAGE_STATISTICS_HEADER = PATH_FOLDER_IMAGE + "statistics/";
        public static readonly string PATH_FOLDER_IMAGE_STORE = PATH_FOLDER_IMAGE + "store/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_DIAMOND = PATH_FOLDER_IMAGE_STORE + "diamond/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_DIAMOND_EVENT = PATH_FOLDER_IMAGE_STORE + "diamondEvent/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_RHYTHM_POINT = PATH_FOLDER_IMAGE_STORE + "rhythmPoint/";
        /// <summary>
        /// The on-disk folder name is spelled "heaphone"; changing the string changes where these
        /// files are written and read.
        /// </summary>
        public static readonly string PATH_FOLDER_IMAGE_STORE_HEADPHONE = PATH_FOLDER_IMAGE_STORE + "heaphone/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_CARD = PATH_FOLDER_IMAGE_STORE + "card/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_CARD_INVEN_EXPAND = PATH_FOLDER_IMAGE_STORE + "cardInvenExpand/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_RECOMMNEND = PATH_FOLDER_IMAGE_STORE + "recommend/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_CONDITION = PATH_FOLDER_IMAGE_STORE + "condition/";
        public static readonly string PATH_FOLDER_IMAGE_STORE_RUBY = PATH_FOLDER_IMAGE_STORE + "ruby/";
        /// <summary>
        /// These three JSON files sit directly in data/, while the .bin files below sit in
        /// data/asset/.
        /// </summary>
        public static readonly string PATH_FILE_ASSET_CONTEXT_TEST = PATH_FOLDER_DATA + "c.json";
        public static readonly string PATH_FILE_ASSET_CONTEXT = PATH_FOLDER_DATA + "a.json";
        public static readonly string PATH_FILE_ASSET_BUILT_IN = PATH_FOLDER_DATA + "b.json";
        /// <summary>
        /// Each binary data file has a short fixed name in data/asset/. That string is all that
        /// ties a field to its file on disk, so editing one makes the field point at a different
        /// file.
        /// </summary>
        public static readonly string PATH_FILE_ASSET_GAME_CONFIG = PATH_FOLDER_ASSET + "gcd.bin";
        public static readonly string PATH_FILE_ASSET_LOCALE = PATH_FOLDER_ASSET + "lcd.bin";
        public static readonly string PATH_FILE_ASSET_POPUP_LOCALE = PATH_FOLDER_ASSET + "pld.bin";
        public static readonly string PATH_FILE_ASSET_PROVIDABLE_ITEM = PATH_FOLDER_ASSET + "pid.bin";
        public static readonly string PATH_FILE_ASSET_EXTRA_RESOURCE = PATH_FOLDER_ASSET + "erd.bin";
        public static readonly string PATH_FILE_ASSET_WORD_FILTER = PATH_FOLDER_ASSET + "wfd.bin";
        public static readonly string PATH_FILE_ASSET_INPUT_CHAR_RANGE = PATH_FOLDER_ASSET + "icd.bin";
        public static readonly string PATH_FILE_ASSET_ARTIST = PATH_FOLDER_ASSET + "atd.bin";
        public static readonly string PATH_FILE_ASSET_THEME_TYPE = PATH_FOLDER_ASSET + "ttd.bin";
        public static readonly string PATH_FILE_ASSET_THEME = PATH_FOLDER_ASSET + "tmd.bin";
        public static readonly string PATH_FILE_ASSET_ALBUM = PATH_FOLDER_ASSET + "abd.bin";
        public static readonly string PATH_FILE_ASSET_CARD_BALANCE = PATH_FOLDER_ASSET + "cbd.bin";
        public static readonly string PATH_FILE_ASSET_CARD_GRADE = PATH_FOLDER_ASSET + "cgd.bin";
        public static readonly string PATH_FILE_ASSET_CARD = PATH_FOLDER_ASSET + "cdd.bin";
        public static readonly string PATH_FILE_ASSET_NEWS = PATH_FOLDER_ASSET + "nsd.bin";
        public static readonly string PATH_FILE_ASSET_ATTENDANCE = PATH_FOLDER_ASSET + "add.bin";
        public static readonly string PATH_FILE_ASSET_ATTENDANCE_CONSECUTIVE = PATH_FOLDER_ASSET + "acd.bin";
        public static readonly string PATH_FILE_ASSET_COMEBACK_ATTENDANCE = PATH_FOLDER_ASSET + "cad.bin";
        public static readonly string PATH_FILE_ASSET_MUSIC = PATH_FOLDER_ASSET + "msd.bin";
        public static readonly string PATH_FILE_ASSET_PROFILE = PATH_FOLDER_ASSET + "prd.bin";
        public static readonly string PATH_FILE_ASSET_UPDATE_NOTICE = PATH_FOLDER_ASSET + "und.bin";
        public static readonly string PATH_FILE_ASSET_ACHIEVEMENT = PATH_FOLDER_ASSET + "amd.bin";
        public static readonly string PATH_FILE_ASSET_USER_LEVEL = PATH_FOLDER_ASSET + "urd.bin";
        public static readonly string PATH_FILE_ASSET_NATION = PATH_FOLDER_ASSET + "nad.bin";
        public static readonly string PATH_FILE_ASSET_BACKGROUND = PATH_FOLDER_ASSET + "bgd.bin";
        public static readonly string PATH_FILE_ASSET_SCHEDULE = PATH_FOLDER_ASSET + "sdd.bin";
        public static readonly string PATH_FILE_ASSET_MISSION = PATH_FOLDER_ASSET + "mid.bin";
        public static readonly string PATH_FILE_ASSET_STATISTICS = PATH_FOLDER_ASSET + "std.bin";
        public static readonly string PATH_FILE_ASSET_MY_ROOM = PATH_FOLDER_ASSET + "mrd.bin";
        public static readonly string PATH_FILE_ASSET_CARD_BOOK_REWARD = PATH_FOLDER_ASSET + "cbr.bin";
        public static readonly string PATH_FILE_ASSET_HELP = PATH_FOLDER_ASSET + "hlp.bin";
        public static readonly string PATH_FILE_ASSET_LEAGUE_WEEKLY_INFO = PATH_FOLDER_ASSET + "lwi.bin";
        public static readonly string PATH_FILE_ASSET_NPC = PATH_FOLDER_ASSET + "npc.bin";
        public static readonly string PATH_FILE_ASSET_LEAGUE_WEEKLY_REWARD = PATH_FOLDER_ASSET + "lwr.bin";
        public static readonly string PATH_FILE_ASSET_DIAMOND_STORE = PATH_FOLDER_ASSET + "dis.bin";
        public static readonly string PATH_FILE_ASSET_DIAMOND_STORE_EVENT = PATH_FOLDER_ASSET + "die.bin";
        public static readonly string PATH_FILE_ASSET_RHYTHMPOINT_STORE = PATH_FOLDER_ASSET + "rps.bin";
        public static readonly string PATH_FILE_ASSET_HEADPHONE_STORE = PATH_FOLDER_ASSET + "hps.bin";
        public static readonly string PATH_FILE_ASSET_CARD_STORE = PATH_FOLDER_ASSET + "cds.bin";
        public static readonly string PATH_FILE_ASSET_CARD_INVEN_EXPAND_STORE = PATH_FOLDER_ASSET + "ces.bin";
        public static readonly string PATH_FILE_ASSET_RECOMMEND_STORE = PATH_FOLDER_ASSET + "rcs.bin";
        public static readonly string PATH_FILE_ASSET_RUBY_STORE = PATH_FOLDER_ASSET + "rus.bin";
        public static readonly string PATH_FILE_ASSET_CONDITION_STORE = PATH_FOLDER_ASSET + "cos.bin";
        /// <summary>
        /// A full path, unlike the sound names below, ending in the same ".i.bytes" extension that
        /// ToImagePath appends.
        /// </summary>
        public static readonly string AUTO_SYNC = PATH_FOLDER_IMAGE + "sync/auto_sync.i.bytes";
        /// <summary>
        /// The BGM and sound constants are bare file names with no folder, ending in ".a.bytes",
        /// the extension ToSoundPath appends; they only point at a file once joined to a folder.
        /// </summary>
        public static readonly string BGM_MAIN = "sound_lobby_menu.a.bytes";
        public static readonly string BGM_RESULT = "result_menu_ingame.a.bytes";
        public static readonly string BGM_INVENTORY = "sound_inventory_menu.a.bytes";
        /// <summary>
        /// Same file as BGM_INVENTORY; the two names resolve to one file.
        /// </summary>
        public static readonly string BGM_SELECT_MUSIC = "sound_inventory_menu.a.bytes";
        public static readonly string BGM_CREDIT = "sound_credit.a.bytes";
        public static readonly string BGM_MY_ROOM = "sound_my_room.a.bytes";
        public static readonly string SOUND_RESULTSCORE2S = "resultscore2s.a.bytes";
        public static readonly string SOUND_RECIVEWIND = "recivewind.a.bytes";
        /// <summary>
        /// These four cache paths are plain static rather than readonly, so they can be reassigned
        /// at runtime.
        /// </summary>
        public static string STORE_CACHE_PATH = string.Format("{0}/ns.json", PATH_FOLDER_DATA);
        public static string INVENTORY_CACHE_PATH = string.Format("{0}/ni.json", PATH_FOLDER_DATA);
        public static string CARD_BOOK_CACHE_PATH = string.Format("{0}/nc.json", PATH_FOLDER_DATA);
        public static string NPC_CACHE_PATH = string.Format("{0}/np.json", PATH_FOLDER_DATA);
        public static readonly string SOUND_BUTTON_NORMAL = "button_normal.a.bytes";
        public static readonly string SOUND_BUTTON_SMALL = "button_small.a.bytes";
        public static readonly string SOUND_BUTTON_CANCEL = "button_cancel.a.bytes";
        public static readonly string SOUND_GIFT = "gift.a.bytes";
        public static readonly string SOUND_CARD_OPEN = "card_open.a.bytes";
        public static readonly string SOUND_BOX_OPEN = "box_open.a.bytes";
        public static readonly string SOUND_GET_A_CARD = "get_bcard.a.bytes";
        public static readonly string SOUND_GET_S_CARD = "cardpack_s_get.a.bytes";
        public static readonly string SOUND_GET_R_CARD = "cardpack_r_get.a.bytes";
        public static readonly string SOUND_CARD_SLIDE = "card_slide.a.bytes";
        public static readonly string SOUND_ALBUM_MUSICSELECT = "album_musicselect.a.bytes";
        public static readonly string SOUND_START_MUSICSELECT = "start_musicselect.a.bytes";
        public static readonly string SOUND_EQUIP_CARD_INVENTORY = "equip_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_1_CARD_INVENTORY = "powerup_1_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_2_CARD_INVENTORY = "powerup_2_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_3_CARD_INVENTORY = "powerup_3_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_4_CARD_INVENTORY = "powerup_4_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_5_CARD_INVENTORY = "powerup_5_card_inventory.a.bytes";
        public static readonly string SOUND_POWER_UP_G_CARD_INVENTORY = "powerup_g_card_inventory.a.bytes";
        public static readonly string SOUND_EVOLUTION_CARD_INVENTORY = "evolution_card_inventory.a.bytes";
        public static readonly string SOUND_LOCK_CARD_INVENTORY = "lock_card_inventory.a.bytes";
        public static readonly string SOUND_UNLOCK_CARD_INVENTORY = "unlock_card_inventory.a.bytes";
        public static readonly string SOUND_RAVE_1_INGAME = "rave_1_ingame.a.bytes";
        /// <summary>
        /// Rave levels 2 and 4 reuse the files of levels 1 and 3.
        /// </summary>
        public static readonly string SOUND_RAVE_2_INGAME = "rave_1_ingame.a.bytes";
        public static readonly string SOUND_RAVE_3_INGAME = "rave_3_ingame.a.bytes";
        public static readonly string SOUND_RAVE_4_INGAME = "rave_3_ingame.a.bytes";
        public static readonly string SOUND_MISS_INGAME = "miss_ingame.a.bytes";
        public static readonly string SOUND_STAR_INGAME = "star_ingame.a.bytes";
        public static readonly string SOUND_STAMP_INGAME = "stamp_ingame.a.bytes";
        public static readonly string SOUND_GAMEOVER_INGAME = "gameover_ingame.a.bytes";
        public static readonly string SOUND_TALK_MYROOM = "talk_myroom.a.bytes";
        public static readonly string SOUND_CHANGE_CARD = "change_card.a.bytes";
        public static readonly string SOUND_RESUME_BEEP = "resume_beep.a.bytes";
        /// <summary>
        /// SOUND_PAUSE points at the file named card_select.
        /// </summary>
        public static readonly string SOUND_PAUSE = "card_select.a.bytes";
        public static readonly string SOUND_LOADING_CHEER = "loading_cheer.a.bytes";
        public static readonly string SOUND_EQUIP_FAIL_CARD_INVENTORY = "equipfail_card_inventory.a.bytes";
        public static readonly string SOUND_SLIDE_SCROLL = "slide_scroll.a.bytes";
        public static readonly string SOUND_USER_LEVELUP = "userlevelup.a.bytes";
    }
}
