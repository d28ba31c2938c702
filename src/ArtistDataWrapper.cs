/*
 * Loads artist records from Storage into a Map keyed by short code and keeps a DisplayList of
 * every artist sorted by Index. Open resets any earlier state, fills Map and then builds the list;
 * Close drops both, so GetData returns null afterwards. Each Data wraps one record. It turns the
 * record's locale keys into text and its millisecond birthday into a DateTime. It also builds
 * eleven image download paths and hands them to AssetControl as soon as it is constructed.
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
    public sealed class ArtistDataWrapper {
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

        public static void Open() {
            // Closing first means a repeated Open replaces the old map with one built from the
            // current Storage contents.
            Close();

            IsOpened = true;
			Map = new Dictionary<short, Data>();
            DisplayList = new List<Data>();

            var it = Storage<short, ArtistData>.First;
            while(it != null) {
                var pair = it.Value;
                it = it.Next;

                var entry = new Data(pair.Value);
                // Keys come from Storage, not from the record's Code. A key already present makes
                // Dictionary.Add throw.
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

        public static Data GetData(short code) {
            // Returns null when the wrapper is closed or the code has no entry.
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

                // The list is cleared rather than replaced, so a caller holding the list sees the
                // rebuilt contents.
                DisplayList.Clear();

				var it = Map.GetEnumerator();
                while(it.MoveNext()) {
                    try {
                        var item = it.Current.Value;
                        // No filter applies here: every artist in Map is listed, and a failing
                        // item is only logged.
                        DisplayList.Add(item);
                    } catch(Exception e) {
						UnityEngine.Debug.LogWarning (e);
                    }
                }

                // Ascending by Index, so indexes 4, 1, 9 end up as 1, 4, 9. Ties may come out in
                // either order.
                DisplayList.Sort(delegate (Data l, Data r) {
                    return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0;
                });
            }
        }

        public class Data {
            /// <summary>
            /// Source record. Every property reads through to it, so the values follow whatever the
            /// record holds.
            /// </summary>
            private ArtistData data;
            /// <summary>
            /// Each path field caches its property's first result and stays null until that
            /// property is read.
            /// </summary>
            private DownloadPath signImageSmallPath;
            private DownloadPath signImageLargePath;
            private DownloadPath emptyImagePath;
            private DownloadPath nameImagePath;
            private DownloadPath nameCardSignImagePath;
            private DownloadPath nameCardNameImagePath;
            private DownloadPath bestArtistImagePath;
            private DownloadPath tutorialArtistImagePath;
            private DownloadPath cardBookPhotoPath;
            private DownloadPath cardBookNamePath;
            private DownloadPath ingameArtistPath;

            public Data(ArtistData data) {
                this.data = data;

                // Reading each property both builds its cached path and registers it, so all
                // eleven paths are queued for download by the time Open finishes.
                AssetControl.AddDownloadPath(SignImageSmallPath);
                AssetControl.AddDownloadPath(SignImageLargePath);
                AssetControl.AddDownloadPath(EmptyImagePath);
                AssetControl.AddDownloadPath(NameImagePath);
                AssetControl.AddDownloadPath(NameCardSignImagePath);
                AssetControl.AddDownloadPath(NameCardNameImagePath);
                AssetControl.AddDownloadPath(BestArtistImagePath);
                AssetControl.AddDownloadPath(TutorialArtistImagePath);
                AssetControl.AddDownloadPath(CardBookPhotoPath);
                AssetControl.AddDownloadPath(CardBookNamePath);
                AssetControl.AddDownloadPath(IngameArtistPath);
            }

            public short Code {
                get { return data.code; }
            }

            public int Index {
                get { return data.index; }
            }

            public string Name {
                // Name, RealName and BloodType are locale keys resolved through LocaleControl on
                // every read, so they follow the locale at the time of the read.
                get { return LocaleControl.GetString(data.localeName); }
            }

            public string RealName {
                get { return LocaleControl.GetString(data.realName); }
            }

            public DateTime Birthday {
                // The record holds milliseconds, which are converted on each read.
                get { return data.birthday.MsToDateTime(); }
            }

            public string BloodType {
                get { return LocaleControl.GetString(data.bloodType); }
            }

            public int Height {
                // Height and Weight are returned as stored, with no unit conversion.
                get { return data.height; }
            }

            public int Weight {
                get { return data.weight; }
            }

            public string AnalyticsData {
                get { return data.analyticsData; }
            }

            public DownloadPath SignImageSmallPath {
                get {
                    if(signImageSmallPath == null) {
                        // The sign images share one folder and differ only by suffix: "_s" for
                        // small and "_l" for large, each placed after the code as a string.
                        signImageSmallPath = data.signImageSmall.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_SIGN, Code + "", "_s");
                    }

                    return signImageSmallPath;
                }
            }

            public DownloadPath SignImageLargePath {
                get {
                    if(signImageLargePath == null) {
                        signImageLargePath = data.signImageLarge.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_SIGN, Code + "", "_l");
                    }

                    return signImageLargePath;
                }
            }

            public DownloadPath EmptyImagePath {
                get {
                    if(emptyImagePath == null) {
                        // The remaining images take no suffix. Each has its own folder, so the
                        // code alone names the file within it.
                        emptyImagePath = data.emptyImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_EMPTY, Code + "");
                    }

                    return emptyImagePath;
                }
            }

            public DownloadPath NameImagePath {
                get {
                    if(nameImagePath == null) {
                        nameImagePath = data.nameImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_NAME, Code + "");
                    }

                    return nameImagePath;
                }
            }

            public DownloadPath NameCardSignImagePath {
                get {
                    if(nameCardSignImagePath == null) {
                        // Name-card images read their own record fields, nameCardSignImage and
                        // nameCardNameImage, not the plain sign and name images.
                        nameCardSignImagePath = data.nameCardSignImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_SIGN_CARDNAME, Code + "");
                    }

                    return nameCardSignImagePath;
                }
            }

            public DownloadPath NameCardNameImagePath {
                get {
                    if(nameCardNameImagePath == null) {
                        nameCardNameImagePath = data.nameCardNameImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_NAME_CARDNAME, Code + "");
                    }

                    return nameCardNameImagePath;
                }
            }

            public DownloadPath BestArtistImagePath {
                get {
                    if(bestArtistImagePath == null) {
                        bestArtistImagePath = data.bestArtistImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_BEST_ARTIST, Code + "");
                    }

                    return bestArtistImagePath;
                }
            }

            public DownloadPath TutorialArtistImagePath {
                get {
                    if(tutorialArtistImagePath == null) {
                        tutorialArtistImagePath = data.tutorialArtistImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_TUTORIAL, Code + "");
                    }

                    return tutorialArtistImagePath;
                }
            }

            public DownloadPath CardBookPhotoPath {
                get {
                    if(cardBookPhotoPath == null) {
                        // The card book photo comes from the record's cardAlbumArtistImage field;
                        // the name image below comes from cardAlbumNameImage.
                        cardBookPhotoPath = data.cardAlbumArtistImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_CARD_BOOK_PHOTO, Code + "");
                    }

                    return cardBookPhotoPath;
                }
            }

            public DownloadPath CardBookNamePath {
                get {
                    if(cardBookNamePath == null) {
                        cardBookNamePath = data.cardAlbumNameImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_CARD_BOOK_NAME, Code + "");
                    }

                    return cardBookNamePath;
                }
            }

            public DownloadPath IngameArtistPath {
                get {
                    if(ingameArtistPath == null) {
                        // Like the other paths, this one is built once and reused on later reads.
                        ingameArtistPath = data.ingameArtistImage.ToImagePath(AssetPathControl.PATH_FOLDER_IMAGE_ARTIST_INGAME, Code + "");
                    }

                    return ingameArtistPath;
                }
            }
        }
    }
}
