/*
 * Wraps the help table, parsing each entry's per-language JSON content arrays and grouping entries
 * into menus. Open rebuilds the code-keyed map and counts the distinct group values, storing that
 * count in HelpControl.menuCount. UpdateDisplayList then fills DisplayList with the entries of one
 * group, sorted by Index. Each Data parses both language arrays in its constructor and builds
 * image paths lazily for whichever language is active when they are first read.
 */
using System.Collections.Generic;
using System;
using Quaretra.Network.Storage;
using UnityEngine;
using Ext.Unity3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Ext.Unity3D.Cdn.WWWFile;
using Quaretra.Network.Model.Asset;
using Ext.Debugging;

namespace Quaretra

{
    public static class HelpDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }
        public static List<Data> DisplayList { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            Map = new Dictionary<short, Data>(Storage<short, HelpData>.Count);

            // Collects each distinct group value once: for groups 1, 1 and 2, the list holds 1 and
            // 2, and the menu count becomes 2.
            List<short> groups = new List<short>();

            var node = Storage<short, HelpData>.First;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;

                var data = new Data(kv.Value);
                Map.Add(kv.Key, data);

                if(false == groups.Contains(data.Group))
                    {
                    groups.Add(data.Group);
                    }
            }

            HelpControl.menuCount = groups.Count;
        }

        /// <summary>
        /// Does nothing while closed. Otherwise the same DisplayList instance is cleared and
        /// refilled, so earlier references see the new group.
        /// </summary>
        public static void UpdateDisplayList(short groupIndex)
        {
            if (IsOpened)
            {
                if (null == DisplayList)
                    DisplayList = new List<Data>();

                DisplayList.Clear();

                {
                    var kv = Map.GetEnumerator();
                    while (kv.MoveNext())
                    {
                        try
                        {
                            var data = kv.Current.Value;
                            // Membership is an exact match on Group, so a groupIndex that no entry
                            // uses leaves the list empty.
                            if (data.Group == groupIndex)
                                DisplayList.Add(data);
                        }
                        catch (Exception e)
                        {
                            DebugX.LogWarning(e);
                        }
                    }
                }

                // Map order is not defined, so the sort by Index gives the page order. Ties may
                // come out in any order because List.Sort is not stable.
                DisplayList.Sort((l, r) =>
                    {
                        return l.Index < r.Index ? -1
                            : l.Index > r.Index ? +1
                            : 0;
                    });
            }
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;

                Map = null;
                DisplayList = null;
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
        /// One page of help content as it appears in the JSON arrays: an image name and a
        /// description held as a number rather than text.
        /// </summary>
        public class Contents
        {
            public string image;
            public long description;
        }

        public class Data
        {
            HelpData data;

            /// <summary>
            /// Both lists are filled in the constructor from contentsKR and contentsUS, so the lazy
            /// branches of ContentsList only run if a list is still null.
            /// </summary>
            public List<Contents> contentsListKR { get; private set; }
            public List<Contents> contentsListUS { get; private set; }

            /// <summary>
            /// Cached per language on the first read of ContentsImagePath. Each list holds one path
            /// per content entry of that language.
            /// </summary>
            public List<DownloadPath> contentsImagesPathKR { get; private set; }
            public List<DownloadPath> contentsImagesPathUS { get; private set; }

            public Data(HelpData data)
            {
                this.data = data;

                // Both language arrays are parsed up front, so malformed JSON in either field
                // makes JArray.Parse throw and the constructor fail.
                var contentsJArrayKR = JArray.Parse(this.data.contentsKR);

                if (null != contentsJArrayKR)
                    contentsListKR = contentsJArrayKR.ToObject<List<Contents>>();

                var contentsJArrayUS = JArray.Parse(this.data.contentsUS);

                if (null != contentsJArrayUS)
                    contentsListUS = contentsJArrayUS.ToObject<List<Contents>>();
    
                // Registers the image paths for the current language only, using that language's
                // list count.
                for(int i=0; i<ContentsCount; i++)
                    AssetControl.AddDownloadPath(ContentsImagePath[i]);
            }

            public short Code
            {
                get { return data.code; }
            }

            public short Group
            {
                get { return data.group; }
            }

            public short Index
            {
                get { return data.index;}
            }

            /// <summary>
            /// GroupName, TabTitle and ContentTitle hold locale keys that are resolved through
            /// LocaleControl on each read, so they follow the current language.
            /// </summary>
            public string GroupName
            {
                get 
                {
                    return LocaleControl.GetString(data.groupName); 
                }
            }

            public string TabTitle
            {
                get 
                {
                    return LocaleControl.GetString(data.tabTitle);
                }
            }

            public string ContentTitle
            {
                get 
                {
                    return LocaleControl.GetString(data.contentTitle);
                }
            }

            public int ContentsCount
            {
                // Count comes from the list of the current language.
                get { return ContentsList.Count; }
            }

            public List<Contents> ContentsList
            {
                get
                {
                    // When the built-in language is koKR, the KR list is read; every other
                    // language reads the US list.
                    if(Language.koKR == LocaleControl.LanguageBuiltInType)
                        {
                        if(null == contentsListKR)
                            {
                            contentsListKR = new List<Contents>();

                            var contentsJArray = JArray.Parse(data.contentsKR);
                            
                            if (null != contentsJArray)
                                contentsListKR = contentsJArray.ToObject<List<Contents>>();
                            }

                        return contentsListKR;
                        }
                    else
                        {
                        if(null == contentsListUS)
                            {
                            var contentsJArray = JArray.Parse(data.contentsUS);

                            if (null != contentsJArray)
                                contentsListUS = contentsJArray.ToObject<List<Contents>>();
                            }
                        return contentsListUS;
                        }
                }
            }

            public List<DownloadPath> ContentsImagePath
            {
                get
                {
                    if(Language.koKR == LocaleControl.LanguageBuiltInType)
                        {
                        if(null == contentsImagesPathKR)
                            {
                            contentsImagesPathKR = new List<DownloadPath>();

                            // ContentsCount reads the list of the same language, so the index
                            // stays inside contentsListKR. Each image gets the help folder, the
                            // entry code and the _kr suffix.
                            for(int i=0; i<ContentsCount; i++)
                                {
                                DownloadPath path = AssetPathControl.ToImagePath(contentsListKR[i].image, AssetPathControl.PATH_FOLDER_IMAGE_HELP, Code.ToString(), "_kr");
                                contentsImagesPathKR.Add(path);
                                }
                            }
                        return contentsImagesPathKR;
                        }
                    else
                        {
                        if(null == contentsImagesPathUS)
                            {
                            contentsImagesPathUS = new List<DownloadPath>();

                            // Mirrors the koKR branch with the US list and the _us suffix; a list
                            // of three contents yields three paths in the same order.
                            for(int i=0; i<ContentsCount; i++)
                                {
                                DownloadPath path = AssetPathControl.ToImagePath(contentsListUS[i].image, AssetPathControl.PATH_FOLDER_IMAGE_HELP, Code.ToString(), "_us");
                                contentsImagesPathUS.Add(path);
                                }
                            }
                        return contentsImagesPathUS;
                        }
                }
            }
        }
    }
}
