/*
 * Holds two server-backed mission lists for the MyRoom screen: achievements, kept in a code-keyed
 * map plus a sorted display list, and advancements, kept in a sorted list. Each control is filled
 * by Open from a JSON array returned by its fetch command, and GetMission lets gameplay code add
 * progress for a mission type to every unfinished entry. Achievement rewards and advancement
 * claims follow the same sequence: the server call, card registration of the rewards, and then
 * local updates, reward queueing and tracking only if registration succeeds. A successful
 * advancement claim closes AdvancementControl, so its list must be fetched again before it is
 * read.
 */
using Ext.Async;
using Ext.Debugging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Quaretra
{
    public class AchievementControl
    {
        static bool isNewMark = false;

        public static bool IsOpened { get; private set; }

        public static bool IsNewMark
        {
            get { return isNewMark; }
            set
            {
                isNewMark = value;
                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "MyRoom", "Achievement" });
            }
        }

        /// <summary>
        /// Created on first use; orders entries by ascending Index and returns 0 for equal indices,
        /// whose relative order List.Sort does not preserve.
        /// </summary>
        static Comparison<Achievement> AchievementComparison;

        public static Dictionary<long, Achievement> Map { get; private set; }

        public static List<Achievement> DisplayList { get; private set; }

        public static List<Achievement> CompleteList { get; private set; }

        /// <summary>
        /// The result must be a JArray. Each element becomes an Achievement keyed by Code, and a
        /// repeated Code makes Dictionary.Add throw ArgumentException. The capacity of 32 is only
        /// the starting size.
        /// </summary>
        public static void Open(object responseResult)
        {
            Close();

            IsOpened = true;

            Map = new Dictionary<long, Achievement>(32);
            JArray responseArray = (JArray)responseResult;
            JToken cursor = responseArray.First;
            while (cursor != null)
            {
                Achievement info = new Achievement(cursor);
                Map.Add(info.Code, info);
                cursor = cursor.Next;
            }

            UpdateDisplayList();
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                Map = null;
                DisplayList = null;
                CompleteList = null;
            }
        }

        /// <summary>
        /// Rebuilds DisplayList as the unfinished entries sorted by Index followed by the completed
        /// ones sorted by Index; CompleteList keeps only the completed ones. Example: unfinished
        /// indices 3 and 1 plus completed index 2 give the order 1, 3, 2. An entry whose check
        /// throws is logged and left out of both lists. While closed, nothing changes.
        /// </summary>
        public static void UpdateDisplayList()
        {
            if (IsOpened)
            {
                if (DisplayList == null)
                {
                    DisplayList = new List<Achievement>();
                }
                if (CompleteList == null)
                {
                    CompleteList = new List<Achievement>();
                }
                DisplayList.Clear();
                CompleteList.Clear();
                foreach (var info in Map.Values)
                {
                    try
                    {
                        if (info.IsCompleted)
                        {
                            CompleteList.Add(info);
                        }
                        else
                        {
                            DisplayList.Add(info);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugX.LogWarning(e);
                    }
                }

                if (AchievementComparison == null)
                {
                    AchievementComparison = (Achievement l, Achievement r) =>
                    {
                        return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
                    };
                }
                DisplayList.Sort(AchievementComparison);
                CompleteList.Sort(AchievementComparison);

                DisplayList.AddRange(CompleteList);

            }

        }

        /// <summary>
        /// Sets the mark when any unfinished entry is in the IsReceive state, and clears it
        /// otherwise. DisplayList must already exist, so Open has to have run.
        /// </summary>
        public static void CheckNewMark()
        {
            int count = DisplayList.Count;
            for (int i = 0; i < count; ++i)
            {
                Achievement dat = DisplayList[i];
                if (dat == null)
                {
                    continue;
                }
                if (dat.IsCompleted)
                {
                    continue;
                }
                if (dat.IsReceive)
                {
                    IsNewMark = true;
                    return;
                }
            }
            IsNewMark = false;
        }

        /// <summary>
        /// The listener is called once for each unfinished entry whose mission type matches, and
        /// its return value is added through IncreaseValue. The list is not re-sorted, and the mark
        /// is refreshed afterwards.
        /// </summary>
        public static void GetMission(MissionType type, Func<MissionDataWrapper.Data, int> listener)
        {
            if (!IsOpened)
            {
                return;
            }

            int count = DisplayList.Count;
            for (int i = 0; i < count; ++i)
            {
                Achievement obj = DisplayList[i];
                if (obj == null || obj.IsCompleted)
                {
                    continue;
                }
                MissionDataWrapper.Data data = obj.MissionData;
                if (data == null)
                {
                    continue;
                }
                if (data.Type == type)
                {
                    obj.IncreaseValue(listener(data));
                }
            }
            CheckNewMark();
        }

        /// <summary>
        /// On success, Open replaces the whole map and both lists.
        /// </summary>
        public static void GetAchievements(Action<int> callback)
        {
            Network.Command.MyRoomCommand.getAchievements((Network.Client.NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    Open(handle.response.result);
                    if (callback != null)
                    {
                        callback(Constant.CODE_SUCCESS);
                    }
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            });
        }
        /// <summary>
        /// On success, the achievement is updated from the response result, which must be a JToken,
        /// and the lists are rebuilt, which can move it into the completed section at the end.
        /// </summary>
        public static void GetReward(Achievement achievement, Action<int> callback)
        {
            Network.Command.MyRoomCommand.rewardAchievement((Network.Client.NetworkHandler handle, List<Network.Model.Entity.RecentProvide> list) =>
            {
                if (handle.isSucceed)
                {
                    CardBookControl.Regist(
                        list,
                        (int responseCode) =>
                        {
                            if (responseCode == Constant.CODE_SUCCESS)
                            {
                                achievement.SetAchievement((JToken)handle.response.result);
                                UpdateDisplayList();
                                ProvideControl.Clear();
                                ProvideControl.AddRewards(list, "all");
                                TrackingBusinessControl.SendProvideList(list, "Normal", "Achievement", "Achievement");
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
            },
            achievement.Code);
        }
    }

    /// <summary>
    /// Holds advancement entries built against the user's level data at open time; unlike
    /// achievements it keeps no map and no new mark.
    /// </summary>
    public class AdvancementControl
    {
        public static bool IsOpened { get; private set; }

        public static List<Advancement> DisplayList { get; private set; }

        static Comparison<Advancement> AdvancementComparison;

        /// <summary>
        /// Each entry is built with the current UserControl.LevelData, so a later level change is
        /// not reflected until the list is reopened.
        /// </summary>
        public static void Open(object responseResult)
        {
            Close();

            IsOpened = true;

            DisplayList = new List<Advancement>();
            JArray responseArray = (JArray)responseResult;
            JToken cursor = responseArray.First;
            while (cursor != null)
            {
                Advancement info = new Advancement(cursor, UserControl.LevelData);
                DisplayList.Add(info);
                cursor = cursor.Next;
            }

            if (AdvancementComparison == null)
            {
                AdvancementComparison = (Advancement l, Advancement r) =>
                {
                    return l.Index < r.Index ? -1 : (l.Index > r.Index ? 1 : 0);
                };
            }
            DisplayList.Sort(AdvancementComparison);
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                DisplayList = null;
            }
        }

        /// <summary>
        /// Works like the achievement version but does not refresh any mark afterwards.
        /// </summary>
        public static void GetMission(MissionType type, Func<MissionDataWrapper.Data, int> listener)
        {
            if (!IsOpened)
            {
                return;
            }

            int count = DisplayList.Count;
            for (int i = 0; i < count; ++i)
            {
                Advancement obj = DisplayList[i];
                if (obj == null || obj.IsCompleted)
                {
                    continue;
                }
                MissionDataWrapper.Data data = obj.MissionData;
                if (data == null)
                {
                    continue;
                }
                if (data.Type == type)
                {
                    obj.IncreaseValue(listener(data));
                }
            }
        }

        /// <summary>
        /// With canAdvancement false, the callback runs at once without any request. Otherwise the
        /// loading indicator wraps the fetch, CanAdvancement becomes true only if the fetch
        /// succeeds, and the callback, which takes no code, runs either way.
        /// </summary>
        public static void CheckAdvancement(bool canAdvancement, Action callback)
        {
            if (canAdvancement)
            {
                LoadingIndicator.Active();
                GetAdvancement((int responseCode) =>
                {
                    LoadingIndicator.Complete();
                    if (responseCode == Constant.CODE_SUCCESS)
                    {
                        UserControl.CanAdvancement = true;
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
            else if (callback != null)
            {
                callback();
            }
        }

        public static void GetAdvancement(Action<int> callback)
        {
            Network.Command.AccountCommand.getAdvancement((Network.Client.NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    Open(handle.response.result);
                    if (callback != null)
                    {
                        callback(Constant.CODE_SUCCESS);
                    }
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            });
        }

        /// <summary>
        /// On server success, the result code comes from card registration of the rewards.
        /// </summary>
        public static void Advancement(Action<int> callback)
        {
            Network.Command.AccountCommand.advancement((Network.Client.NetworkHandler handle, List<Network.Model.Entity.RecentProvide> list) =>
            {
                if (handle.isSucceed)
                {
                    CardBookRegist(list, callback);
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            });
        }

        /// <summary>
        /// The diamond deduction and economy tracking happen as soon as the server succeeds, before
        /// card registration, so they stay in place even if registration then fails.
        /// </summary>
        public static void ImmediatelyAdvancement(int price, Action<int> callback)
        {
            Network.Command.AccountCommand.immediatelyAdvancement((Network.Client.NetworkHandler handle, List<Network.Model.Entity.RecentProvide> list) =>
            {
                if (handle.isSucceed)
                {
                    UserControl.DecreaseDiamond(price);
                    TrackingControl.TrackEvent("01_economy", "05_useDiamond", "Normal", "LevelupMission",
                        "Quantity", price,
                        "LevelupMission", price,
                        null, 0L);
                    CardBookRegist(list, callback);
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            });
        }

        /// <summary>
        /// On successful registration, clears IsAnimation on every entry, resets CanAdvancement,
        /// queues and tracks the rewards, then closes the control. It reads DisplayList without a
        /// null check, so the control must be open.
        /// </summary>
        static void CardBookRegist(List<Network.Model.Entity.RecentProvide> list, Action<int> callback)
        {
            CardBookControl.Regist(
                list,
                (int responseCode) =>
                {
                    if (responseCode == Constant.CODE_SUCCESS)
                    {
                        int count = DisplayList.Count;
                        for (int i = 0; i < count; ++i)
                        {
                            Advancement dat = DisplayList[i];
                            if (dat == null)
                            {
                                continue;
                            }
                            dat.IsAnimation = false;
                        }
                        UserControl.CanAdvancement = false;
                        ProvideControl.Clear();
                        ProvideControl.AddRewards(list, "all");
                        TrackingBusinessControl.SendProvideList(list, "Normal", "LevelupMission", "LevelupMission");
                        Close();
                    }
                    if (callback != null)
                    {
                        callback(responseCode);
                    }
                });
        }
    }
}
