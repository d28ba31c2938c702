/*
 * Groups texture download paths under string keys so a whole group can be fetched together and
 * later evicted from the RAM cache. AddDownloadPath appends to a key's list and keeps duplicates.
 * PreloadTexture starts every load for a key and calls back once the waiting group finishes.
 * RemoveTexture evicts each path's URL from the RAM cache but keeps the registered lists, which
 * only Clear empties. Callbacks run synchronously when the key is unknown.
 */
using UnityEngine;
using Ext.Unity3D.Cdn;
using System.Collections.Generic;

namespace Quaretra
{
    public class PreloadControl
    {
        /// <summary>
        /// Group keys for profile images by where they are shown (LeagueWeeklyScene uses the same
        /// "Ranking" key).
        /// </summary>
        public static class ProfileSizeType
        {
            public const string Ranking = "Ranking";
        }

        /// <summary>
        /// Shared by all callers; a key's list grows with every AddDownloadPath until Clear.
        /// </summary>
        private static Dictionary<string, List<WWWFile.DownloadPath>> cacheMap = new Dictionary<string, List<WWWFile.DownloadPath>>();

        public static void AddDownloadPath(string key, WWWFile.DownloadPath path)
        {
            if (cacheMap == null)
            {
                cacheMap = new Dictionary<string, List<WWWFile.DownloadPath>>();
            }

            List<WWWFile.DownloadPath> paths;
            if (cacheMap.TryGetValue(key, out paths))
            {
                paths.Add(path);
            }
            else
            {
                paths = new List<WWWFile.DownloadPath>();
                paths.Add(path);
                cacheMap.Add(key, paths);
            }
        }

        public static void PreloadTexture(WWWFile.DownloadPath path, System.Action callback)
        {
            // The path joins the shared "all" group, so this reloads every path added there, not
            // just this one: the third call loads three paths.
            AddDownloadPath("all", path);
            PreloadTexture("all", callback);
        }

        public static void PreloadTexture(string key, System.Action callback)
        {
            if (cacheMap != null)
            {
                List<WWWFile.DownloadPath> paths;
                if (cacheMap.TryGetValue(key, out paths))
                {
                    WWWFileWaiting wait = new WWWFileWaiting();
                    for (int i = 0; i < paths.Count; ++i)
                    {
                        var val = paths[i];
                        if (val == null)
                            continue;
                        // Each load tries RAM, then file, then the network locations, with no
                        // per-file callback; completion is seen only through the waiting group.
                        wait.Add(WWWFile.LoadFrom_Ram_or_File_or_Location(
                            val.Type(),
                            val.Url(),
                            val.FilePath(),
                            val.Version(),
                            val.Locations(),
                            0,
                            WWWFile.ORDER.Fast,
                            null
                        ));
                    }
                    // The caller's callback fires once for the whole group, after Start, rather
                    // than per file.
                    wait.Callback = (WWWFileWaiting waiting) =>
                    {
                        if (callback != null)
                            callback();
                    };
                    wait.Start();
                    return;
                }
            }
            // Unknown key or null map: nothing is loaded and the callback runs synchronously.
            if (callback != null)
                callback();
        }

        public static void RemoveTexture(string key, System.Action callback)
        {
            List<WWWFile.DownloadPath> paths;
            if (cacheMap != null && cacheMap.TryGetValue(key, out paths))
            {
                for (int i = 0; i < paths.Count; ++i)
                {
                    var val = paths[i];
                    if (val == null)
                        continue;
                    // Only RAM entries go; the key's list stays, so PreloadTexture can load the
                    // same paths again.
                    WWWFile.RemoveRamCache(val.Url());
                }
            }
            if (callback != null)
                callback();
        }

        public static void Clear()
        {
            if(cacheMap != null)
                cacheMap.Clear();
        }
    }
}
