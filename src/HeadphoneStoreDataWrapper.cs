/*
 * Wraps the headphone store table and keeps a sorted list of the entries whose display term covers
 * the current time. Open rebuilds the code-keyed map from storage, where each Data constructor
 * registers its product image for the current language, and then calls UpdateDisplayList.
 * UpdateDisplayList can be called again later to refilter against a newer time. It reuses the same
 * list instance, so holders of DisplayList see the change. Close drops both collections, and
 * GetData then returns null.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network.Storage;
using Quaretra.Network.Model.Asset;
using static Ext.Unity3D.Cdn.WWWFile;
using Ext;
using Ext.Debugging;

namespace Quaretra
{
    public class HeadphoneStoreDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }
        public static List<Data> DisplayList { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            Map = new Dictionary<short, Data>(Storage<short, HeadphoneStoreData>.Count);
            var node = Storage<short, HeadphoneStoreData>.First;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;

                var data = new Data(kv.Value);
                Map.Add(kv.Key, data);
            }

            // The display list is built only after every entry is in the map, because it
            // enumerates the map.
            UpdateDisplayList();
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;

                Map = null;
                DisplayList = null;
            }
        }

        public static Data GetData(short code)
        {
            if (IsOpened)
            {
                Data data = null;
                if (Map.TryGetValue(code, out data))
                    return data;
            }
            return null;
        }

        public static void UpdateDisplayList()
        {
            if (IsOpened)
            {
                // The list is kept and cleared rather than replaced, so references already handed
                // out stay current.
                if (null == DisplayList)
                    DisplayList = new List<Data>();

                DisplayList.Clear();

                var now = TimeControl.CurrentTime;
                {
                    var kv = Map.GetEnumerator();
                    while (kv.MoveNext())
                    {
                        // Each entry is checked in its own try block, so one failing record is
                        // logged and skipped while the rest still get listed.
                        try
                        {
                            var data = kv.Current.Value;
                            if (data.IsDisplayed(now))
                                DisplayList.Add(data);
                        }
                        catch (Exception e)
                        {
                            DebugX.LogWarning(e);
                        }
                    }
                }

                // Dictionary order is not defined, so the sort by Index sets the shown order.
                // List.Sort is not stable, so entries with equal Index may come out in any order.
                DisplayList.Sort((l,r) => 
                    {
                        return l.Index < r.Index ? -1
                            : l.Index > r.Index ? +1
                            : 0;
                    });
            }
        }

        public class Data
        {
            HeadphoneStoreData data;

            DownloadPath productImagePathKR;
            DownloadPath productImagePathUS;

            public Data(HeadphoneStoreData data)
            {
                this.data = data;

                // Reading ProductImagePath here builds and caches the path for the language in
                // effect at construction. A path for the other language is built on its first read
                // after a switch and is not registered here.
                AssetControl.AddDownloadPath(ProductImagePath);
            }

            public short Code
            {
                get { return data.code; }
            }

            public Term DisplayTerm
            {
                get { return TimeExtension.ToTerm(data, 5, -5); }
            }

            public int Index
            {
                get { return data.index; }
            }

            public int Quantity
            {
                get { return data.quantity; }
            }

            public int BonusQuantity
            {
                 get { return data.bonusQuantity; }   
            }

            public int Price
            {
                get { return data.price; }
            }

            public short TagIcon
            {
                get { return data.tagIcon; }
            }

            public short EffectIndex
            {
                get { return data.effect; }
            }

            public string EventCode
            {
                get { return data.eventCode; }
            }

            public string AnalyticsData
            {
                get { return data.analyticsData; }   
            }

            public DownloadPath ProductImagePath
            {
                get 
                {
                    // When the built-in language is koKR, the KR image and the _kr suffix are
                    // used; any other language uses the US image and the _us suffix.
                    if(Language.koKR == LocaleControl.LanguageBuiltInType)
                        {
                        if(null == productImagePathKR)
                            productImagePathKR = AssetPathControl.ToImagePath(data.productImageKR, AssetPathControl.PATH_FOLDER_IMAGE_STORE_HEADPHONE, Code.ToString(), "_kr");

                        return productImagePathKR;
                        }
                    else
                        {
                        if(null == productImagePathUS)
                            productImagePathUS = AssetPathControl.ToImagePath(data.productImageUS, AssetPathControl.PATH_FOLDER_IMAGE_STORE_HEADPHONE, Code.ToString(), "_us");

                        return productImagePathUS;
                        }
                }
            }

            /// <summary>
            /// True when the given time falls inside DisplayTerm, which TimeExtension.ToTerm
            /// derives from the record with offsets 5 and -5.
            /// </summary>
            public bool IsDisplayed(DateTime now)
            {
                return DisplayTerm.Contains(now);
            }
        }
    }
}
