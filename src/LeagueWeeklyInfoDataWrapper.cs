/*
 * Wraps the weekly league class table in a code-keyed map of Data views over each stored record.
 * Open rebuilds the map from storage after Close, and GetData returns null while closed or for an
 * unknown code.
 */
using System.Collections.Generic;

using Quaretra.Network.Storage;
using Ext.Unity3D;
using UnityEngine;
using Quaretra.Network.Model.Asset;

namespace Quaretra
{
    public static class LeagueWeeklyInfoDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            // Capacity comes from the storage count; Dictionary.Add throws if a code repeats.
            Map = new Dictionary<short, Data>(Storage<short, LeagueWeeklyInfoData>.Count);
            var node = Storage<short, LeagueWeeklyInfoData>.First;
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

                // Only Map is dropped. GetData checks IsOpened first, so no lookup touches the
                // null map.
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
            LeagueWeeklyInfoData data;

            public Data(LeagueWeeklyInfoData data)
            {
                this.data = data;
            }

            public short Code
            {
                get { return data.code; }
            }

            public short Degrade
            {
                get { return data.degrade; }
            }

            public short Promote
            {
                get { return data.promote; }
            }

            /// <summary>
            /// Holds a locale key that is resolved through LocaleControl on every read, so it
            /// follows the current language.
            /// </summary>
            public System.String ClassName
            {
                get
                {
                    return LocaleControl.GetString(data.className); 
                }
            }

            public short NpcCardMinGrade
            {
                get { return data.npcCardMingrade; }
            }

            /// <summary>
            /// Converted from the stored value with ToColor32 on every read; the result is not
            /// cached.
            /// </summary>
            public Color32 ClassColor
            {
                get { return data.classColor.ToColor32(); }   
            }
        }
    }
}
