/*
 * Caches card balance rows from `Storage<short, CardBalanceData>`. These rows are per grade and
 * level: energy, scores, experience and prices. Lookups work by storage code, by grade and level,
 * or by grade and accumulated experience. The last two scan the whole map and return the first
 * match in dictionary enumeration order. All lookups return null while the cache is closed or when
 * nothing matches.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using System;
    using System.Collections.Generic;

    public static class CardBalanceDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            // Closing first lets a repeated `Open` rebuild the map from the current storage
            // contents.
            Close();
            IsOpened = true;
            Map = new Dictionary<short, Data>(Storage<short, CardBalanceData>.Count);
            LinkedListNode<KeyValuePair<short, CardBalanceData>> linkedListNodeNext = Storage<short, CardBalanceData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, CardBalanceData> keyValuePair = linkedListNodeNext.Value;
                linkedListNodeNext = linkedListNodeNext.Next;
                Data value = new Data(keyValuePair.Value);
                // `Dictionary.Add` throws on a duplicate key, so every storage key must be unique.
                Map.Add(keyValuePair.Key, value);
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
        /// A linear scan over every row. If two rows share a grade and level, which one is returned
        /// depends on dictionary enumeration order.
        /// </summary>
        public static Data GetData(CardGrade grade, int level)
        {
            if (IsOpened)
            {
                Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Data data = enumerator.Current.Value;
                    if (data.Grade == grade && data.Level == level)
                    {
                        return data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the level row of a grade whose experience band contains `accrueExp`. The band
        /// starts at `CardAccrueExp` inclusive and ends before `CardAccrueExp + CardExp`.
        /// </summary>
        public static Data GetDataWithAccrueExp(CardGrade grade, int accrueExp)
        {
            if (IsOpened)
            {
                Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Data data = enumerator.Current.Value;
                    if (data.Grade != grade)
                    {
                        continue;
                    }
                    if (data.CardAccrueExp <= accrueExp)
                    {
                        // A row with zero `CardExp` has no upper bound and matches any experience
                        // from its start onward.
                        if (data.CardExp == 0)
                        {
                            return data;
                        }
                        // For example, a row with accrued experience 100 and experience 50 matches
                        // 100 through 149. A value of 150 falls to the next row of the grade.
                        if (accrueExp < data.CardAccrueExp + data.CardExp)
                        {
                            return data;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A read-only view over one balance row. Every property reads straight from the model on
        /// each access.
        /// </summary>
        public class Data
        {
            private CardBalanceData data;

            public Data(CardBalanceData data)
            {
                this.data = data;
            }

            public CardGrade Grade
            {
                get
                {
                    return this.data.grade;
                }
            }

            public short Level
            {
                get
                {
                    return this.data.level;
                }
            }

            public short Energy
            {
                get
                {
                    return this.data.energy;
                }
            }

            public short Score
            {
                get
                {
                    return this.data.score;
                }
            }

            public short PrismScore
            {
                get
                {
                    return this.data.prismScore;
                }
            }

            public short SignPrismScore
            {
                get
                {
                    return this.data.signPrismScore;
                }
            }

            public int CardExp
            {
                get
                {
                    return this.data.cardExp;
                }
            }

            public int CardAccrueExp
            {
                get
                {
                    return this.data.cardAccrueExp;
                }
            }

            public int MaterialExp
            {
                get
                {
                    return this.data.materialExp;
                }
            }

            public int MaterialPrice
            {
                get
                {
                    return this.data.materialPrice;
                }
            }

            public int SellPrice
            {
                get
                {
                    return this.data.sellPrice;
                }
            }
        }
    }
}
