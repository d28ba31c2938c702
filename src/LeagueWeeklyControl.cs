/*
 * Holds the client-side state of the weekly league and builds the end-of-week reward result.
 * GetRank asks the server for the ranking and either opens the control or replaces the current
 * snapshot. GetReward asks for the reward payload and wraps it in a Reward whose callback runs
 * through NpcControl. LeagueWeeklyInfo and Reward shape their rows the same way: sort, renumber
 * from zero, pad to MaxCount, then pass them to NpcControl.SetupNpc. GetRankingChangeState and the
 * Reward constructor read the static League, so League must be set before either is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Ext;
using Ext.Collection.AntiGC;
using UnityEngine;

namespace Quaretra
{
  public class LeagueWeeklyControl
  {
    /// <summary>
    /// Fixed number of ranking slots that every list is padded to; it also bounds the degrade zone
    /// in GetRankingChangeState.
    /// </summary>
    public static int     MaxCount = 20;
    /// <summary>
    /// Only Open and Close change this flag; ClearLeague and UpdateLeague replace League without
    /// touching it.
    /// </summary>
    public static bool IsOpened { get; private set; }
    public static LeagueWeeklyInfo League { get; private set; }

    public class LeagueWeeklyInfo
    {
      public LeagueWeeklyClass LeagueClass { get; set; }
      public DateTime          EndTime     { get; private set; }
      public short             Degrade     { get; private set; }
      public short             Promote     { get; private set; }
      public string            ClassName   { get; private set; }
      public Color32           ClassColor  { get; private set; }

      public WeeklyRanking                MyRanking   { get; private set; }
      public FastArray<WeeklyRanking> RankingList { get; private set; }

      public LeagueWeeklyInfo(LeagueWeekly model)
      {
        LeagueClass = model.leagueClass;
        EndTime = model.endAt.MsToDateTime();

        // The enum is cast to int and then short to key the class table, so Promote, Degrade,
        // ClassName and ClassColor come from that table row, not from the server model.
        var leagueClass = LeagueWeeklyInfoDataWrapper.GetData((short)(int)model.leagueClass);
        Degrade = leagueClass.Degrade;
        Promote = leagueClass.Promote;
        ClassName = leagueClass.ClassName;
        ClassColor = leagueClass.ClassColor;

        // Null entries in the server array are skipped, so the remaining rows are compacted before
        // sorting.
        var tmp = new List<WeeklyRanking>();
        for(var i = 0; i < model.ranking.Length; ++i)
        {
          var raw = model.ranking[i];
          if(raw != null)
          {
            tmp.Add(new WeeklyRanking(raw));
          }
        }
        // After sorting, a row's list position becomes its zero-based Rank, so the first row after
        // Ranking.Compare gets Rank 0.
        tmp.Sort(Ranking.Compare);

        // Both arguments are MaxCount, and the loops below assign slots by index rather than
        // appending.
        RankingList = new FastArray<WeeklyRanking>(MaxCount, MaxCount);
        for(var i = 0; i < tmp.Count; ++i)
        {
          var index = i;
          // The player's own row is kept separately and refreshed from UserControl.Me.
          if(tmp[i].IsMe)
          {
            MyRanking = tmp[i];
            MyRanking.UpdateUser(UserControl.Me);
          }

          RankingList[index] = tmp[i];
          RankingList[index].Rank = index;
        }

        // Slots left empty get placeholder rows that carry only a rank; for example, 12 server
        // rows leave slots 12 to 19 as placeholders.
        for(var i = 0; i < MaxCount; ++i)
        {
          RankingList[i] = RankingList[i] ?? new WeeklyRanking(i);
        }

        // NPC setup gets the full padded array and this class's Promote count, with no completion
        // callback.
        NpcControl.SetupNpc(RankingList.ToArray(), MaxCount, NpcControl.TYPE.Weekly, Promote, null);
      }
    }

    /// <summary>
    /// Score is taken from the parsed record's TotalScore rather than read directly from the raw
    /// row.
    /// </summary>
    public class WeeklyRanking : Ranking
    {
      /// <summary>
      /// Placeholder row used to pad the list; only Rank is set.
      /// </summary>
      public WeeklyRanking(int rank) { Rank = rank; }

      public WeeklyRanking(LeagueWeeklyRanking raw) : base(raw)
      {
        UpdatedAt = new RankingTime(raw);

        Record = new RankingRecord(raw);
        Score = Record.TotalScore;
      }
    }

    /// <summary>
    /// Reward rows take their score straight from raw.totalScore and build no record.
    /// </summary>
    public class RewardRanking : Ranking
    {
      public RewardRanking(int rank) { Rank = rank; }

      public RewardRanking(LeagueWeeklyReward.Ranking raw) : base(raw)
      {
        UpdatedAt = new RankingTime(raw);
        Score = raw.totalScore;
      }
    }

    /// <summary>
    /// Wraps the reward payload; LeagueClass and UpdateClass read and write through the model, so
    /// the class before and after the week stays in the model.
    /// </summary>
    public class Reward
    {
      private LeagueWeeklyReward model;

      public List<RecentProvide>        ProvideList { get; private set; }

      public LeagueWeeklyClass          LeagueClass {
        get { return model.leagueClass; }
        set { model.leagueClass = value; }
      }

      public LeagueWeeklyClass          UpdateClass {
        get { return model.updateClass; }
        set { model.updateClass = value; }
      }

      public FastArray<RewardRanking> RankingList { get; private set; }
      public RewardRanking            MyRanking   { get; private set; }

      public Reward(LeagueWeeklyReward model, Action callback)
      {
        this.model = model;

        ProvideList = new List<RecentProvide>();
        // Null reward entries are dropped before the list is tracked in GetReward.
        for(var i = 0; i < model.reward.Count; ++i)
        {
          var raw = model.reward[i];
          if(raw != null)
          {
            ProvideList.Add(raw);
          }
        }

        var tmp = new List<RewardRanking>();
        for(var i = 0; i < model.ranking.Length; ++i)
        {
          var raw = model.ranking[i];
          if(raw != null)
          {
            tmp.Add(new RewardRanking(raw));
          }
        }
        tmp.Sort(Ranking.Compare);

        LeagueWeeklyInfoDataWrapper.Data league = LeagueWeeklyInfoDataWrapper.GetData((short)(int)model.updateClass);

        RankingList = new FastArray<RewardRanking>(MaxCount, MaxCount);
        for(var i = 0; i < tmp.Count; ++i)
        {
          var index = i;
          if(tmp[i].IsMe)
          {
            MyRanking = tmp[i];
          }

          RankingList[index] = tmp[i];
          RankingList[index].Rank = index;
        }

        for(var i = 0; i < MaxCount; ++i)
        {
          RankingList[i] = RankingList[i] ?? new RewardRanking(i);
        }

        // Promote comes from the current League, not from this reward's class, so League must not
        // be null here; the callback is handed to SetupNpc, which decides when GetReward's
        // follow-up runs.
        NpcControl.SetupNpc(RankingList.ToArray(), MaxCount, NpcControl.TYPE.Weekly, LeagueWeeklyControl.League.Promote, callback);
      }
    }

    public enum RankState
    {
      Up,
      Freeze,
      Down,
    }

    /// <summary>
    /// Close runs first, so any previous snapshot is dropped before the new one is built.
    /// </summary>
    public static void Open(LeagueWeekly ranking)
    {
      Close();
      IsOpened = true;
      League = new LeagueWeeklyInfo(ranking);
    }

    public static void Close()
    {
      if(IsOpened)
      {
        League = null;
        IsOpened = false;
      }
    }

    /// <summary>
    /// IsOpened stays true, and IsReward and GetRankingChangeState dereference League, so League
    /// must be rebuilt before they are called again.
    /// </summary>
    public static void ClearLeague()
    {
      League = null;
    }

    public static void UpdateLeague(LeagueWeekly ranking)
    {
      League = new LeagueWeeklyInfo(ranking);
    }

    /// <summary>
    /// True once the league end time has been reached, including exactly at EndTime.
    /// </summary>
    public static bool IsReward(DateTime now)
    {
      return League.EndTime <= now;
    }

    /// <summary>
    /// Example with Promote 3, Degrade 5 and MaxCount 20: ranks 0 to 2 give Up, 3 to 14 give Freeze
    /// and 15 to 19 give Down. Any row with Score 0 gives Down whatever its rank.
    /// </summary>
    public static RankState GetRankingChangeState(Ranking ranking)
    {
      var state = RankState.Freeze;
      if(ranking.Rank < LeagueWeeklyControl.League.Promote)
      {
        state = ranking.Score == 0 ? RankState.Down : RankState.Up;
      }
      else if(ranking.Rank < MaxCount - LeagueWeeklyControl.League.Degrade)
      {
        state = ranking.Score == 0 ? RankState.Down : RankState.Freeze;
      }
      else
      {
        state = ranking.Score == 0 ? RankState.Down : RankState.Down;
      }

      // A league with no degrade slots turns every Down into Freeze, zero-score rows included.
      if(state == RankState.Down && LeagueWeeklyControl.League.Degrade == 0)
      {
        state = RankState.Freeze;
      }

      return state;
    }

    /// <summary>
    /// On success the callback gets NetworkCode.Success cast to int; on failure it gets the
    /// server's handle.code.
    /// </summary>
    public static void GetRank(Action<int> callback)
    {
      LeagueWeeklyCommand.getRank((handle, leagueWeeklyRanking) =>
                                  {
                                    if(handle.isSucceed)
                                    {
                                      if(IsOpened)
                                      {
                                        UpdateLeague(leagueWeeklyRanking);
                                      }
                                      else
                                      {
                                        // NpcControl.Open runs before Open, whose LeagueWeeklyInfo
                                        // constructor calls NpcControl.SetupNpc.
                                        NpcControl.Open();
                                        Open(leagueWeeklyRanking);
                                      }

                                      if(callback != null)
                                      {
                                        callback((int)NetworkCode.Success);
                                      }
                                    }
                                    else
                                    {
                                      if(callback != null)
                                      {
                                        callback(handle.code);
                                      }
                                    }
                                  });
    }

    /// <summary>
    /// Only the failure path calls the callback directly; on success it runs inside the callback
    /// given to the Reward constructor.
    /// </summary>
    public static void GetReward(Action<int, Reward> callback)
    {
      LeagueWeeklyCommand.getWeeklyReward((handle, leagueReward) =>
                                          {
                                            if(handle.isSucceed)
                                            {
                                              // The variable is declared before construction so
                                              // the lambda below can refer to the finished Reward.
                                              Reward reward = null;
                                              reward = new Reward(leagueReward, () =>
                                                                                {
                                                                                  // Marks the weekly NPC building, then sends tracking
                                                                                  // for the provided items.
                                                                                  NpcControl.SetBuilding(NpcControl.TYPE.Weekly, true);

                                                                                  TrackingBusinessControl.SendProvideList(reward.ProvideList, "Normal", "LeagueWeekly", "LeagueWeekly");
                                                                                  // A league change is tracked only when the class
                                                                                  // after the week differs from the class before it.
                                                                                  if(reward != null && reward.LeagueClass != reward.UpdateClass)
                                                                                  {
                                                                                    TrackingBusinessControl.SendLeague(reward.UpdateClass);
                                                                                  }

                                                                                  if(callback != null)
                                                                                  {
                                                                                    callback((int)NetworkCode.Success, reward);
                                                                                  }
                                                                                });
                                            }
                                            else if(callback != null)
                                            {
                                              callback(handle.code, (Reward)null);
                                            }
                                          });
    }
  }
}
