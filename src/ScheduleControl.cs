/*
 * Holds the player's schedule missions fetched from the server, together with the daily reset time
 * that governs them. Each server response is parsed into a map keyed by ObjectId.
 * UpdateDisplayList then builds one ordered list with unfinished schedules first and completed
 * ones last, which the other methods and SelectMusicControl.IsDaily read. GetMission pushes
 * mission progress in, and each change to the new-mark flag is broadcast. The network helpers pass
 * 1000 on success, or the handler's code otherwise, and reopen the control from the returned list.
 */
using Ext;
using Ext.Collection;
using Ext.Event;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Command;
using static Quaretra.Network.Client;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Model.Protocol;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
    public static class ScheduleControl
    {
        #region CONSTANT

        /// <summary>
        /// Hour of day at which ExpiredTime falls; used by RefreshExpiredTime.
        /// </summary>
        public static int InitTime = 2;
        /// <summary>
        /// Diamonds that AddSchedule requires from UserControl and deducts after the server
        /// accepts.
        /// </summary>
        public static int OpenDiamondCost = 10;

        #endregion

        #region PROPERTY_STATIC

        private static bool isNewMark = false;

        public static bool IsOpened
        {
            get;
            private set;
        }

        /// <summary>
        /// Every assignment, even of an unchanged value, notifies listeners on the update-mark
        /// channel with the argument "Schedule".
        /// </summary>
        public static bool IsNewMark
        {
            get
            {
                return isNewMark;
            }
            set
            {
                isNewMark = value;

                BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "Schedule" });
            }
        }

        public static Dictionary<long, Schedule> Map
        {
            get;
            private set;
        }

        public static List<Schedule> DisplayList
        {
            get;
            private set;
        }

        public static List<Schedule> CompleteList
        {
            get;
            private set;
        }

        public static DateTime ExpiredTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Persisted across sessions in PlayerPrefs as a Unix millisecond string under a fixed key.
        /// When nothing is stored, the getter converts the default "-1". CheckNewMark compares this
        /// value with ExpiredTime.
        /// </summary>
        public static DateTime LastExpiredTime
        {
            get
            {
                return PlayerPrefs.GetString("eaicvknafag", "-1").MsStringToDateTime();
            }
            set
            {
                PlayerPrefs.SetString("eaicvknafag", value.DateTimeToUnixTimeMsString());
            }
        }

        #endregion

        #region METHOD_STATIC

        /// <summary>
        /// Replaces all schedules with the parsed response, which must be a JArray; a duplicate
        /// ObjectId makes Dictionary.Add throw. ExpiredTime is recomputed before the list is
        /// rebuilt.
        /// </summary>
        public static void Open(object responseResult)
        {
            Close();

            IsOpened = true;

            Map = new Dictionary<long, Schedule>(32);

            JArray array = (JArray)responseResult;
            for (JToken t = array.First; null != t; t = t.Next)
            {
                Schedule schedule = new Schedule(t);
                Map.Add(schedule.ObjectId, schedule);
            }

            RefreshExpiredTime();
            UpdateDisplayList();
        }

        /// <summary>
        /// Clears Map and DisplayList. CompleteList keeps its last contents until the next
        /// UpdateDisplayList clears it.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                Map = null;
                DisplayList = null;
            }
        }

        // 만료 시간 갱신 함수
        public static void RefreshExpiredTime()
        {
            DateTime current = TimeControl.CurrentTime;
            // Picks the next occurrence of InitTime o'clock. With InitTime 2, a current time of
            // 14:30 or exactly 02:00 moves to tomorrow at 02:00, while 01:15 gives today at 02:00.
            if (current.Hour >= InitTime)
            {
                current = current.AddDays(1);
            }
            ScheduleControl.ExpiredTime = new DateTime(current.Year, current.Month, current.Day, InitTime, 0, 0);
        }

        // 리스트 갱신 함수
        public static void UpdateDisplayList()
        {
            // Does nothing while the control is closed, leaving any earlier lists as they were.
            if (IsOpened)
            {
                if (null == DisplayList)
                {
                    DisplayList = new List<Schedule>();
                }
                if (null == CompleteList)
                {
                    CompleteList = new List<Schedule>();
                }

                DisplayList.Clear();
                CompleteList.Clear();

                // Fill with veiwList
                var iter = Map.GetEnumerator();
                while (iter.MoveNext())
                {
                    Schedule schedule = null;

                    try
                    {
                        schedule = iter.Current.Value;

                        // Each schedule lands in one of the two lists. A schedule that throws here
                        // is logged and left out of both.
                        if (ScheduleStatus.COMPLETE != schedule.Status)   //미션이 완료되지 않은 경우
                        {
                            DisplayList.Add(schedule);
                        }
                        else
                        {
                            CompleteList.Add(schedule);   //미션 완료된 경우
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
                DisplayList.Sort((Schedule l, Schedule r) => { return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0; });
                CompleteList.Sort((Schedule l, Schedule r) => { return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0; });
                // Both parts are sorted by Index before joining, so DisplayList holds every
                // schedule, non-COMPLETE ones first and each part in Index order. For example,
                // indexes 3 (complete), 1 and 2 give 1, 2, 3.
                DisplayList.AddRange(CompleteList);
            }
        }

        // 마크 체크 함수
        public static void CheckNewMark()
        {
            // Needs DisplayList to be built, i.e. Open must have run. Any schedule waiting for its
            // reward sets the mark and stops the check. Otherwise the mark shows only when the
            // reset time differs from the one stored in LastExpiredTime.
            for (int i = 0; i < DisplayList.Count; ++i)
            {
                Schedule schedule = DisplayList[i];
                if (schedule.Status == ScheduleStatus.BEFORE_REWARD)
                {
                    IsNewMark = true;
                    return;
                }
            }

            if (ScheduleControl.ExpiredTime != ScheduleControl.LastExpiredTime)
            {
                IsNewMark = true;
            }
            else
            {
                IsNewMark = false;
            }
        }

        // 주어진 타입의 미션 증가하는 함수
        public static void GetMission(MissionType type, Func<MissionDataWrapper.Data, int> listener)
        {
            // Only PROGRESS schedules whose mission type equals type are advanced. Each is
            // advanced by the amount the listener computes from that schedule's mission data, and
            // the listener is called once per match.
            if (IsOpened)
            {
                for (int i = 0; i < ScheduleControl.DisplayList.Count; ++i)
                {
                    Schedule schedule = ScheduleControl.DisplayList[i];
                    if (null == schedule)
                    {
                        continue;
                    }

                    if (schedule.Status != ScheduleStatus.PROGRESS)
                    {
                        continue;
                    }

                    MissionDataWrapper.Data data = schedule.MissionData;
                    if (null == data)
                    {
                        continue;
                    }

                    if (data.Type == type)
                    {
                        schedule.IncreaseValue(listener(data));
                    }
                }

                // Runs after every pass, whether or not anything matched, so the mark reflects the
                // updated schedules.
                ScheduleControl.CheckNewMark();
            }
        }

        // 스케줄 정보 받아오는 함수
        public static void GetSchedule(Action<int> callback)
        {
            // On success, the whole control is reopened from the response before the callback
            // receives 1000.
            ScheduleCommand.getScheduleData((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    ScheduleControl.Open(handle.response.result);

                    if (null != callback)
                    {
                        callback(1000);
                    }
                }
                else if (null != callback)
                {
                    callback(handle.code);
                }
            });
        }

        // 스케줄 생성 함수
        public static void AddSchedule(Schedule schedule, Action<int> callback)
        {
            // Checked locally first: with too few diamonds, the callback gets -6001 and no request
            // is sent.
            if (UserControl.Diamond < OpenDiamondCost)
            {
                if (null != callback)
                {
                    callback(-6001);
                }

                return;
            }

            ScheduleCommand.addScheduleOpen((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    int diamond = OpenDiamondCost;

                    // The cost is deducted and tracked only after the server accepts; then the
                    // response replaces the schedule list.
                    UserControl.DecreaseDiamond(diamond);   //다이아몬드 개수 감소
                    TrackingControl.TrackEvent("01_economy", "05_useDiamond", "Normal", "Schedule", "Quantity", diamond, "Schedule", diamond, null, 0L);
                    ScheduleControl.Open(handle.response.result);

                    if (null != callback)
                    {
                        callback(1000);
                    }
                }
                else if (null != callback)
                {
                    callback(handle.code);
                }
            }, schedule.ObjectId);
        }

        // 스케줄 보상 받기 함수
        public static void GetReward(Schedule schedule, Action<int> callback)
        {
            // On a successful response, the rewarded cards are first registered in the card book.
            // The schedule is completed and the rewards recorded only if that step returns 1000.
            ScheduleCommand.getScheduleReward((NetworkHandler handle, List<RecentProvide> list) =>
            {
                if (handle.isSucceed)
                {
                    // 카드도감 정상 적으로 오픈 되었는지 체크 하여 미션 최신화
                    CardBookControl.Regist(list, (int responseCode) =>
                    {
                        // 보상 미션 완료
                        if (1000 == responseCode)
                        {
                            // Status is set locally rather than fetched again, and rebuilding the
                            // list moves this schedule to the completed tail.
                            schedule.Status = ScheduleStatus.COMPLETE;//완료로 표시
                            ScheduleControl.UpdateDisplayList();

                            // Clear empties earlier results, so ProvideControl holds only this
                            // reward, under the "all" tag. Nothing is recorded if ProvideControl
                            // is not open, because Clear does not open it.
                            ProvideControl.Clear();
                            ProvideControl.AddRewards(list);
                            MissionControl.ScheduleComplete(1);
                            TrackingBusinessControl.SendProvideList(list, "Normal", "Schedule", "Schedule");
                        }

                        // Responce
                        if (null != callback)
                        {
                            // Receives the card book's response code, whether or not the rewards
                            // were applied.
                            callback(responseCode);
                        }
                    });
                }
                else if (null != callback)
                {
                    callback(handle.code);
                }
            }, schedule.ObjectId);
        }

        private static void CardBookRegist(List<RecentProvide> list, Action<int> callback)
        {
        }

        #endregion
    }
}
