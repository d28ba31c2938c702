/*
 * Builds an in-memory cache of attendance reward rows from `Storage<short, AttendanceData>` and
 * derives a sorted list of the entries for the current month. `Open` fills `Map`, keyed by the
 * storage key, and then calls `UpdateDisplayList`, which filters `Map` by the year and month of
 * `TimeControl.CurrentTime`. Each `Data` collects up to five reward slots as `AttendanceProduct`
 * items. It also picks a header icon, path and quantity, either from the package settings or from
 * the first valid product. `Close` drops the map and the list, and `GetData` returns null until
 * `Open` runs again.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using Ext;
    using Ext.Unity3D;
    using static Ext.Unity3D.Cdn.WWWFile;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AttendanceDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static List<Data> DisplayList { get; private set; }

        public static void Open()
        {
            // Closing first means a second `Open` discards the old map and display list and
            // rebuilds both from the current storage contents.
            Close();
            IsOpened = true;
            // Sizing the dictionary to the storage count up front avoids rehashing while it is
            // filled.
            Map = new Dictionary<short, Data>(Storage<short, AttendanceData>.Count);
            LinkedListNode<KeyValuePair<short, AttendanceData>> linkedListNodeNext = Storage<short, AttendanceData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, AttendanceData> keyValuePair = linkedListNodeNext.Value;
                // The cursor moves to the next node before the `Data` is built, so the loop ends
                // after the last node whatever the constructor does.
                linkedListNodeNext = linkedListNodeNext.Next;
                Data value = new Data(keyValuePair.Value);
                // `Dictionary.Add` throws on a duplicate key, so every storage key must be unique.
                Map.Add(keyValuePair.Key, value);
            }
            // The display list depends on a filled `Map`, so it is rebuilt only after every row is
            // wrapped.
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

        public static Data GetData(short day)
        {
            // Yields null both when the cache is closed and when no row has this key, so callers
            // cannot tell the two cases apart.
            Data result;
            if (IsOpened)
            {
                Data data;
                if (Map.TryGetValue(day, out data))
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
        /// Refills `DisplayList` in place, reusing the same list instance after the first call,
        /// with the entries whose `Years` and `Months` match the current time, ordered by `Days`.
        /// </summary>
        public static void UpdateDisplayList()
        {
            if (DisplayList == null)
            {
                DisplayList = new List<Data>();
            }
            DisplayList.Clear();
            // The time is read once, so every entry is compared against the same month even if the
            // clock moves during the loop.
            DateTime currentTime = TimeControl.CurrentTime;
            Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // An exception from one entry is logged as a warning and skipped, so the rest of
                // the list is still built.
                try
                {
                    Data data = enumerator.Current.Value;
                    if (data.Years == currentTime.Year && data.Months == currentTime.Month)
                    {
                        DisplayList.Add(data);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
            // Ascending by `Days`: for days 3 and 7 the comparer returns -1, for 7 and 3 it
            // returns 1, and for equal days it returns 0.
            DisplayList.Sort(delegate(Data l, Data r)
            {
                return (l.Days >= r.Days) ? ((l.Days <= r.Days) ? 0 : 1) : -1;
            });
        }

        /// <summary>
        /// Wraps one attendance row: the reward slots that pass `IsValid`, plus a single header
        /// icon, path and quantity for display.
        /// </summary>
        public class Data
        {
            private AttendanceData data;

            private DownloadPath packageIconPath;

            public Data(AttendanceData data)
            {
                this.data = data;
                Products = new List<AttendanceProduct>();
                // Each of the five slots goes through `AddItem`. A missing locale name is passed
                // as `long.MinValue`, and slots whose product is not valid are dropped, so
                // `Products` can hold zero to five items.
                this.AddItem(this.data.iconType1, this.data.icon1, this.data.quantity1, (this.data.localeName1 == null) ? long.MinValue : this.data.localeName1.Value);
                this.AddItem(this.data.iconType2, this.data.icon2, this.data.quantity2, (this.data.localeName2 == null) ? long.MinValue : this.data.localeName2.Value);
                this.AddItem(this.data.iconType3, this.data.icon3, this.data.quantity3, (this.data.localeName3 == null) ? long.MinValue : this.data.localeName3.Value);
                this.AddItem(this.data.iconType4, this.data.icon4, this.data.quantity4, (this.data.localeName4 == null) ? long.MinValue : this.data.localeName4.Value);
                this.AddItem(this.data.iconType5, this.data.icon5, this.data.quantity5, (this.data.localeName5 == null) ? long.MinValue : this.data.localeName5.Value);
                // The quantity stays 0 for the Package, Birthday and Anniversary headers, because
                // only `SetHeader` assigns it.
                this.PackageQuantity = 0;
                if (data.packageIcon != null)
                {
                    // The raw package value is cast to `IconType`. Three kinds map to a fixed icon
                    // code, and for `Birthday` the row's own birthday value is used.
                    this.PackageIconType = (IconType) data.packageIcon.Value;
                    switch (this.PackageIconType)
                    {
                        case IconType.Package:
                            this.PackageIcon = AttendanceControl.PackageBoxCode;
                            break;
                        case IconType.Birthday:
                            this.PackageIcon = this.Birthday;
                            break;
                        case IconType.Anniversary:
                            this.PackageIcon = AttendanceControl.AnniversaryCode;
                            break;
                        default:
                            // For any other package kind the header is copied from the first
                            // product. This also replaces `PackageIconType` with that product's
                            // type and `PackageIconPath` with its path.
                            this.SetHeader(this.Products[0]);
                            break;
                    }
                    // The chosen icon code is looked up as an extra resource. Only an entry
                    // flagged as an icon replaces `PackageIconPath`, so in the default branch the
                    // product's path stays when the lookup fails.
                    ExtraResourceDataWrapper.Data data2 = ExtraResourceDataWrapper.GetData(this.PackageIcon);
                    if (data2 != null && data2.IsIcon)
                    {
                        this.PackageIconPath = data2.DownloadPath;
                    }
                }
                else if (this.Products.Count > 0)
                {
                    // With no package icon the header comes from the first valid product. With no
                    // products at all, the header fields keep their defaults.
                    this.SetHeader(this.Products[0]);
                }
            }

            public short Code
            {
                get
                {
                    return this.data.code;
                }
            }

            public short Years
            {
                get
                {
                    return this.data.years;
                }
            }

            public short Months
            {
                get
                {
                    return this.data.months;
                }
            }

            public short Days
            {
                get
                {
                    return this.data.days;
                }
            }

            public string IconText
            {
                get
                {
                    // Empty when the row has no text code; otherwise the text is resolved through
                    // `LocaleControl` on each read.
                    return (this.data.iconText == null) ? string.Empty : LocaleControl.GetString(this.data.iconText.Value);
                }
            }

            public Color32 IconTextColor
            {
                get
                {
                    return UnityExtension.ToColor32(this.data.iconTextColor);
                }
            }

            public short Birthday
            {
                get
                {
                    return this.data.birthday.Value;
                }
            }

            public bool IsPackage
            {
                get
                {
                    // True whenever the row has any package value, including kinds that fall
                    // through to the first-product header.
                    return this.data.packageIcon != null;
                }
            }

            public IconType PackageIconType { get; private set; }

            public short PackageIcon { get; private set; }

            public int PackageQuantity { get; private set; }

            public DownloadPath PackageIconPath { get; private set; }

            public List<AttendanceProduct> Products { get; private set; }

            public AttendanceProduct ProductFirst
            {
                get
                {
                    // Requires at least one valid product, because the `List` indexer throws on an
                    // empty list.
                    return this.Products[0];
                }
            }

            public string popupMessage
            {
                get
                {
                    return (this.data.popupMsg == null) ? string.Empty : LocaleControl.GetString(this.data.popupMsg.Value);
                }
            }

            private void AddItem(IconType? iconType, short? icon, int? quantity, long localeName)
            {
                // Invalid slots are filtered out here, which is why `Products` indexes may not
                // line up with slot numbers 1 to 5.
                AttendanceProduct attendanceProduct = new AttendanceProduct(iconType, icon, quantity, localeName);
                if (attendanceProduct.IsValid)
                {
                    this.Products.Add(attendanceProduct);
                }
            }

            private void SetHeader(AttendanceProduct item)
            {
                if (item != null)
                {
                    this.PackageIconType = item.IconType;
                    this.PackageIcon = item.Icon;
                    // `Quantity.Value` throws if the product has no quantity, so any product
                    // passed here must carry one.
                    this.PackageQuantity = item.Quantity.Value;
                    this.PackageIconPath = item.IconPath;
                }
            }
        }
    }
}
