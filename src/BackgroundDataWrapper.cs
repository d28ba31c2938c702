/*
 * Caches background image rows from `Storage<short, BackgroundData>` and picks one of them at
 * random for display. `Open` wraps every row in `Data`, whose constructor registers its image path
 * with `AssetControl`, and then builds `DisplayList`. `GetImagePath` rebuilds `DisplayList` from
 * the rows whose display term contains `TimeControl.CurrentTime`, then returns one entry's image
 * path at random. Every lookup returns null while the cache is closed.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using Ext;
    using Ext.Debugging;
    using static Ext.Unity3D.Cdn.WWWFile;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class BackgroundDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static List<Data> DisplayList { get; private set; }

        public static void Open()
        {
            // Closing first lets `Open` be called again to rebuild the map from the current
            // storage contents.
            Close();
            IsOpened = true;
            Map = new Dictionary<short, Data>(Storage<short, BackgroundData>.Count);
            LinkedListNode<KeyValuePair<short, BackgroundData>> linkedListNodeNext = Storage<short, BackgroundData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, BackgroundData> keyValuePair = linkedListNodeNext.Value;
                linkedListNodeNext = linkedListNodeNext.Next;
                Data value = new Data(keyValuePair.Value);
                // `Dictionary.Add` throws on a duplicate key, so every storage key must be unique.
                Map.Add(keyValuePair.Key, value);
            }
            UpdateDisplayList();
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                Map = null;
            }
        }

        public static Data GetData(short code)
        {
            Data result;
            if (IsOpened)
            {
                Data data;
                if (Map.TryGetValue(code, out data))
                {
                    result = data;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Does nothing while closed. Otherwise it reuses one list instance and refills it with the
        /// rows whose term contains the current time, skipping and logging any row that throws.
        /// </summary>
        public static void UpdateDisplayList()
        {
            if (IsOpened)
            {
                if (DisplayList == null)
                {
                    DisplayList = new List<Data>();
                }
                DisplayList.Clear();
                DateTime currentTime = TimeControl.CurrentTime;
                Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    try
                    {
                        Data data = enumerator.Current.Value;
                        if (data.IsDisplayed(currentTime))
                        {
                            DisplayList.Add(data);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugX.LogWarning(e);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when closed or when no row is currently displayed. Because the list is
        /// refreshed on each call, the result tracks the current time.
        /// </summary>
        public static DownloadPath GetImagePath()
        {
            DownloadPath result;
            if (IsOpened)
            {
                UpdateDisplayList();
                if (DisplayList.Count == 0)
                {
                    return null;
                }
                // `UnityEngine.Random.Range` with int bounds excludes the maximum, so with 3
                // entries the index is 0, 1 or 2.
                int index = UnityEngine.Random.Range(0, DisplayList.Count);
                Data data = DisplayList[index];
                if (data != null)
                {
                    result = data.ImagePath;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        public class Data
        {
            private BackgroundData data;

            private DownloadPath imagePath;

            public Data(BackgroundData data)
            {
                this.data = data;
                // Reading `ImagePath` here computes and caches the path, and hands it to
                // `AssetControl` when the wrapper is built.
                AssetControl.AddDownloadPath(this.ImagePath);
            }

            public short Code
            {
                get
                {
                    return this.data.code;
                }
            }

            public Term DisplayTerm
            {
                get
                {
                    // A new `Term` is built from the row on every read, so `IsDisplayed` always
                    // uses the row's current values.
                    return this.data.ToTerm(5, -5);
                }
            }

            public DownloadPath ImagePath
            {
                get
                {
                    // The path is computed once and reused. The image folder and the code string
                    // are passed to `AssetPathControl.ToImagePath`, with no suffix.
                    if (this.imagePath == null)
                    {
                        this.imagePath = AssetPathControl.ToImagePath(this.data.image, AssetPathControl.PATH_FOLDER_IMAGE_BACK_GROUND, this.Code.ToString(), null);
                    }
                    return this.imagePath;
                }
            }

            public bool IsDisplayed(DateTime now)
            {
                return this.DisplayTerm.Contains(now);
            }
        }
    }
}
