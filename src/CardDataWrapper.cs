/*
 * Caches card definitions from `Storage<short, CardData>`. Each card is joined to its artist,
 * theme, two theme types and album through their own wrappers' `GetData`, at construction time.
 * `Open` fills `Map` and then copies every wrapped card into `CardList`. Each card's small and
 * large image paths are registered with `AssetControl` when it is wrapped. The `Preload*` methods
 * queue a card's images under a caller-supplied key in `PreloadControl`. Because the joins happen
 * only once, the related wrappers need to be loaded before `Open` for the references to be filled.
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

    public static class CardDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static List<Data> CardList { get; private set; }

        public static void Open()
        {
            // Closing first lets a repeated `Open` rebuild the map from the current storage
            // contents.
            Close();
            IsOpened = true;
            Map = new Dictionary<short, Data>();
            LinkedListNode<KeyValuePair<short, CardData>> linkedListNodeNext = Storage<short, CardData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, CardData> keyValuePair = linkedListNodeNext.Value;
                linkedListNodeNext = linkedListNodeNext.Next;
                Data value = new Data(keyValuePair.Value);
                // `Dictionary.Add` throws on a duplicate key, so every storage key must be unique.
                Map.Add(keyValuePair.Key, value);
            }
            UpdateCardList();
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
        /// A card counts as valid only if it is non-null and all five related records were found
        /// when it was wrapped. A card whose related codes had no entry at that time stays invalid
        /// until `Open` runs again.
        /// </summary>
        public static bool IsValid(Data data)
        {
            if (data == null)
            {
                return false;
            }
            if (data.ArtistData == null)
            {
                return false;
            }
            if (data.ThemeData == null)
            {
                return false;
            }
            if (data.ThemeTypeLargeData == null)
            {
                return false;
            }
            if (data.ThemeTypeSmallData == null)
            {
                return false;
            }
            if (data.AlbumData == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing while closed. Otherwise it reuses one list instance and refills it with
        /// every card in dictionary enumeration order, unsorted and unfiltered.
        /// </summary>
        public static void UpdateCardList()
        {
            if (IsOpened)
            {
                if (CardList == null)
                {
                    CardList = new List<Data>();
                }
                CardList.Clear();
                Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    try
                    {
                        Data data = enumerator.Current.Value;
                        CardList.Add(data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
            }
        }

        public class Data : IComparable<Data>
        {
            private CardData data;

            private DownloadPath smallImagePath;

            private DownloadPath largeImagePath;

            /// <summary>
            /// Each related record is resolved once here and cached, so a later reload of those
            /// wrappers does not update this card's references.
            /// </summary>
            public Data(CardData model)
            {
                this.data = model;
                this.ArtistData = ArtistDataWrapper.GetData(this.data.artist);
                this.ThemeData = ThemeDataWrapper.GetData(this.data.theme);
                this.ThemeTypeLargeData = ThemeTypeDataWrapper.GetData(this.data.themeTypeLarge);
                this.ThemeTypeSmallData = ThemeTypeDataWrapper.GetData(this.data.themeTypeSmall);
                this.AlbumData = AlbumDataWrapper.GetData(this.data.album);
                // Reading the path properties computes and caches both paths before they are
                // registered with `AssetControl`.
                AssetControl.AddDownloadPath(this.SmallImagePath);
                AssetControl.AddDownloadPath(this.LargeImagePath);
            }

            public short Code
            {
                get
                {
                    return this.data.code;
                }
            }

            public CardType Type
            {
                get
                {
                    return this.data.type;
                }
            }

            public short ArtistCode
            {
                get
                {
                    return this.data.artist;
                }
            }

            public short ThemeCode
            {
                get
                {
                    return this.data.theme;
                }
            }

            public short ThemeTypeLargeCode
            {
                get
                {
                    return this.data.themeTypeLarge;
                }
            }

            public short ThemeTypeSmallCode
            {
                get
                {
                    return this.data.themeTypeSmall;
                }
            }

            public short AlbumCode
            {
                get
                {
                    return this.data.album;
                }
            }

            public ArtistDataWrapper.Data ArtistData { get; private set; }

            public ThemeDataWrapper.Data ThemeData { get; private set; }

            public ThemeTypeDataWrapper.Data ThemeTypeLargeData { get; private set; }

            public ThemeTypeDataWrapper.Data ThemeTypeSmallData { get; private set; }

            public AlbumDataWrapper.Data AlbumData { get; private set; }

            public DownloadPath SmallImagePath
            {
                get
                {
                    if (this.smallImagePath == null)
                    {
                        // Built once per card from the small image name, the card folder, the code
                        // and the `_s` suffix, then reused.
                        this.smallImagePath = AssetPathControl.ToImagePath(this.data.cardImageSmall, AssetPathControl.PATH_FOLDER_IMAGE_CARD, this.Code.ToString(), "_s");
                    }
                    return this.smallImagePath;
                }
            }

            public DownloadPath LargeImagePath
            {
                get
                {
                    if (this.largeImagePath == null)
                    {
                        // Same as the small path, but from the large image name with the `_l`
                        // suffix.
                        this.largeImagePath = AssetPathControl.ToImagePath(this.data.cardImageLarge, AssetPathControl.PATH_FOLDER_IMAGE_CARD, this.Code.ToString(), "_l");
                    }
                    return this.largeImagePath;
                }
            }

            public Term DisplayTerm
            {
                get
                {
                    return this.data.ToTerm(5, -5);
                }
            }

            /// <summary>
            /// Queues the large card image and, if present, the grade-specific large theme type
            /// image, all under `key`. Prism cards also queue the artist's large sign image, which
            /// requires a non-null `ArtistData`.
            /// </summary>
            public void PreloadLarge(string key, CardGrade grade)
            {
                PreloadControl.AddDownloadPath(key, this.LargeImagePath);
                ThemeTypeDataWrapper.Data themeTypeLargeData = this.ThemeTypeLargeData;
                if (themeTypeLargeData != null)
                {
                    PreloadControl.AddDownloadPath(key, themeTypeLargeData.GetImagePath(grade));
                }
                if (this.Type == CardType.Prism)
                {
                    PreloadControl.AddDownloadPath(key, this.ArtistData.SignImageLargePath);
                }
            }

            /// <summary>
            /// The small-image counterpart of `PreloadLarge`. For Prism cards it also requires a
            /// non-null `ArtistData`.
            /// </summary>
            public void PreloadSmall(string key, CardGrade grade)
            {
                PreloadControl.AddDownloadPath(key, this.SmallImagePath);
                ThemeTypeDataWrapper.Data themeTypeSmallData = this.ThemeTypeSmallData;
                if (themeTypeSmallData != null)
                {
                    PreloadControl.AddDownloadPath(key, themeTypeSmallData.GetImagePath(grade));
                }
                if (this.Type == CardType.Prism)
                {
                    PreloadControl.AddDownloadPath(key, this.ArtistData.SignImageSmallPath);
                }
            }

            public int CompareTo(Data other)
            {
                if (other == null)
                {
                    return 1;
                }
                // Orders cards by ascending code, with null sorting first. The `short` codes are
                // subtracted as `int`s, so the result cannot overflow. For example, codes 5 and 12
                // give -7.
                return this.Code - other.Code;
            }
        }
    }
}
