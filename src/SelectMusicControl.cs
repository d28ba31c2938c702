/*
 * Supports song selection in three ways: it builds the list of songs for one album from
 * MusicDataWrapper, tells whether a song and difficulty count toward a running schedule mission,
 * and downloads a song's files in a coroutine. UpdateDisplayList fills DisplayList, and
 * GetDisplayData then indexes it by position. IsDaily reads ScheduleControl.DisplayList, so
 * ScheduleControl must be open. DownloadMusic returns a cancellable signal and reports progress
 * through a callback each frame until the download ends, fails or is cancelled.
 */
using Ext.Async;
using Ext.Collection;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
    public class SelectMusicControl
    {
        #region PROPERTY_STATIC

        public static bool IsOpened
        {
            get;
            private set;
        }

        public static List<MusicDataWrapper.Data> DisplayList
        {
            get;
            private set;
        }

        #endregion

        #region METHOD_STATIC

        /// <summary>
        /// Close runs first, so reopening always starts with an empty list.
        /// </summary>
        public static void Open()
        {
            Close();

            IsOpened = true;
            DisplayList = new List<MusicDataWrapper.Data>();
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                DisplayList = null;
            }
        }

        //! 선택곡 데이터 반환 함수
        public static MusicDataWrapper.Data GetDisplayData(short orderindex)
        {
            MusicDataWrapper.Data data = null;

            if (IsOpened)
            {
                // The argument is a position in the Index-sorted list, not a song code, and a
                // position outside the list throws ArgumentOutOfRangeException. Returns null only
                // when the control is closed.
                data = DisplayList[orderindex];
            }

            return data;
        }

        //! 선택곡 리스트 갱신 함수
        public static void UpdateDisplayList(int albumcode)
        {
            // Depends on MusicDataWrapper being open, not on this control's IsOpened. A missing
            // list is created here, so this also works before Open.
            if (MusicDataWrapper.IsOpened)
            {
                if (null == DisplayList)
                {
                    DisplayList = new List<MusicDataWrapper.Data>();
                }

                DisplayList.Clear();

                // Fill with veiwList
                var iter = MusicDataWrapper.Map.GetEnumerator();
                while (iter.MoveNext())
                {
                    MusicDataWrapper.Data data = null;

                    try
                    {
                        data = iter.Current.Value;

                        // Only songs whose AlbumCode equals albumcode are kept; a failing entry is
                        // logged and skipped.
                        if (data.AlbumCode == albumcode)
                        {
                            DisplayList.Add(data);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
                // Sorted by Index ascending, which fixes the positions GetDisplayData uses.
                DisplayList.Sort((MusicDataWrapper.Data l, MusicDataWrapper.Data r) => { return l.Index < r.Index ? -1 : l.Index > r.Index ? 1 : 0; });
            }
        }

        // 데일리 미션 체크 함수
        public static bool IsDaily(short musicCode, Difficult difficult)
        {
            // Reads ScheduleControl's list directly; the list is null before ScheduleControl.Open
            // and after its Close, and the Count call below then throws.
            List<Schedule> scheduleDisplayList = ScheduleControl.DisplayList;

            MusicDataWrapper.Data music = MusicDataWrapper.GetData(musicCode);

            bool dailyMissionResult = false;

            // Every schedule is checked and the loop never stops early, so the result is true if
            // any PROGRESS schedule matches.
            for (int i = 0; i < scheduleDisplayList.Count; i++)
            {
                // Reset for each schedule and set while walking that schedule's conditions, so
                // both conditions must match within one schedule.
                bool condition_music = false;
                bool condition_difficult = false;

                // 진행 중인 스케줄일 경우
                if (scheduleDisplayList[i].Status == ScheduleStatus.PROGRESS)
                {
                    // 미션별 분기 처리 시작
                    switch (scheduleDisplayList[i].Type)
                    {
                        // 1. 지정된 음악 앨범에서 플레이
                        case Network.Model.Protocol.MissionType.PLAY_ALBUM:
                            {
                                // PLAY_ALBUM needs only an album condition equal to the song's
                                // album code; a level condition is ignored.
                                Dictionary<string, int>.Enumerator iter = scheduleDisplayList[i].MissionData.Conditions.GetEnumerator();

                                while (iter.MoveNext())
                                {
                                    KeyValuePair<string, int> element = iter.Current;

                                    if (element.Key == "album")
                                    {
                                        if (element.Value == music.Album.Code)
                                        {
                                            dailyMissionResult = true;
                                        }
                                    }
                                }
                                break;
                            }

                        // 2. 지정된 음악 앨범에서 지정된 난이도 플레이
                        case Network.Model.Protocol.MissionType.PLAY_ALBUM_LEVEL:
                            {
                                // PLAY_ALBUM_LEVEL needs both an album and a level condition to
                                // match. For example, conditions album 3 and level 2 match a song
                                // from album 3 when difficult converts to 2. The order of the
                                // conditions does not matter, because the combined check runs
                                // after each one.
                                Dictionary<string, int>.Enumerator iter = scheduleDisplayList[i].MissionData.Conditions.GetEnumerator();

                                while (iter.MoveNext())
                                {
                                    KeyValuePair<string, int> element = iter.Current;

                                    switch (element.Key)
                                    {
                                        case "album":

                                            if (element.Value == music.Album.Code)
                                            {
                                                condition_music = true;
                                            }
                                            break;

                                        case "level":
                                            if (element.Value == (int)difficult)
                                            {
                                                condition_difficult = true;
                                            }
                                            break;
                                    }

                                    // 음악 앨범 ID와 난이도가 일치할 경우
                                    if (condition_music == true && condition_difficult == true)
                                    {
                                        dailyMissionResult = true;
                                    }

                                }
                                break;
                            }

                        // 3. 지정된 음악에서 지정된 난이도 플레이
                        case Network.Model.Protocol.MissionType.PLAY_MUSIC_LEVEL:
                            {
                                // PLAY_MUSIC_LEVEL works the same way, but compares the music
                                // condition with the song's own code.
                                Dictionary<string, int>.Enumerator iter = scheduleDisplayList[i].MissionData.Conditions.GetEnumerator();

                                while (iter.MoveNext())
                                {
                                    KeyValuePair<string, int> element = iter.Current;

                                    switch (element.Key)
                                    {
                                        case "music":

                                            if (element.Value == music.Code)
                                            {
                                                condition_music = true;
                                            }
                                            break;

                                        case "level":
                                            if (element.Value == (int)difficult)
                                            {
                                                condition_difficult = true;
                                            }
                                            break;
                                    }

                                    // 음악 ID와 난이도가 일치할 경우
                                    if (condition_music == true && condition_difficult == true)
                                    {
                                        dailyMissionResult = true;
                                    }
                                }
                                break;
                            }

                        // Other mission types never make a song count here.
                        default:
                            break;

                    }
                }
            }

            return dailyMissionResult;
        }

        public static int PassTicketCost = 20;

        /// <summary>
        /// The signal is built from a check that returns true once AssetControl is no longer open.
        /// The coroutine checks it with CancellableSignal.IsCanceled on each frame. The callback
        /// receives progress, whether the download has ended, and whether it failed.
        /// </summary>
        public static CancellableSignal DownloadMusic(MusicDataWrapper.Data data, Action<float, bool, bool> callback)
        {
            CancellableSignal signal = new CancellableSignal(() =>
            {
                return !AssetControl.IsOpened;
            });

            CoroutineTaskManager.AddTask(OnDownloadMusic(signal, data, callback));
            return signal;
        }

        private static IEnumerator OnDownloadMusic(CancellableSignal signal, MusicDataWrapper.Data data, Action<float, bool, bool> callback)
        {
            // Set by errCheckerCallback when any file returns a failed result, and read by the
            // loop below on later frames.
            bool isFailed = false;
            WWWFileWaiting waiter = new WWWFileWaiting();
            WWWFile.OnResultCallback errCheckerCallback = (ret) =>
            {
                if (!ret.Value.IsSucceed)
                {
                    Debug.LogWarning("DOWNLOAD_FAILED:" + ret.Value.Except + ", ERR:" + ret.Value.Error + ", URL:" + ret.Value.Url + ", FILE:" + ret.Value.FilePath);
                    isFailed = true;
                }
            };

            // 1. AssetBundle
            WWWFile.DownloadPath[] paths = new WWWFile.DownloadPath[]
                    {
                        data.BackgroundImagePath,
                        data.SoundDownloadPath,
                        data.SeqDownloadPathEasy,
                        data.SeqDownloadPathNormal,
                        data.SeqDownloadPathHard,
                    };
            // Null paths are skipped, so a song lacking one of these five files still downloads
            // the rest.
            for (int i = 0, iEnd = paths.Length; i < iEnd; ++i)
            {
                WWWFile.DownloadPath path = paths[i];
                if (null != path)
                {
                    waiter.Add(WWWFile.LoadFrom_File_or_Location(path._UnsafeAccess_Type(), path._UnsafeAccess_FilePath(), path._UnsafeAccess_Version(), path._UnsafeAccess_Locations(), 50, WWWFile.ORDER.NEW, errCheckerCallback));
                }
            }

            // All queued loads start together, and progress is read from the waiter as a whole.
            waiter.Start();

            // If the waiter is already done, the loop is skipped and only the final callback runs.
            // Otherwise each pass waits one frame, then checks cancellation, failure and progress,
            // in that order.
            while (!waiter.IsDone)
            {
                yield return 0;

                // Cancellation stops the remaining loads and ends the coroutine without the final
                // callback.
                if (CancellableSignal.IsCanceled(signal))
                {
                    waiter.Cancel();

                    yield break;
                }

                // A failure also cancels the remaining loads, but it breaks out of the loop so the
                // final callback below reports it.
                if (isFailed)
                {
                    waiter.Cancel();

                    break;
                }

                if (null != callback)
                {
                    callback(waiter.Progress, false, false);
                }
            }

            // Final report: the second argument is true, and the last tells whether any file
            // failed.
            if (null != callback)
            {
                callback(waiter.Progress, true, isFailed);
            }

            yield break;
        }

        #endregion
    }
}
