/*
 * Fills the empty slots of a weekly ranking array with generated NPC entries. SetupNpc first lets
 * InitNpc decide whether to draw a fresh set of distinct NPC codes with random nations and save it
 * to the cache file. It then finds the last slot held by a real user and hands over to SettingNpc,
 * which loads the cached list and walks the array in order. Each slot without a user becomes an
 * NPC whose score is drawn just below the previous entry's score. A PlayerPrefs flag per user and
 * type, together with the cache file's presence, controls regeneration, and IsOpened gates the
 * file tasks.
 */
using Quaretra;
using Quaretra.Network.Model.Entity;
using Ext;
using Ext.Async;
using Ext.Collection;
using Ext.Debugging;
using Ext.Unity3D;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Quaretra.Network.Command;
using static Quaretra.Network.Client;
using UnityEngine.UI;

namespace Quaretra
{
    public class NpcControl
    {
        /// <summary>
        /// Its lowercased name is part of the PlayerPrefs key for the building flag.
        /// </summary>
        public enum TYPE
        {
            Weekly,
        }
        /// <summary>
        /// 스코어 환산비
        /// </summary>
        private static float[] RatioList = new float[] { 1.2f, 1.1f, 1.0f, 0.9f, 0.8f };

        /// <summary>
        /// The save and load tasks are cancelled while this is false, so Open must be called before
        /// SetupNpc.
        /// </summary>
        public static bool IsOpened
        {
            get;
            private set;
        }

        public static void Open()
        {
            Close();
            IsOpened = true;
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
            }
        }

        /// <summary>
        /// The key joins npc_create, the user's ObjectId and the lowercased type, giving each
        /// account and type its own flag, as in npc_create_42_weekly.
        /// </summary>
        public static void SetBuilding(TYPE type, bool isBuilding)
        {
            PlayerPrefs.SetInt(string.Format("{0}_{1}_{2}", "npc_create", UserControl.ObjectId, type.ToString().ToLower()), isBuilding ? 1 : 0);
        }

        /// <summary>
        /// Defaults to 1 when never set, so the first run on an account regenerates the NPC list.
        /// </summary>
        private static bool GetBuilding(TYPE type)
        {
            return PlayerPrefs.GetInt(string.Format("{0}_{1}_{2}", "npc_create", UserControl.ObjectId, type.ToString().ToLower()), 1) == 1 ? true : false;
        }

        /// <summary>
        /// Both promote branches find lastRank the same way: the last non-null entry in array order
        /// whose User is set. CalcScore reads lastRank.Score for the first empty slot, so at least
        /// one real user must be present when any slot is empty. tempCard is passed on as null.
        /// </summary>
        public static void SetupNpc(Ranking[] ranking, int maxCount, TYPE type, short promote = 5, Action callback = null)
        {
            InitNpc(maxCount, type, () =>
            {
                Ranking lastRank = null;
                Card tempCard = null;
                if (0 < promote)
                {
                    //강등권
                    for (int i = 0; i < ranking.Length; i++)
                    {
                        if (ranking[i] != null)
                        {
                            if (ranking[i].User != null)
                            {
                                lastRank = ranking[i];
                            }
                        }
                    }
                }
                else
                {
                    //승급권
                    for (int i = 0; i < ranking.Length; i++)
                    {
                        if (ranking[i] != null)
                        {
                            if (ranking[i].User != null)
                            {
                                lastRank = ranking[i];
                            }
                        }
                    }
                }

                SettingNpc(ranking, lastRank, tempCard, type, promote, callback);
            });
        }

        private static void InitNpc(int maxCount, TYPE type, Action callback = null)
        {
            // Regenerates when the flag says so or the cache file is missing; otherwise it
            // continues at once with the existing cache.
            bool isBuilding = GetBuilding(type);
            //! 현재 캐쉬가 존재하지 않는다면 강제로 재생성
            if (!FileControl.Exists(AssetPathControl.NPC_CACHE_PATH))
            {
                isBuilding = true;
            }

            if (isBuilding)
            {
                // When NpcDataWrapper.Map is empty, nothing is saved and callback is never
                // invoked, so SettingNpc does not run.
                if (0 < NpcDataWrapper.Map.Count)
                {
                    int index = 0;
                    List<int> codeList = new List<int>();
                    List<NpcInfo> npcList = new List<NpcInfo>();
                    // Draws until maxCount distinct codes are accepted. Codes range from 0 to
                    // Map.Count - 1 and must be keys of the map, so maxCount must not exceed the
                    // number of such keys or the loop never ends.
                    while (index < maxCount)
                    {
                        short code = (short)UnityEngine.Random.Range(0, NpcDataWrapper.Map.Count);
                        // The nation is any value from 0 to NationDataWrapper.Map.Count - 1, with
                        // no check against the map's keys or for repeats.
                        short nation = (short)UnityEngine.Random.Range(0, NationDataWrapper.Map.Count);

                        if (NpcDataWrapper.Map.ContainsKey(code) && !codeList.Contains(code)) //중복된 코드가 없다면
                        {
                            NpcInfo model = new NpcInfo();
                            // index records the draw order, starting at 0.
                            model.index = index;
                            model.npcDataCode = code;
                            model.nation = nation;
                            npcList.Add(model);
                            codeList.Add(code);
                            index++;
                        }
                    }
                    // The caller's continuation goes to the save task's callback instead of
                    // running here.
                    SaveAsync(npcList, () =>
                    {
                        callback?.Invoke();
                    });
                    // Cleared as soon as the save is queued, before it finishes.
                    SetBuilding(type, false);
                }
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Queues FileControl.OnSaveTask for the cache path; its signal counts as cancelled
        /// whenever IsOpened is false.
        /// </summary>
        public static void SaveAsync(List<NpcInfo> npcList, Action callback = null)
        {
            CoroutineTaskManager.AddTask(
                        FileControl.OnSaveTask(new Ext.Async.CancellableSignal(
                            () => { return !IsOpened; },
                            null,
                            1),
                            AssetPathControl.NPC_CACHE_PATH,
                            npcList,
                            callback
                        )
                    );
        }

        /// <summary>
        /// Same pattern as SaveAsync. The loaded list goes to callback, and SettingNpc allows for
        /// it being null.
        /// </summary>
        public static void LoadAsync(Action<List<NpcInfo>> callback = null)
        {
            CoroutineTaskManager.AddTask(
                FileControl.OnLoadTask<List<NpcInfo>>(new Ext.Async.CancellableSignal(
                        () => { return !IsOpened; },
                        null,
                        1),
                        AssetPathControl.NPC_CACHE_PATH,
                        (list) =>
                        {
                            callback?.Invoke(list);
                        }
                    )
            );
        }

        /// <summary>
        /// npcIndex counts the slots filled so far and indexes the cached list, so the list needs
        /// at least as many entries as there are empty slots. Each filled slot becomes the new
        /// lastRank, so scores form a falling chain. Example: last user 1000, first NPC in 950 to
        /// 999, say 980, the next in 931 to 979.
        /// </summary>
        private static void SettingNpc(Ranking[] ranking, Ranking lastRank, Card tempCard, TYPE type, short promote = 5, Action callback = null)
        {
            int npcIndex = 0;
            LoadAsync((list) =>
            {
                // With no cached list, GetRank is fired and the callback runs once it answers;
                // no NPCs are filled in.
                if (list == null)
                {
                    LeagueWeeklyControl.GetRank(result =>
                    {
                        // Only SUCCESS is named and it does nothing extra; the callback runs for
                        // any result.
                        switch (result)
                        {
                            case ERROR.SUCCESS:
                                break;
                        }
                        callback?.Invoke();
                    });
                    return;
                }
                // Both branches fill the slots identically, in array order.
                if (0 < promote)
                {
                    //강등권
                    for (int i = 0; i < ranking.Length; i++)
                    {
                        if (ranking[i] != null)
                        {
                            if (ranking[i].User == null)
                            {
                                int score = CalcScore(lastRank, type, npcIndex, promote);

                                short npcDataCode = list[npcIndex].npcDataCode;
                                NpcDataWrapper.Data npcData = NpcDataWrapper.GetData(npcDataCode);

                                LeagueWeeklyRanking newUser = new LeagueWeeklyRanking(i);
                                // objectId -1 is used in place of a real user id.
                                newUser.objectId = -1;
                                newUser.nickname = npcData.Nickname;
                                newUser.profileCode = npcData.Profile;
                                newUser.nationCode = list[npcIndex].nation;
                                // The favourite card is drawn at random from the full card list.
                                newUser.favoriteCard = SetNpcCard(CardDataWrapper.CardList);
                                ranking[i].UpdateUser(newUser);
                                // The record holds a single RecordInfo with first value 0 and the
                                // drawn score, matching Score.
                                RecordInfo recordData = new RecordInfo(0, score);
                                List<RecordInfo> recordDataList = new List<RecordInfo>();
                                recordDataList.Add(recordData);
                                ranking[i].Record = new RankingRecord(recordDataList);
                                ranking[i].Score = score;
                                lastRank = ranking[i];
                                npcIndex++;
                            }
                        }
                    }
                }
                else
                {
                    //승급권
                    for (int i = 0; i < ranking.Length; i++)
                    {
                        if (ranking[i] != null)
                        {
                            if (ranking[i].User == null)
                            {
                                int score = CalcScore(lastRank, type, npcIndex, promote);

                                short npcDataCode = list[npcIndex].npcDataCode;
                                NpcDataWrapper.Data npcData = NpcDataWrapper.GetData(npcDataCode);

                                LeagueWeeklyRanking newUser = new LeagueWeeklyRanking(i);
                                newUser.objectId = -1;
                                newUser.nickname = npcData.Nickname;
                                newUser.profileCode = npcData.Profile;
                                newUser.nationCode = list[npcIndex].nation;
                                newUser.favoriteCard = SetNpcCard(CardDataWrapper.CardList);
                                ranking[i].UpdateUser(newUser);
                                RecordInfo recordData = new RecordInfo(0, score);
                                List<RecordInfo> recordDataList = new List<RecordInfo>();
                                recordDataList.Add(recordData);
                                ranking[i].Record = new RankingRecord(recordDataList);
                                ranking[i].Score = score;
                                lastRank = ranking[i];
                                npcIndex++;
                            }
                        }
                    }
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Draws from 95 percent of the reference score, truncated and clamped at 0, up to but not
        /// including the score; type and npcIndex do not change the result. Example: score 10 gives
        /// min 9 and max 10, so the result is 9, and score 0 gives 0.
        /// </summary>
        private static int CalcScore(Ranking ranking, TYPE type, int npcIndex, int promote = 5)
        {
            int min = 0;
            int max = int.MaxValue;
            if (0 < promote)
            {
                min = Mathf.Clamp((int)((float)ranking.Score * 0.95f), 0, int.MaxValue);
                max = ranking.Score;
            }
            else
            {
                min = Mathf.Clamp((int)((float)ranking.Score * 0.95f), 0, int.MaxValue);
                max = ranking.Score;
            }

            int result = UnityEngine.Random.Range(min, max);
            return result;
        }

        /// <summary>
        /// Picks a random card code from cardList, which must not be empty. The grade runs from the
        /// current league class's NpcCardMinGrade up to 4, since the int Random.Range excludes 5.
        /// The level runs from 1 to that grade's MaxLevel inclusive.
        /// </summary>
        private static CardEntity SetNpcCard(List<CardDataWrapper.Data> cardList)
        {
            CardEntity dummy = new CardEntity();
            short cardRandomIndex = (short)UnityEngine.Random.Range(0, cardList.Count);
            short cardCode = cardList[(int)cardRandomIndex].Code;
            short grade = (short)UnityEngine.Random.Range(LeagueWeeklyInfoDataWrapper.GetData((short)LeagueWeeklyControl.League.LeagueClass).NpcCardMinGrade, 5);
            short level = (short)UnityEngine.Random.Range(1, CardGradeDataWrapper.GetData(grade).MaxLevel + 1);
            dummy.card = cardCode;
            dummy.grade = (CardGrade)grade;
            dummy.level = level;
            return dummy;
        }

        /// <summary>
        /// One cached NPC slot holding draw order, NpcDataWrapper code and nation code; a list of
        /// these is what the cache file stores.
        /// </summary>
        public class NpcInfo
        {
            public int index;
            public short npcDataCode;
            public short nation;
        }
    }
}
