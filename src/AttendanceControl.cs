/*
 * Keeps the client's attendance state in static members: an opened flag, a per-day item list built
 * from display data and the server's taken-reward flags, the consecutive count, and an optional
 * comeback attendance record. Open must run before GetAttendanceInfo or Find, because it creates
 * the list that the server callback clears and refills; Close drops the list, the comeback record
 * and the last open time. GetAttendanceInfo loads the status, rebuilds the items, and then starts
 * a comeback fetch without a callback. CheckAttendance sends the check and registers any new cards
 * from the rewards; only after that succeeds does it queue the rewards for display, mission
 * progress and tracking.
 */
using System;
using System.Collections.Generic;
using Ext;
using Quaretra.Network.Command;
using static Quaretra.Network.Client;
using Quaretra.Network.Model.Entity;

namespace Quaretra
{
    public class AttendanceControl
    {
        public static bool IsOpened { get; private set; }
        public static List<AttendanceItem> ItemList { get; private set; }
        public static short ConsecutiveCount { get; private set; }
        public static short PackageBoxCode = 206;
        public static short AnniversaryCode = 207;

        /// <summary>
        /// Read and overwritten by IsValid, and reset to DateNone by Close.
        /// </summary>
        public static DateTime LastOpenTime { get; set; }

        public static ComebackAttendanceItem ComebackItem { get; set; }
        public static DateTime ComebackLastOpenTime { get; set; }

        static DateTime openTime;

        /// <summary>
        /// Close runs first, so reopening discards the previous list and comeback record before a
        /// fresh empty list is created.
        /// </summary>
        public static void Open()
        {
            Close();

            IsOpened = true;

            ItemList = new List<AttendanceItem>();

            openTime = SystemExtension.DateNone;

        }

        /// <summary>
        /// Does nothing while closed; ConsecutiveCount and ComebackLastOpenTime are never reset
        /// here.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                ItemList = null;
                ComebackItem = null;
                LastOpenTime = SystemExtension.DateNone;
            }
        }

        /// <summary>
        /// Pairs one displayed day's data with whether its reward was already taken; IsTakeReward
        /// stays publicly settable after construction.
        /// </summary>
        public class AttendanceItem
        {
            public AttendanceItem(AttendanceDataWrapper.Data data, bool isTakeReward)
            {
                Data = data;
                IsTakeReward = isTakeReward;
            }

            public AttendanceDataWrapper.Data Data { get; private set; }

            public bool IsTakeReward { get; set; }
        }

        /// <summary>
        /// Looks up the comeback data by the status's comebackAttendanceID and flattens the seven
        /// isTakeReward flags into RewardList in order, so RewardList[0] is isTakeReward1 and
        /// RewardList[6] is isTakeReward7.
        /// </summary>
        public class ComebackAttendanceItem
        {
            public ComebackAttendanceItem(ComebackStatus status, List<RecentProvide> provideList)
            {
                this.status = status;
                this.Data = ComebackAttendanceDataWrapper.GetData(this.status.comebackAttendanceID);
                ProvideList = provideList;

                List<bool> rewardList = new List<bool>();
                rewardList.Add(this.status.isTakeReward1);
                rewardList.Add(this.status.isTakeReward2);
                rewardList.Add(this.status.isTakeReward3);
                rewardList.Add(this.status.isTakeReward4);
                rewardList.Add(this.status.isTakeReward5);
                rewardList.Add(this.status.isTakeReward6);
                rewardList.Add(this.status.isTakeReward7);

                this.RewardList = rewardList;
            }

            ComebackStatus status;
            public ComebackAttendanceDataWrapper.Data Data { get; private set; }
            /// <summary>
            /// Converted from status.endAt with MsToDateTime on every read, so it always reflects
            /// the stored status.
            /// </summary>
            public DateTime EndTime { get { return status.endAt.MsToDateTime(); } }
            public List<RecentProvide> ProvideList { get; private set; }
            public List<bool> RewardList { get; private set; }
            /// <summary>
            /// Returns null when there is no data or the product list is empty; otherwise it
            /// indexes directly, so index must lie in 0..Count-1 or the list throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public AttendanceProduct GetProduct(int index)
            {
                if (Data == null || Data.Products == null || Data.Products.Count <= 0)
                {
                    return null;
                }
                return Data.Products[index];
            }
        }

        /// <summary>
        /// day is 1-based: Find(1) returns ItemList[0], while Find(0), a day past the list's end,
        /// or any call while closed returns null. Because GetAttendanceInfo skips null display
        /// entries, day numbers count only the items that were actually built.
        /// </summary>
        public static AttendanceItem Find(int day)
        {
            if (IsOpened)
            {
                int index = day - 1;
                if (index >= 0 && index < ItemList.Count)
                {
                    return ItemList[index];
                }
            }
            return null;
        }

        public enum MONTH_TEXT
        {
            JAN = 1,
            FEB = 2,
            MAR = 3,
            APR = 4,
            MAY = 5,
            JUN = 6,
            JUL = 7,
            AUG = 8,
            SEP = 9,
            OCT = 10,
            NOV = 11,
            DEC = 12
        }
        /// <summary>
        /// Months outside 1..12 yield an empty string; any other value returns the name of the
        /// MonthType member with that number.
        /// </summary>
        public static string GetMonthText(int month)
        {
            if(month < 1 || month > 12)
            {
                return string.Empty;
            }
            return ((MonthType)month).ToString();
        }

        /// <summary>
        /// Returns true when now falls on a different calendar day than LastOpenTime, comparing
        /// year and day of year, and stores now either way. Example: last open on day 45 and now on
        /// day 45 of the next year gives true through the year check, while a second call with the
        /// same now gives false.
        /// </summary>
        public static bool IsValid(DateTime now)
        {
            bool monthChanged = !(now.Year == LastOpenTime.Year);
            bool dayChanged = !(now.DayOfYear == LastOpenTime.DayOfYear);
            LastOpenTime = now;
            return monthChanged || dayChanged;
        }

        /// <summary>
        /// The callback receives CODE_SUCCESS or CODE_FAIL; the handle's own error code is not
        /// passed on.
        /// </summary>
        public static void GetAttendanceInfo(Action<int> callback)
        {
            AttendanceCommand.getAttendanceInfo((handle, info) =>
            {
                if (handle.isSucceed)
                {
                    // Flags are read by DisplayList position i, so the array needs at least
                    // DisplayList.Count entries; a skipped null entry still uses up its slot,
                    // which keeps each flag aligned with its display index.
                    bool[] takeRewardArray = info.GetTakeRewardArray();
                    ConsecutiveCount = info.consecutiveCount;
                    // Needs Open to have run, since ItemList is null until then.
                    ItemList.Clear();
                    for (short i = 0; i < AttendanceDataWrapper.DisplayList.Count; ++i)
                    {
                        AttendanceDataWrapper.Data data = AttendanceDataWrapper.DisplayList[i];
                        if (data == null)
                        {
                            continue;
                        }
                        ItemList.Add(new AttendanceItem(data, takeRewardArray[i]));
                    }
                    // The comeback fetch is started without a callback and is not awaited, so
                    // ComebackItem can still be the old value when the caller's success callback
                    // runs.
                    ComebackAttendanceGetAndTake(null);

                    if (callback != null)
                    {
                        callback(Constant.CODE_SUCCESS);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(Constant.CODE_FAIL);
                    }
                }
            });
        }

        /// <summary>
        /// tag labels the ordinary rewards. The callback receives handle.code when the check fails,
        /// or else the card registration's result code.
        /// </summary>
        public static void CheckAttendance(Action<int> callback, string tag = "")
        {
            AttendanceCommand.checkAttendance((handle, list) =>
            {
                if (handle.isSucceed)
                {
                    // Registration happens before any reward is queued; if it fails, its code is
                    // passed through and ProvideControl is left untouched.
                    CardBookControl.Regist(
                        list,
                        (int responseCode) =>
                        {
                            if (responseCode == Constant.CODE_SUCCESS)
                            {
                                List<RecentProvide> recentProvides = new List<RecentProvide>();
                                List<RecentProvide> consecutiveRecentProvide = new List<RecentProvide>();
                                // Splits rewards by tag. Example: three provides with one tagged
                                // attendanceConsecutiveReward give two rewards added under the
                                // caller's tag and one under the consecutive label.
                                // ProvideControl.Clear drops any rewards queued earlier.
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].tag == "attendanceConsecutiveReward")
                                    {
                                        consecutiveRecentProvide.Add(list[i]);
                                    }
                                    else
                                    {
                                        recentProvides.Add(list[i]);
                                    }
                                }
                                ProvideControl.Clear();
                                ProvideControl.AddRewards(recentProvides, tag);
                                ProvideControl.AddRewards(consecutiveRecentProvide, "attendanceConsecutiveReward");
                                MissionControl.AttendanceConsecutive();
                                TrackingBusinessControl.SendProvideList(list, "Normal", "Daily", "Daily");
                            }

                            if (callback != null)
                            {
                                callback(responseCode);
                            }
                        });
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            });
        }

        /// <summary>
        /// When comeback attendance is off, or the loaded item has passed its EndTime, this returns
        /// without ever invoking the callback.
        /// </summary>
        public static void ComebackAttendanceGetAndTake(Action<int> callback)
        {
            if (AttendanceCommand.isComebackAttendance == false)
            {
                return;
            }

            // With no item loaded yet, the request always goes out; expiry can only be checked
            // against an item that already exists.
            if (ComebackItem != null && TimeControl.CurrentTime > ComebackItem.EndTime)
            {
                return;
            }

            AttendanceCommand.comebackAttendanceGetAndTake((handle, status, recent) =>
            {
                if (handle.isSucceed)
                {
                    // A successful response with a null status clears any earlier comeback record.
                    ComebackItem = status != null ? new ComebackAttendanceItem(status, recent) : null;

                    if (callback != null)
                    {
                        callback(Constant.CODE_SUCCESS);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(Constant.CODE_FAIL);
                    }
                }
            });
        }
    }
}
