/*
 * Wraps the weekly league reward table and groups the rewards that are currently running by league
 * class. Open rebuilds the code-keyed map, adds each entry whose event term holds at DateTime.Now
 * to a per-class list, and collects the distinct icon paths of those entries into ProductPathList.
 * Each Data parses its item JSON and resolves up to three icons through ExtraResourceDataWrapper,
 * so that wrapper has to be opened first. GetData and GetClassList return null while closed.
 */
using System.Collections.Generic;
using Quaretra.Network.Storage;
using Quaretra.Network.Model.Asset;
using static Ext.Unity3D.Cdn.WWWFile;
using Ext;
using Newtonsoft.Json;
using System;

namespace Quaretra
{
    public sealed class LeagueWeeklyRewardDataWrapper
    {
        /// <summary>
        /// One reward entry of the item JSON, read through the short keys p, q and b.
        /// </summary>
        private class RewardItemInfo
        {
            [JsonProperty("p")]
            public int id; 

            [JsonProperty("q")] // 수량
            public int quantity;

            [JsonProperty("b")] // 활성 비활성 
            public bool enable;
        }
        
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }
        public static Dictionary<short, List<Data>> MapClass { get; private set; }
        public static List<DownloadPath> ProductPathList { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            Map = new Dictionary<short, Data>(Storage<short, LeagueWeeklyRewardData>.Count);
            MapClass = new Dictionary<short, List<Data>>();

            ProductPathList = new List<DownloadPath>();

            var node = Storage<short, LeagueWeeklyRewardData>.First;
            // Uses the device's local clock, unlike the headphone store wrapper, which reads
            // TimeControl.CurrentTime.
            var now = DateTime.Now;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;

                var data = new Data(kv.Value);
                Map.Add(kv.Key, data);
                
                // Only running events enter MapClass and ProductPathList; every entry still goes
                // into Map.
                if (data.IsEvent(now))
                {
                    List<Data> list = null;
                    MapClass.TryGetValue(data.LeagueClass, out list);

                    if (null == list)
                    {
                        list = new List<Data>();
                        MapClass.Add(data.LeagueClass, list);
                    }

                    list.Add(data);

                    // List.Contains compares with the default equality of DownloadPath, so a path
                    // shared by several rewards is kept only once.
                    for (int i = 0; i < data.IconDownloadPaths.Length; ++i)
                    {
                        if (ProductPathList.Contains(data.IconDownloadPaths[i]))
                            continue;
                        
                        ProductPathList.Add(data.IconDownloadPaths[i]);
                    }
                }

            }
        }

        /// <summary>
        /// Only Map is cleared here. GetClassList checks IsOpened, so MapClass is not reached after
        /// Close.
        /// </summary>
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
            if (IsOpened)
            {
                Data data = null;
                if (Map.TryGetValue(code, out data))
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Lists keep storage order. A class with no running reward returns null rather than an
        /// empty list.
        /// </summary>
        public static List<Data> GetClassList(short leagueClass)
        {
            if (IsOpened)
            {
                List<Data> list = null;
                if (MapClass.TryGetValue(leagueClass, out list))
                    return list;
            }

            return null;
        }


        public class Data : IComparable<Data>
        {
            LeagueWeeklyRewardData data;
            RewardItemInfo[] rewardItems;

            
            public Data(LeagueWeeklyRewardData data)
            {
                this.data = data;

                string text = this.data.item;

                this.rewardItems = JsonConvert.DeserializeObject<RewardItemInfo[]>(text);
               
                // The three fixed slots match the three reward counts. A slot whose count is zero
                // or less keeps a null path.
                this.IconDownloadPaths = new DownloadPath[3];
                this.RewardCounts = new int[3];

                RewardCounts[0] = GetRewardCount(0);
                if (this.RewardCounts[0] > 0)
                {
                    // The icon code must be present in an opened ExtraResourceDataWrapper, because
                    // the result is dereferenced right away.
                    ExtraResourceDataWrapper.Data resource = ExtraResourceDataWrapper.GetData(this.data.icon1);
                    this.IconDownloadPaths[0] = resource.DownloadPath;
                }

                RewardCounts[1] = GetRewardCount(1);
                if (this.RewardCounts[1] > 0)
                {
                    ExtraResourceDataWrapper.Data resource = ExtraResourceDataWrapper.GetData(this.data.icon2);
                    this.IconDownloadPaths[1] = resource.DownloadPath;
                }

                RewardCounts[2] = GetRewardCount(2);
                if (this.RewardCounts[2] > 0)
                {
                    ExtraResourceDataWrapper.Data resource = ExtraResourceDataWrapper.GetData(this.data.icon3);
                    this.IconDownloadPaths[2] = resource.DownloadPath;
                }
            }

            #region Public Properties

            public short Code
            {
                get { return data.code; }
            }

            public short LeagueClass
            {
                get { return data.leagueClass; }
            }

            public int Grade
            {
                get { return data.grade; }
            }

            public Term DisplayTerm
            {
                get { return TimeExtension.ToTerm(data, 0, 0); }
            }

           

            #endregion

            #region Public Methods
            /// <summary>
            /// An entry with no start time is never an event, whatever its term.
            /// </summary>
            public bool IsEvent(DateTime now)
            {
                return data.timeStartAt.HasValue && DisplayTerm.Contains(now);
            }

            /// <summary>
            /// Indexes past the end return 0: with two items, GetQuantity(2) is 0.
            /// </summary>
            public int GetQuantity(int itemIndex)
            {
                if (itemIndex < this.rewardItems.Length)
                {
                    return rewardItems[itemIndex].quantity;
                }
                return 0;
            }

            public int ItemCount
            {
                get
                {
                    // Returns 0 when the item JSON deserialized to null.
                    return (null != rewardItems ? rewardItems.Length : 0);
                }
            }

            /// <summary>
            /// Slots 0, 1 and 2 map to rewardCount1 through rewardCount3; any other index gives 0.
            /// </summary>
            public int GetRewardCount(int itemIndex)
            {
                switch (itemIndex)
                {
                    case 0: return data.rewardCount1;
                    case 1: return data.rewardCount2;
                    case 2: return data.rewardCount3;
                }

                return 0;
            }

            public int[] RewardCounts { get; private set; }

            public DownloadPath[] IconDownloadPaths { get; private set; }

            #endregion

            /// <summary>
            /// A null other sorts first. The shorts are widened to int before subtracting, so the
            /// result cannot overflow: Code 5 against 3 gives 2, which places this entry after the
            /// other.
            /// </summary>
            public int CompareTo(Data other)
            {
                if (other == null)
                {
                    return 1;
                }

                return this.Code - other.Code;
            }
        }
    }
}
