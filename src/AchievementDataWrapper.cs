/*
 * Builds an in-memory index of achievement records from Storage and keeps a display list sorted by
 * Index. Each record is wrapped in a Data object and keyed by its storage key. Open must run
 * before GetData or the collections are used: it closes any earlier state, fills Map, then calls
 * UpdateDisplayList. Close drops both collections, after which GetData returns null. Each Data
 * links to its follow-up achievement through this class's lookup and to its mission record through
 * MissionDataWrapper.
 */
using System;
using Ext.Debugging;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Asset;
using System.Collections.Generic;
using Quaretra.Network.Storage;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra {
    public sealed class AchievementDataWrapper {
        public static bool IsOpened {
            get;
            private set;
        }

        public static Dictionary<long, Data> Map {
            get;
            private set;
        }

        public static List<Data> DisplayList {
            get;
            private set;
        }

        public static void Open() {
            // Resetting first lets Open be called again to rebuild everything from the current
            // Storage contents.
            Close();

            IsOpened = true;
            Map = new Dictionary<long, Data>();
            DisplayList = new List<Data>();

            var it = Storage<long, AchievementData>.First;
            while(it != null) {
                var pair = it.Value;
                // The cursor is advanced before the entry is built, and the loop stops once Next
                // yields null.
                it = it.Next;

                var entry = new Data(pair.Value);
                // Dictionary.Add throws on a key already present, so a repeated storage key ends
                // Open partway with IsOpened already true.
                Map.Add(pair.Key, entry);
            }

            UpdateDisplayList();
        }

        public static void Close() {
            if(IsOpened) {
                IsOpened = false;
                Map = null;
                DisplayList = null;
            }
        }

        public static Data GetData(long code) {
            // Returns null both when the wrapper is closed and when the code has no entry.
            if(IsOpened) {
                Data data = null;
                if(Map.TryGetValue(code, out data)) {
                    return data;
                }
            }

            return null;
        }

        public static void UpdateDisplayList() {
            if(IsOpened) {
                if(DisplayList == null) {
                    DisplayList = new List<Data>();
                }

                DisplayList.Clear();
                var now = TimeControl.CurrentTime;

                // Every entry in Map is listed here with no filter, so DisplayList holds the same
                // items as Map.
                var it = Map.GetEnumerator();
                while(it.MoveNext()) {
                    try {
                        var item = it.Current.Value;
                        DisplayList.Add(item);
                    } catch(Exception e) {
                        DebugX.LogWarning(e);
                    }
                }

                // Orders by Index ascending: Index 2 against 5 gives -1, so 2 comes first. Equal
                // indexes compare as 0 and may end in either order, since List.Sort is not stable.
                DisplayList.Sort(delegate (Data l, Data r) {
                    return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
                });
            }
        }

        public class Data: Product {
            private AchievementData data;
            private DownloadPath iconSmallPath;
            private DownloadPath iconLargePath;
            private AchievementDataWrapper.Data nextData;

            public Data(AchievementData data): base(data) {
                this.data = data;

                // This lookup runs while Open is still filling Map, so it returns null when the
                // linked achievement has not been added yet; NextData looks it up again then.
                NextData = AchievementDataWrapper.GetData(this.data.achievementLink);
                // Resolved once here and never retried, unlike NextData.
                MissionData = MissionDataWrapper.GetData(this.data.conditionCode);
            }

            public long Code {
                get { return data.code64; }
            }

            public short Index {
                get { return data.index; }
            }

            public AchievementDataWrapper.Data NextData {
                get {
                    // Only a non-null result is cached, so while the link is still unresolved
                    // every read repeats the lookup.
                    if(nextData == null) {
                        nextData = AchievementDataWrapper.GetData(this.data.achievementLink);
                    }
                    return nextData;
                }
                private set { nextData = value; }
            }

            public string Name {
                get { return LocaleControl.GetString(data.titleLocale); }
            }

            public string Description {
                get { return LocaleControl.GetString(data.descLocale); }
            }

            public short Type {
                get { return data.type; }
            }

            public MissionDataWrapper.Data MissionData {
                get; private set;
            }

            public long Value {
                get { return data.value; }
            }
        }
    }
}
