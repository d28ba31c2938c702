/*
 * Indexes consecutive-attendance rewards from Storage by short code. It exposes the rewards for
 * the current year and month, ordered by the number of consecutive days. Open resets state, fills
 * Map and builds DisplayList; UpdateDisplayList can be called again to refresh against the current
 * time. LastConsecutive reads the end of that sorted list. Each Data turns its icon fields into an
 * AttendanceProduct and keeps it only when valid.
 */
using System;
using Ext.Debugging;
using Ext.Unity3D;
using UnityEngine;
using System.Linq;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Asset;
using System.Collections.Generic;
using Quaretra.Network.Storage;

namespace Quaretra {
    public class AttendanceConsecutiveDataWrapper {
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
            Close();

            IsOpened = true;
            // DisplayList is not created here; UpdateDisplayList allocates it on its first run.
            Map = new Dictionary<short, Data>(Storage<short, AttendanceConsecutiveData>.Count);

            var it = Storage<short, AttendanceConsecutiveData>.First;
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

        public static Data GetData(short code) {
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

                var it = Map.GetEnumerator();
                while(it.MoveNext()) {
                    try {
                        var item = it.Current.Value;
                        // A row is shown only when both its year and its month equal those of the
                        // current time. A row for the same month of another year is left out.
                        if(
                            item.Years == now.Year &&
                            item.Months == now.Month
                        ) {
                            DisplayList.Add(item);
                        }
                    } catch(Exception e) {
                        // A failing item is logged and skipped, and the rest of the map is still
                        // scanned.
                        Debug.LogWarning(e);
                    }
                }

                // Ascending by Consecutive, which puts the longest streak last for
                // LastConsecutive.
                DisplayList.Sort(delegate (Data l, Data r) {
                    return l.Consecutive < r.Consecutive ? -1 : l.Consecutive > r.Consecutive ? 1 : 0;
                });
            }
        }

        public static int LastConsecutive {
            get {
                if(IsOpened) {
                    // With streaks 3, 7 and 14 listed, this returns 14. An empty list or a closed
                    // wrapper gives 0.
                    int count = DisplayList.Count;
                    if(count <= 0) {
                        return 0;
                    }

                    return DisplayList[count - 1].Consecutive;
                }

                return 0;
            }
        }

        public class Data {
            private AttendanceConsecutiveData data;

            public Data(AttendanceConsecutiveData data) {
                this.data = data;

                // Product stays null when the icon type, icon and quantity do not form a valid
                // AttendanceProduct, so callers must check it for null.
                Product = null;
                var attendanceProduct = new AttendanceProduct(data.iconType, data.icon, data.quantity);
                if(attendanceProduct.IsValid) {
                    Product = attendanceProduct;
                }
            }

            public short Code {
                get { return data.code; }
            }

            public short Years {
                get { return data.years; }
            }

            public short Months {
                get { return data.months; }
            }

            public short Consecutive {
                get { return data.consecutive; }
            }

            public Color32 IconTextColor {
                // The stored color value is converted on every read.
                get { return data.iconTextColor.ToColor32(); }
            }

            public AttendanceProduct Product {
                get; private set;
            }
        }
    }
}
