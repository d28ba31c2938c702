/*
 * Holds the server's notice popup list in static state and decides which notices, and the web
 * notice, may be shown. GetNoticePopupData requests the list, and on success SetData wraps each
 * Notice in a Data keyed by code. UpdateDisplayList then splits that map by target language into
 * two lists sorted by Index, and GetList rebuilds those lists and keeps the entries whose display
 * term covers the current time for the user's language. Open must run first, because SetData and
 * UpdateDisplayList do nothing while IsOpened is false. Dismissals of each notice and of the web
 * notice are kept in PlayerPrefs, and DownloadNotice fetches a notice image in a coroutine.
 */
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Ext;
using Ext.Async;
using Ext.Collection;
using Ext.Debugging;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assert = UnityEngine.Assertions.Assert;
using ExternalInterface = Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface;

namespace Quaretra
{
    /// <summary>
    /// All members are static, so the state is shared by every caller and outlives Close, which
    /// resets only IsOpened; Map and the language lists keep their contents.
    /// </summary>
    public class NoticeControl
    {
        /// <summary>
        /// Gates SetData and UpdateDisplayList, and changes only through Open and Close.
        /// </summary>
        public static bool IsOpened
        {
            get;
            private set;
        }
        /// <summary>
        /// Notices keyed by their code, replaced as a whole by each SetData made while open; null
        /// until the first one.
        /// </summary>
        public static Dictionary<short, Data> Map
        {
            get;
            private set;
        }
        /// <summary>
        /// Entries whose TargetLanguage is 0, rebuilt by UpdateDisplayList in ascending Index
        /// order; EnglishNoticeList holds those with 1 in the same way.
        /// </summary>
        public static List<Data> KoreanNoticeList
        {
            get;
            private set;
        }
        public static List<Data> EnglishNoticeList
        {
            get;
            private set;
        }
        public static bool TodayWebNoticeNotShow
        {
            // Stored under a fixed PlayerPrefs key as 1 for true and 0 for false, and an absent
            // key reads as false.
            set { PlayerPrefs.SetInt("awvbnhjuyro", (value) ? 1 : 0); }
            get { return 1 == PlayerPrefs.GetInt("awvbnhjuyro", (int)0); }
        }
        /// <summary>
        /// Passes straight through to SceneControl and touches no notice state.
        /// </summary>
        public static void ReSetScenceHideCount()
        {
            SceneControl.ReSetHideCount();
        }
        /// <summary>
        /// Persisted as a Unix millisecond string. Unlike Data.CloseTime it is not cached, so each
        /// get reads PlayerPrefs again.
        /// </summary>
        public static DateTime WebNoticeCloseTime
        {
            set
            {
                PlayerPrefs.SetString(string.Format("web_notice_close_time"), value.DateTimeToUnixTimeMsString());
            }
            get
            {
                string msString = PlayerPrefs.GetString(string.Format("web_notice_close_time"));
                // With nothing stored, today's midnight is returned but not written back, so every
                // read until a set yields today.
                if( string.IsNullOrEmpty( msString ) )
                {
                    msString = DateTime.Now.Date.DateTimeToUnixTimeMsString();
                }
                // long.Parse throws if the stored text is not a number.
                DateTime closeTime = long.Parse( msString ).MsToDateTime();
                return closeTime;
            }
        }
        /// <summary>
        /// True on any day other than the stored close day, and otherwise only when the do-not-show
        /// flag is off.
        /// </summary>
        public static bool IsWebNoticeAvailable
        {
            get
            {
                DateTime now = DateTime.Now.Date;
                // Only day and month are compared. Example: closed on 3 May with the flag set,
                // this returns false on 3 May and true on 4 May.
                if (now.Day != WebNoticeCloseTime.Day
                    || now.Month != WebNoticeCloseTime.Month)
                {
                    return true;
                }
                return (TodayWebNoticeNotShow) ? false : true;
            }
        }
        /// <summary>
        /// Calling Close first makes repeated Open calls harmless; the map and lists from an
        /// earlier session are kept.
        /// </summary>
        public static void Open()
        {
            Close();
            IsOpened = true;
        }
        public static void Close()
        {
            if(IsOpened)
            {
                IsOpened = false;
            }
        }
        /// <summary>
        /// Capacity is twice the list length. A null list throws, and two notices sharing a code
        /// make Dictionary.Add throw, leaving Map partly built. While closed, the list is ignored
        /// and Map keeps its old contents.
        /// </summary>
        public static void SetData(List<Notice> list)
        {
            if (IsOpened)
            {
                Map = new Dictionary<short, Data>(list.Count * 2);
                for (int i = 0; i < list.Count; ++i)
                {
                    Data data = new Data(list[i]);
                    Map.Add(list[i].code, data);
                }
                // Refreshes the language lists at once so they match the new map.
                UpdateDisplayList();
            }
        }
        /// <summary>
        /// Creates the lists on first use and empties them on every call, so the result reflects
        /// only the current Map.
        /// </summary>
        public static void UpdateDisplayList()
        {
            // Map is set by SetData; until then the language lists are left empty.
            if (IsOpened)
            {
                if (null == KoreanNoticeList)
                {
                    KoreanNoticeList = new List<Data>();
                }
                if (null == EnglishNoticeList)
                {
                    EnglishNoticeList = new List<Data>();
                }
                // Clearing comes before the Map null check, so without a map both lists end up
                // empty rather than stale.
                KoreanNoticeList.Clear();
                EnglishNoticeList.Clear();

                DateTime nowTime = TimeControl.CurrentTime;
                if (null == Map)
                {
                    return;
                }
                var enumerator = Map.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    try
                    {
                        Data item = enumerator.Current.Value;
                        // A notice with any TargetLanguage other than 0 or 1 goes into neither
                        // list.
                        if (0 == item.TargetLanguage)
                        {
                            KoreanNoticeList.Add(item);
                        }
                        else if (1 == item.TargetLanguage)
                        {
                            EnglishNoticeList.Add(item);
                        }
                    }
                    catch (Exception e)
                    {
                        e.LogWarning();
                    }
                }

                // Ascending Index. List.Sort is unstable, so entries with equal Index may come out
                // in any order.
                KoreanNoticeList.Sort((Data l, Data r) =>
                {
                    return (l.Index < r.Index) ? -1 : (l.Index > r.Index) ? 1 : 0;
                });
                EnglishNoticeList.Sort((Data l, Data r) =>
                {
                    return (l.Index < r.Index) ? -1 : (l.Index > r.Index) ? 1 : 0;
                });
            }
        }
        /// <summary>
        /// Rebuilds the language lists on every access, then returns a new list. A user language
        /// other than koKR or enUS yields an empty list. If the control has never been opened, the
        /// language lists are still null and the loops throw.
        /// </summary>
        public static List<Data> GetList
        {
            get
            {
                UpdateDisplayList();
                List<Data> list = new List<Data>();
                DateTime now = TimeControl.CurrentTime;
                switch (UserControl.Language)
                {
                    case Language.koKR:
                        for(int i=0; i < KoreanNoticeList.Count; i++)
                        {
                            Data data = KoreanNoticeList[i];
                            // The filter uses TimeControl.CurrentTime, not the local clock that
                            // the dismissal checks use.
                            if (data.IsDisplayed(now))
                            {
                                list.Add(data);
                            }
                        }
                        break;
                    case Language.enUS:
                        for (int i = 0; i < EnglishNoticeList.Count; i++)
                        {
                            Data data = EnglishNoticeList[i];
                            if (data.IsDisplayed(now))
                            {
                                list.Add(data);
                            }
                        }
                        break;
                }
                return list;
            }
        }
        /// <summary>
        /// The callback receives ERROR.SUCCESS after SetData has run, or else the server's code,
        /// and may be null. While closed, SetData skips the list without notice, yet success is
        /// still reported.
        /// </summary>
        public static void GetNoticePopupData(Action<int> callback)
        {
            PromotionCommand.getNoticePopupData((handle, list) =>
            {
                switch (handle.code)
                {
                    case ERROR.SUCCESS:
                        {
                            //! Proxy: create notice popup list
                            NoticeControl.SetData(list);

                            if (null != callback)
                            {
                                callback(ERROR.SUCCESS);
                            }
                            return;
                        }
                }
                if (null != callback)
                {
                    callback(handle.code);
                }

            });
        }
        /// <summary>
        /// Returns at once with a signal the caller can cancel; the signal also reports cancelled
        /// once AssetControl is closed. The download itself runs as a coroutine task.
        /// </summary>
        public static CancellableSignal DownloadNotice(NoticeControl.Data data, Action<bool, bool> callback)
        {
            CancellableSignal signal = new CancellableSignal(
                () => { return !AssetControl.IsOpened; },
                null,
                1);

            CoroutineTaskManager.AddTask(OnDownloadNotice(signal, data, callback));

            return signal;
        }
        /// <summary>
        /// The callback gets (finished, failed): (false, false) for each frame that is still
        /// waiting, then (true, isFailed) once. Cancellation ends the coroutine with no final call.
        /// </summary>
        private static IEnumerator OnDownloadNotice(CancellableSignal signal, Data data, System.Action<bool, bool> callback)
        {
            bool isFailed = false;
            WWWFileWaiting waiter = new WWWFileWaiting();
            // Only sets a flag; the loop below reacts to it on the next frame.
            WWWFile.OnResultCallback errCheckerCallback = ret =>
            {
                if (!ret.Value.IsSucceed)
                {
                    Debug.LogWarning("DOWNLOAD_FAILED:" + ret.Value.Except
                        + ", ERR:" + ret.Value.Error
                        + ", URL:" + ret.Value.Url
                        + ", FILE:" + ret.Value.FilePath);
                    isFailed = true;
                }
            };

            WWWFile.DownloadPath download = data.ImageUrlPath;
            // When the notice has no image path, nothing is queued and the waiter starts empty.
            if (null != download)
            {
                waiter.Add(WWWFile.LoadFrom_File_or_Location(
                        download._UnsafeAccess_Type(),
                        download._UnsafeAccess_FilePath(),
                        download._UnsafeAccess_Version(),
                        download._UnsafeAccess_Locations(),
                        50,
                        WWWFile.ORDER.Tail,
                        errCheckerCallback)
                    );
            }
            waiter.Start();
            // The checks run after each yield: cancellation first, then failure, which cancels the
            // rest of the wait and falls through to the final callback with failed set.
            while (!waiter.IsDone)
            {
                yield return null;
                if (CancellableSignal.IsCanceled(signal))
                {
                    waiter.Cancel();
                    yield break;
                }
                if (isFailed)
                {
                    waiter.Cancel();
                    break;
                }
                // Progress call, made once per frame while waiting.
                callback?.Invoke(false, false);
            }
            callback?.Invoke(true, isFailed);
        }
        /// <summary>
        /// Wraps one Notice and derives display, link and image details from it. The image path is
        /// built once and cached per instance.
        /// </summary>
        public class Data
        {
            private Notice data;
            private WWWFile.DownloadPath imageUrl;
            private WWWFile.DownloadPath clickUrl;
            private WWWFile.DownloadPath btnImage;
            public Data(Notice data)
            {
                this.data = data;
            }
            public short Code
            {
                get { return data.code; }
            }
            public Term DisplayTerm
            {
                get { return data.ToTerm(); }
            }
            public int Index
            {
                get { return data.index; }
            }
            public int TargetLanguage
            {
                get { return data.targetLanguage; }
            }
            /// <summary>
            /// True for any non-empty click URL, including the marker value that IsNoneUrl tests.
            /// </summary>
            public bool IsUrl
            {
                get
                {
                    if (string.IsNullOrEmpty(data.clickUrl))
                        return false;
                    return true;
        }
            }
            /// <summary>
            /// Builds a new Uri on every access; a null or malformed click URL throws.
            /// </summary>
            public System.Uri Url
            {
                get { return new Uri(data.clickUrl); }
            }
            /// <summary>
            /// Exact, case-sensitive match against one marker value.
            /// </summary>
            public bool IsNoneUrl
            {
                get
                {
                    if (data.clickUrl == "ss://")
                        return true;
                    return false;
                }
            }
            public WWWFile.DownloadPath ImageUrlPath
            {
                get
                {
                    // Built from the notice's image URL, the notice image folder and the code as
                    // text, so code 7 passes "7". A null result is rebuilt on the next access.
                    if (null == imageUrl)
                    {
                        imageUrl = AssetPathControl.ToImagePath(data.imageUrl, AssetPathControl.PATH_FOLDER_IMAGE_NOTICE, Code.ToString());
                    }
                    return imageUrl;
                }
            }
            /// <summary>
            /// 일정기간동안만 표시한다
            /// </summary>
            public bool IsTimeLimit
            {
                // Only an EndAt equal to DateTime.MaxValue counts as unlimited; any other end
                // makes this true.
                get
                {
                    //! 서버에서 null로 받았기 때문에, 시간 체크에 걸린다. null은 무제한이 되어야 한다.
                    return (DisplayTerm.EndAt == DateTime.MaxValue) ? false : true;
                }
            }
            /// <summary>
            /// Delegates to the term built by Notice.ToTerm; GetList calls this with
            /// TimeControl.CurrentTime.
            /// </summary>
            public bool IsDisplayed(DateTime now)
            {
                return DisplayTerm.Contains(now);
            }
            /// <summary>
            /// True when the image ships with the build or its file is already present, so no
            /// DownloadNotice call is needed.
            /// </summary>
            public bool IsDonwload
            {
                get
                {
                    return ExternalInterface.IsBuiltIn(ImageUrlPath)
                        || WWWFile.DownloadPathExists(ImageUrlPath);
                }
            }

            /// <summary>
            /// Stored per notice under notice_popup_ plus the code, so code 12 uses
            /// notice_popup_12. An absent key reads as 0, which IsShowAvailable treats as allowed.
            /// </summary>
            public int TodayNotShow
            {
                set { PlayerPrefs.SetInt(string.Format("{0}_{1}", "notice_popup", Code), value); }
                get { return PlayerPrefs.GetInt(string.Format("{0}_{1}", "notice_popup", Code), (int)0); }
            }

            /// <summary>
            /// SystemExtension.DateNone marks that this instance has not yet read CloseTime from
            /// PlayerPrefs.
            /// </summary>
            private DateTime closeTime = SystemExtension.DateNone;

            public DateTime CloseTime
            {
                set
                {
                    // Equal values are skipped to avoid rewriting PlayerPrefs. A new value is
                    // stored as a Unix millisecond string under notice_popup_close_time_ plus the
                    // code.
                    if (closeTime == value) return;
                    closeTime = value;
                    PlayerPrefs.SetString(string.Format("{0}_{1}_{2}", "notice_popup", "close_time", Code), closeTime.DateTimeToUnixTimeMsString());
                }
                get
                {
                    // The first read loads from PlayerPrefs, and with nothing stored it falls back
                    // to today's midnight.
                    if (closeTime == SystemExtension.DateNone)
                    {
                        string msString = PlayerPrefs.GetString(string.Format("{0}_{1}_{2}", "notice_popup", "close_time", Code));
                        if (string.IsNullOrEmpty(msString))
                        {
                            msString = DateTime.Now.Date.DateTimeToUnixTimeMsString();
                        }
                        // Assigning through the setter caches the value and writes it back, so a
                        // missing entry gets today's date persisted. A non-numeric stored value
                        // makes long.Parse throw.
                        CloseTime = long.Parse(msString).MsToDateTime();
                    }
                    return closeTime;
                }
            }
            /// <summary>
            /// Uses the local clock, not TimeControl. True if CloseTime falls on another day or
            /// month than today, and on the same day only when TodayNotShow is 0. Example:
            /// CloseTime 3 May with TodayNotShow 1 gives false on 3 May and true on 4 May, and the
            /// flag itself is left set.
            /// </summary>
            public bool IsShowAvailable
            {
                get
                {
                    //! 팝업을 띄웠었는가?

                    //! 띄운적이 한적이 없다면
                    DateTime now = DateTime.Now.Date;
                    if (now.Day != CloseTime.Day
                        || now.Month != CloseTime.Month)
                    {
                        return true;
                    }
                    return (0 == TodayNotShow) ? true : false;
                }
            }
        }
    }
}
