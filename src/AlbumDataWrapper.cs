/*
 * Loads album records from Storage into a Map keyed by short code. It also keeps a DisplayList of
 * the albums whose display term covers the current time, sorted by Index. Open resets state, fills
 * Map, then builds the list; Close clears everything so GetData returns null. Each Data registers
 * its small and large image paths with AssetControl when it is constructed. It builds those paths
 * on first use from the album's code and a size suffix.
 */
using System;
using Ext;
using Ext.Debugging;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Asset;
using System.Collections.Generic;
using Quaretra.Network.Storage;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra {
    public sealed class AlbumDataWrapper {
        public static bool IsOpened {
            get;
            private set;
        }

		public static Dictionary<short, Data> Map {
			get;
			private set;
		}

        public static List<Data> DisplayList {
            get;
            private set;
        }

		public static bool IsExistCard = false;

        public static void Open() {
            Close();

            IsOpened = true;
			// The map is pre-sized to the storage count. DisplayList is not made here;
			// UpdateDisplayList allocates it when it is null.
			Map = new Dictionary<short, Data>(Storage<short, AlbumData>.Count);

            var it = Storage<short, AlbumData>.First;
            while(it != null) {
                var pair = it.Value;
                it = it.Next;

                var entry = new Data(pair.Value);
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

		public static AlbumDataWrapper.Data GetData(short code) {
            Data data = null;
            // IsOpened is tested first so Map is never read after Close has set it to null.
            if(IsOpened && Map.TryGetValue(code, out data)) {
                return data;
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

				var it = Map.GetEnumerator();
                while(it.MoveNext()) {
                    try {
                        var item = it.Current.Value;
						// An album is kept only while now lies inside its DisplayTerm. An
						// exception from one item is logged and that item skipped, and the loop
						// goes on with the rest.
						if(item.IsDisplayed(now)) {
                            DisplayList.Add(item);
                        }
                    } catch(Exception e) {
						UnityEngine.Debug.LogWarning (e);
                    }
                }

                DisplayList.Sort(delegate (Data l, Data r) {
                    return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
                });
            }
        }

        public class Data: IComparable<Data> {
            private AlbumData data;
            private DownloadPath imageSmallPath;
            private DownloadPath imageLargePath;

            public Data(AlbumData data) {
                this.data = data;

                // Reading the properties here builds and caches both paths, so the download list
                // receives them as soon as the map is filled.
                AssetControl.AddDownloadPath(ImageSmallPath);
                AssetControl.AddDownloadPath(ImageLargePath);
            }

            public short Code {
                get { return data.code; }
            }

            public int Index {
                get { return data.index; }
            }

            public string CategoryName {
                get { return LocaleControl.GetString(data.categoryName); }
            }

            public string Name {
                get { return LocaleControl.GetString(data.localeName); }
            }

            public short MemberCount {
                get { return data.equipableSlot; }
            }

            public string AnalyticsData {
                get { return data.analyticsData; }
            }

            public DateTime ReleaseTime {
                get { return data.releaseAt.MsToDateTime(); }
            }

            public Term DisplayTerm {
                // Built anew from the record through ToTerm on every read, including each
                // IsDisplayed call.
                get { return data.ToTerm(5, -5); }
            }

            public DownloadPath ImageSmallPath {
                get {
                    if(imageSmallPath == null) {
                        // The code is turned into a string and combined with the album image
                        // folder and the "_s" suffix; the large image below uses "_l".
                        imageSmallPath = data.imageSmall.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ALBUM, Code + "", "_s");
                    }

                    return imageSmallPath;
                }
            }

            public DownloadPath ImageLargePath {
                get {
                    if(imageLargePath == null) {
                        imageLargePath = data.imageLarge.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ALBUM, Code + "", "_l");
                    }

                    return imageLargePath;
                }
            }

            public bool IsDisplayed(DateTime now) {
                return DisplayTerm.Contains(now);
            }

            public int CompareTo(Data other) {
                if(other == null) {
                    return 1;
                }

                // Both codes are shorts promoted to int, so the difference cannot overflow: code 3
                // against 10 gives -7, placing 3 first. A null other sorts before this one.
                return Code - other.Code;
            }
        }
    }
}
