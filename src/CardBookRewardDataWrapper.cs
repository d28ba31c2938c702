/*
 * Caches card book reward rows from `Storage<short, CardBookRewardData>`, keyed by storage code.
 * Each row is wrapped in a `Data` that derives from `Product`, with code, level and heart value on
 * top. `GetData` returns null while the cache is closed or when the code is missing.
 */
namespace Quaretra
{
    using Quaretra.Network.Model.Asset;
    using Quaretra.Network.Storage;
    using System.Collections.Generic;

    public sealed class CardBookRewardDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            // Closing first lets a repeated `Open` rebuild the map from the current storage
            // contents.
            Close();
            IsOpened = true;
            Map = new Dictionary<short, Data>();
            LinkedListNode<KeyValuePair<short, CardBookRewardData>> linkedListNodeNext = Storage<short, CardBookRewardData>.First;
            while (linkedListNodeNext != null)
            {
                KeyValuePair<short, CardBookRewardData> keyValuePair = linkedListNodeNext.Value;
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

        public class Data : Product
        {
            private CardBookRewardData data;

            /// <summary>
            /// The base `Product` is built from the same model, so the product fields and the
            /// fields here come from one row.
            /// </summary>
            public Data(CardBookRewardData data) : base(data)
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

            public short Level
            {
                get
                {
                    return this.data.level;
                }
            }

            public long HeartValue
            {
                get
                {
                    return this.data.heartValue;
                }
            }
        }
    }
}
