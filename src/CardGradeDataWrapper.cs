/*
 * Caches card grade rows from `Storage<short, CardGradeData>`, keyed by storage code. Grades are
 * looked up by code or by `CardGrade` value. `IsContain` finds the grade whose value range holds a
 * number. `CheckRare` uses a grade's `RareRate` to decide at random whether a grade moves one step
 * to another grade. `GetData` returns null while the cache is closed or when the code is missing.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using Ext.Unity3D;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class CardGradeDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            // Closing first lets a repeated `Open` rebuild the map from the current storage
            // contents.
            Close();
            IsOpened = true;
            Map = new Dictionary<short, Data>(Storage<short, CardGradeData>.Count);
            LinkedListNode<KeyValuePair<short, CardGradeData>> linkedListNodeNext = Storage<short, CardGradeData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, CardGradeData> keyValuePair = linkedListNodeNext.Value;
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

        public static Data GetData(CardGrade grade)
        {
            // The enum is cast to its numeric value, so a lookup succeeds only if the row's
            // storage key equals that value.
            return GetData((short)grade);
        }

        /// <summary>
        /// Returns the first row in enumeration order whose range holds the value. The lower bound
        /// is excluded and the upper bound included: with min 1.0 and max 2.0, 1.0 does not match
        /// but 2.0 does.
        /// </summary>
        public static Data IsContain(double gradeValue)
        {
            Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Data data = enumerator.Current.Value;
                if (data.MinGradeValue < gradeValue && gradeValue <= data.MaxGradeValue)
                {
                    return data;
                }
            }
            return null;
        }

        public static CardGrade CheckRare(CardGrade grade)
        {
            Data data = GetData(grade);
            if (data != null)
            {
                // The roll from `UnityExtension.Random(100)` is compared with `RareRate`, so a
                // higher rate makes the change more likely.
                int num = UnityExtension.Random(100);
                if (num < data.RareRate)
                {
                    // When the roll passes, B becomes C, A becomes B, S becomes A and R becomes S.
                    // Any other grade, a failed roll or a grade with no row returns the input
                    // unchanged.
                    switch (grade)
                    {
                        case CardGrade.B:
                            return CardGrade.C;
                        case CardGrade.A:
                            return CardGrade.B;
                        case CardGrade.S:
                            return CardGrade.A;
                        case CardGrade.R:
                            return CardGrade.S;
                    }
                }
            }
            return grade;
        }

        public class Data
        {
            private CardGradeData data;

            public Data(CardGradeData data)
            {
                this.data = data;
            }

            public short Code
            {
                get
                {
                    return this.data.code;
                }
            }

            public double GradeValue
            {
                get
                {
                    return this.data.gradeValue;
                }
            }

            public double MinGradeValue
            {
                get
                {
                    return this.data.minGradeValue;
                }
            }

            public double MaxGradeValue
            {
                get
                {
                    return this.data.maxGradeValue;
                }
            }

            public short MaxLevel
            {
                get
                {
                    return this.data.maxLevel;
                }
            }

            public int UpgradePrice
            {
                get
                {
                    return this.data.upgradePrice;
                }
            }

            public short RareRate
            {
                get
                {
                    return this.data.rareRate;
                }
            }

            public int NormalHeart
            {
                get
                {
                    // The heart values are read from the model's AP fields: normal, prism and
                    // sign.
                    return this.data.normalAP;
                }
            }

            public int PrismHeart
            {
                get
                {
                    return this.data.prizmAP;
                }
            }

            public int SignatureHeart
            {
                get
                {
                    return this.data.signAP;
                }
            }
        }
    }
}
