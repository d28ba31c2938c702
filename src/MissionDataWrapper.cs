/*
 * Wraps the mission table in a code-keyed map, parsing each mission's condition script from a JSON
 * object into a name-to-number dictionary. Open rebuilds the map after Close, and GetData returns
 * null while closed or for an unknown code.
 */
using System.Collections.Generic;
using Quaretra.Network.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quaretra.Network.Model.Asset;

namespace Quaretra
{
    public class MissionDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            // Created without a capacity hint; Dictionary.Add still throws if a code repeats.
            Map = new Dictionary<short, Data>();

            var node = Storage<short, MissionData>.First;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;

                var data = new Data(kv.Value);
                Map.Add(kv.Key, data);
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
            if (IsOpened)
            {
                Data data = null;
                if (Map.TryGetValue(code, out data))
                    return data;
            }
            return null;
        }

        public class Data
        {
            MissionData data;

            public Data(MissionData data)
            {
                this.data = data;
                this.Conditions = new Dictionary<string, int>();

                // A null or empty script leaves Conditions empty, so IsCondition is false.
                if (false == string.IsNullOrEmpty(this.data.conditionScript))
                {
                    JObject conditionScriptObject = JsonConvert.DeserializeObject<JObject>(this.data.conditionScript);

                    foreach (var i in conditionScriptObject)
                    {
                        // Every property value is converted to int, so a script such as {"a": 3}
                        // yields the single condition a = 3. A value that cannot be converted
                        // throws.
                        int value = i.Value.Value<int>();
                        Conditions.Add(i.Key, value);
                    }
                }
            }

            public short Code
            {
                get { return data.code; }
            }

            public MissionType Type
            {
                get { return data.type; }
            }

            public Dictionary<string, int> Conditions { get; private set; }
            
            /// <summary>
            /// True when the script supplied at least one condition.
            /// </summary>
            public bool IsCondition
            {
                get
                {
                    return 0 < Conditions.Count;
                }
            }
        }
    }
}
