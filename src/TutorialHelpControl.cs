/*
 * Builds per-language lists of help image download paths and serves them while open. Open resets
 * the open state, creates a fresh map and fills the Lobby entry from locale codes starting at 300.
 * Each Data constructor walks those codes for Korean and for English, registers every path with
 * AssetControl and keeps the lists. FindFullImages returns a stored list only while open and only
 * for those two languages; anything else yields null.
 */
namespace Quaretra
{
    using Ext.Unity3D;
    using Ext.Unity3D.Cdn;
    using System.Collections.Generic;

    public class TutorialHelpControl
    {
        public enum STATE
        {
            Lobby,
        }

        public class Data
        {
            public Data(int localeCode, string folder) {
                KoreanPathList = Setup(localeCode, folder, Language.koKR);
                EnglishPathList = Setup(localeCode, folder, Language.enUS);
            }

            public List<WWWFile.DownloadPath> KoreanPathList { get; private set; }
            public List<WWWFile.DownloadPath> EnglishPathList { get; private set; }

            private List<WWWFile.DownloadPath> Setup(int localeCode, string folder, Language language) {
                List<WWWFile.DownloadPath> ret = new List<WWWFile.DownloadPath>();
                // Walks consecutive codes from localeCode and stops at the first one with no
                // string in this language. Example: if 300 and 301 have names and 302 is empty,
                // two paths are built and registered. If 300 is already empty, the list comes back
                // empty, not null.
                for (int index = 0; true; ++index) {
                    int code = localeCode + index;
                    string name = LocaleControl.GetString(code,language);
                    if( string.IsNullOrEmpty(name) ) {
                        break;
                    }
                    // The numeric code is passed in text form alongside the name, folder and
                    // language to form the path, and each path is queued with AssetControl before
                    // it is kept.
                    WWWFile.DownloadPath path = AssetPathControl.ToImagePath(name, folder, code.ToString(), language.ToString() );
                    AssetControl.AddDownloadPath(path);
                    ret.Add(path);
                }
                return ret;
            }
        }

        public static bool IsOpened { get; private set; }

        public static Dictionary<STATE,Data> FullImageMap { get; private set; }

        public static void Open() {
            // Close only clears the flag, so the map is rebuilt here and every Lobby path is
            // registered with AssetControl again on each Open.
            Close();
            IsOpened = true;
            FullImageMap = new Dictionary<STATE, Data>();
            int code = 300;
            FullImageMap.Add(STATE.Lobby, new Data(code, AssetPathControl.PATH_FOLDER_IMAGE_HELP_FULL));
        }

        public static void Close() {
            if( IsOpened ) {
                IsOpened = false;
            }
        }

        public static List<WWWFile.DownloadPath> FindFullImages(STATE state, Language language) {            
            Data data;
            // Returns null when closed, when the state has no entry, or when the language is
            // neither koKR nor enUS.
            if(IsOpened && FullImageMap.TryGetValue ( state, out data ) ) {
                switch ( language ) {
                    case Language.koKR: return data.KoreanPathList;
                    case Language.enUS: return data.EnglishPathList;
                }
            }
            return null;
        }
    }
}
