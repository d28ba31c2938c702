/*
 * Reads typed game settings from the GameConfigData records held in Storage<long, GameConfigData>,
 * returning a caller-given default whenever no value can be produced. Each result type has a pair
 * of overloads: the GameConfig overload casts the enum to long and forwards to the long-key
 * overload, which does the lookup. A record can carry integer, float, string and boolean fields,
 * and each overload reads the fields that fit its type in a fixed order of preference. A missing
 * record, an empty field, or an exception inside the lookup is logged as a warning and ends in the
 * default.
 */
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using Ext.Debugging;
using Ext.Unity3D;
using UnityEngine;

namespace Quaretra
{
    public static class ConfigControl
    {
        /// <summary>
        /// The default's type picks the overload, so the literal must match: GetSafe(0, key) reads
        /// an int, GetSafe(0L, key) a long, GetSafe(0f, key) a float and GetSafe((short)0, key) a
        /// short.
        /// </summary>
        public static int GetSafe(int defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Prefers integerValue. Otherwise floatValue is cast to int, which drops the fraction
        /// toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public static int GetSafe(int defaultValue, long key)
        {
            try
            {
                // A key with no record gives null here and takes the else branch. Anything thrown
                // inside the try block is caught below and also ends in defaultValue.
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.integerValue.HasValue)
                    {
                        return data.integerValue.Value;
                    }
                    else if (data.floatValue.HasValue)
                    {
                        return (int)data.floatValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.integerValue.HasValue = false\n" + "GameConfigData.floatValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }

        public static long GetSafe(long defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Same order as the int version; the integer widens to long without loss, and a float is
        /// truncated toward zero.
        /// </summary>
        public static long GetSafe(long defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.integerValue.HasValue)
                    {
                        return data.integerValue.Value;
                    }
                    else if (data.floatValue.HasValue)
                    {
                        return (long)data.floatValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.integerValue.HasValue = false\n" + "GameConfigData.floatValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }

        public static short GetSafe(short defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Both branches narrow to short. In the default unchecked context, an integer outside
        /// -32768..32767 wraps instead of throwing, so the catch never sees it: 40000 becomes
        /// -25536.
        /// </summary>
        public static short GetSafe(short defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.integerValue.HasValue)
                    {
                        return (short)data.integerValue.Value;
                    }
                    else if (data.floatValue.HasValue)
                    {
                        return (short)data.floatValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.integerValue.HasValue = false\n" + "GameConfigData.floatValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }
        public static float GetSafe(float defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Float and double reverse the preference: floatValue first, then integerValue. An integer
        /// above 2^24 can lose precision as a float, so 16777217 becomes 16777216.
        /// </summary>
        public static float GetSafe(float defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.floatValue.HasValue)
                    {
                        return data.floatValue.Value;
                    }
                    else if (data.integerValue.HasValue)
                    {
                        return data.integerValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.floatValue.HasValue = false\n" + "GameConfigData.integerValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }
        public static double GetSafe(double defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Same order and fallbacks as the float version, returned as double.
        /// </summary>
        public static double GetSafe(double defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.floatValue.HasValue)
                    {
                        return data.floatValue.Value;
                    }
                    else if (data.integerValue.HasValue)
                    {
                        return data.integerValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.floatValue.HasValue = false\n" + "GameConfigData.integerValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }

        public static string GetSafe(string defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// An empty string counts as absent, so a record storing "" still returns defaultValue; an
        /// empty setting cannot be read through this method.
        /// </summary>
        public static string GetSafe(string defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (string.IsNullOrEmpty(data.stringValue) == false)
                    {
                        return data.stringValue;
                    }
                    DebugX.LogWarning("GameConfigData.stringValue = null or empty\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }

        public static bool GetSafe(bool defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Only booleanValue is read; a number or string in the record is never turned into a bool.
        /// </summary>
        public static bool GetSafe(bool defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.booleanValue.HasValue)
                    {
                        return data.booleanValue.Value;
                    }
                    DebugX.LogWarning("GameConfigData.booleanValue.HasValue = false\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }

        public static Color32 GetSafe(Color32 defaultValue, GameConfig key)
        {
            return GetSafe(defaultValue, (long)key);
        }

        /// <summary>
        /// Prefers integerValue. The cast to uint keeps its low 32 bits, so a negative integer
        /// becomes a large unsigned value before ToColor32. Otherwise stringValue is parsed as
        /// hexadecimal.
        /// </summary>
        public static Color32 GetSafe(Color32 defaultValue, long key)
        {
            try
            {
                GameConfigData data = Storage<long, GameConfigData>.Find(key);
                if (data != null)
                {
                    if (data.integerValue.HasValue)
                    {
                        return ((uint)data.integerValue.Value).ToColor32();
                    }
                    else if (string.IsNullOrEmpty(data.stringValue) == false)
                    {
                        // Convert.ToUInt32 with base 16 accepts hex digits with an optional "0x"
                        // prefix but no "#". A bad string throws FormatException and one above 32
                        // bits throws OverflowException; both are caught below, so the default is
                        // returned.
                        return System.Convert.ToUInt32(data.stringValue, 16).ToColor32();
                    }
                    DebugX.LogWarning("GameConfigData.integerValue.HasValue = false\n" + "GameConfigData.stringValue = null or empty\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
                else
                {
                    DebugX.LogWarning("GameConfigData = null\n" + "key : {0}, defaultValue : {1}", key, defaultValue);
                }
            }
            catch (System.Exception e)
            {
                DebugX.LogWarning(e);
            }
            return defaultValue;
        }
    }
}
