/*
 * Caches card inventory expansion store items from `Storage<short, CardInvenExpandStoreData>`.
 * Unlike the other wrappers, the map is keyed by each item's current expansion count, so `GetData`
 * is asked for the offer that matches a given expansion count. Each `Data` exposes price, quantity
 * and analytics fields. It also resolves product images per language: Korean when `LocaleControl`
 * reports the KR built-in language, the US images otherwise. The current language's images are
 * registered with `AssetControl` when the item is wrapped.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using Ext;
    using static Ext.Unity3D.Cdn.WWWFile;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CardInvenExpandStoreDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<int, Data> Map { get; private set; }

        public static void Open()
        {
            // Closing first lets a repeated `Open` rebuild the map from the current storage
            // contents.
            Close();
            IsOpened = true;
            // The capacity comes from the storage count, while the keys are the expansion counts
            // rather than the storage codes.
            Map = new Dictionary<int, Data>(Storage<short, CardInvenExpandStoreData>.Count);
            LinkedListNode<KeyValuePair<short, CardInvenExpandStoreData>> linkedListNodeNext = Storage<short, CardInvenExpandStoreData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, CardInvenExpandStoreData> keyValuePair = linkedListNodeNext.Value;
                linkedListNodeNext = linkedListNodeNext.Next;
                Data value = new Data(keyValuePair.Value);
                // `Dictionary.Add` throws if two rows share the same current expansion count, so
                // each count must appear at most once.
                Map.Add(value.CurrentExpandCount, value);
            }
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                Map = null;
            }
        }

        /// <summary>
        /// Returns null when closed or when no item is defined for this expansion count.
        /// </summary>
        public static Data GetData(int count)
        {
            Data result;
            if (IsOpened)
            {
                Data data;
                if (Map.TryGetValue(count, out data))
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

        public class Data
        {
            private CardInvenExpandStoreData data;

            private DownloadPath productImagePathKR;

            private DownloadPath productImagePathUS;

            private DownloadPath productSmallImagePathKR;

            private DownloadPath productSmallImagePathUS;

            public Data(CardInvenExpandStoreData data)
            {
                this.data = data;
                // Only the images for the language active at construction are registered. The
                // other language's paths are built later, on first read.
                AssetControl.AddDownloadPath(this.ProductImagePath);
                AssetControl.AddDownloadPath(this.ProductSmallImagePath);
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
                    return this.data.ToTerm(5, -5);
                }
            }

            public int Index
            {
                get
                {
                    return this.data.index;
                }
            }

            public int Quantity
            {
                get
                {
                    return this.data.quantity;
                }
            }

            public int BonusQuantity
            {
                get
                {
                    return this.data.bonusQuantity;
                }
            }

            public int Price
            {
                get
                {
                    return this.data.price;
                }
            }

            public int CurrentExpandCount
            {
                get
                {
                    return this.data.currentExpandCount;
                }
            }

            public string EventCode
            {
                get
                {
                    return this.data.eventCode;
                }
            }

            public string AnalyticsData
            {
                get
                {
                    return this.data.analyticsData;
                }
            }

            public DownloadPath ProductImagePath
            {
                get
                {
                    // The Korean and US paths are cached in separate fields, so switching language
                    // between reads returns the matching path instead of a stale one. Each path is
                    // built from its own image name, the expansion store folder, the code and a
                    // `_kr_l` or `_us_l` suffix.
                    if (LocaleControl.LanguageBuiltInType == LanguageControl.BuiltInType.KR)
                    {
                        if (this.productImagePathKR == null)
                        {
                            this.productImagePathKR = AssetPathControl.ToImagePath(this.data.productImageKR, AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD_INVEN_EXPAND, this.Code.ToString(), "_kr_l");
                        }
                        return this.productImagePathKR;
                    }
                    if (this.productImagePathUS == null)
                    {
                        this.productImagePathUS = AssetPathControl.ToImagePath(this.data.productImageUS, AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD_INVEN_EXPAND, this.Code.ToString(), "_us_l");
                    }
                    return this.productImagePathUS;
                }
            }

            public DownloadPath ProductSmallImagePath
            {
                get
                {
                    // Same per-language caching as `ProductImagePath`, using the small image names
                    // and the `_kr_s` or `_us_s` suffix.
                    if (LocaleControl.LanguageBuiltInType == LanguageControl.BuiltInType.KR)
                    {
                        if (this.productSmallImagePathKR == null)
                        {
                            this.productSmallImagePathKR = AssetPathControl.ToImagePath(this.data.productSmallImageKR, AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD_INVEN_EXPAND, this.Code.ToString(), "_kr_s");
                        }
                        return this.productSmallImagePathKR;
                    }
                    if (this.productSmallImagePathUS == null)
                    {
                        this.productSmallImagePathUS = AssetPathControl.ToImagePath(this.data.productSmallImageUS, AssetPathControl.PATH_FOLDER_IMAGE_STORE_CARD_INVEN_EXPAND, this.Code.ToString(), "_us_s");
                    }
                    return this.productSmallImagePathUS;
                }
            }

            public bool IsDisplayed(DateTime now)
            {
                // A new `Term` is built on each call from the row, so the check always uses the
                // row's current values.
                return this.DisplayTerm.Contains(now);
            }
        }
    }
}
