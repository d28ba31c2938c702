/*
 * Writes Unity errors, asserts, exceptions and warnings to a per-session text file in the temp Log
 * folder. Each entry is followed by a snapshot of app version, device, scene, user, play time and
 * download-cache state. Open subscribes LogCallback to Unity's log event, and on the first Open in
 * the process it runs OpenOnetime to set the file path, the play-time origin and the entry budget;
 * Close unsubscribes. LogCallback passes each qualifying message to GetErrorComment, which refills
 * one shared StringBuilder and returns the text to append. CaptureWWWFileRamUsage works separately
 * and prints the cached entries to the Unity console.
 */
using UnityEngine ;
using System ;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Quaretra
{
    public static class DebugControl
    {
        #region Property

        /// <summary>
        /// True between Open and Close; Close checks it so the callback is removed only when it was
        /// added.
        /// </summary>
        public static bool IsOpened { get; private set; }

        #endregion //Property

        #region Function

        #region Open/Close
        /// <summary>
        /// Closing first drops any earlier subscription, so calling Open twice leaves LogCallback
        /// attached once and each message is written once.
        /// </summary>
        public static void Open()
        {
            //닫는다
            Close();

            //활성화
            IsOpened = true;

            //첫실행 여부
            if (true == IsFirstOpen)
            {
                // IsFirstOpen is never set back to true, so OpenOnetime runs once per process.
                // Reopening after Close keeps the same file, play-time origin and remaining entry
                // budget.
                IsFirstOpen = false;
                OpenOnetime();
            }

            // Subscribing only after OpenOnetime means ErrorLogSB and the file path are set before
            // the first message can arrive.
            Application.logMessageReceived += LogCallback;
        }

        public static void Close()
        {
            if (true == IsOpened)
            {
                IsOpened = false;

                Application.logMessageReceived -= LogCallback;
            }
        }
        #endregion //Open/Close

        #region LogPlayTime
        /// <summary>
        /// Platform time in milliseconds at the first Open. GetErrorComment subtracts it and
        /// multiplies by 0.001, so 90500 ms elapsed is written as 90.5 sec.
        /// </summary>
        static ulong LogPlayTime = 0;
        #endregion

        #region OpenOnetime
        static bool IsFirstOpen = true;
        public static void OpenOnetime()
        {
            LogPlayTime = SEQ.seq.seq_platform_time_ms();

            //시간 파일명
            DateTime time = DateTime.UtcNow;
            // Date parts are not zero-padded, so an hour of 9 gives "9", not "09"; the mark goes
            // between "ss_error" and ".txt" in the file name.
            string timemark = string.Format(".{0}.{1}.{2}.{3}.{4}.{5}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);

            //Temp/Log 폴더 만들기
            string path = string.Format("{0}/Log", UnityPath.TempPath);
            // Creating the folder here lets File.AppendAllText in LogCallback rely on it existing.
            if (false == System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

            //에러 로그
            ErrorLogFilePath = string.Format("{0}/ss_error{1}.txt", path, timemark);
            ErrorLogSB = new StringBuilder(1024);
            // Allows 200 entries for the session; because this runs once, that is 200 for the
            // whole process.
            ErrorLogLimit = 200;
        }
        #endregion

        #region Log
        /// <summary>
        /// Empty until OpenOnetime fills it.
        /// </summary>
        private static string ErrorLogFilePath = string.Empty;
        static StringBuilder ErrorLogSB = null;
        static int ErrorLogLimit = 200;
        /// <summary>
        /// Only Error, Assert, Exception and Warning messages reach the file. Plain Log messages,
        /// including the one CaptureWWWFileRamUsage prints, are dropped.
        /// </summary>
        static void LogCallback(string condition, string stackTrace, LogType type)
        {
            // Nothing is written outside play mode, for example in the editor.
            if (false == Application.isPlaying)
                return;

            if (LogType.Error == type ||
                LogType.Assert == type ||
                LogType.Exception == type ||
                LogType.Warning == type)
            {
                // Any failure while building or appending is swallowed, so this handler never
                // throws back into Unity's logging.
                try
                {
                    string comment = GetErrorComment(condition, stackTrace, type);
                    // An empty comment means the budget is spent, so nothing is appended.
                    if (false == string.IsNullOrEmpty(comment))
                    {
                        // AppendAllText opens, writes and closes the file for each message, and
                        // creates the file on the first one.
                        File.AppendAllText(ErrorLogFilePath, comment);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns an empty string once the 200-entry budget is used up; otherwise it decrements
        /// the budget and builds one entry in the reused ErrorLogSB. Each section has its own try,
        /// so a failing source drops only its own line and the rest of the entry still comes out.
        /// </summary>
        private static string GetErrorComment(string log, string stackTrace, LogType type)
        {
            if (0 >= ErrorLogLimit)
                return string.Empty;
            ErrorLogLimit--;

            //sb.Length = 0
            ErrorLogSB.Length = 0;

            //COMMENT
            try { ErrorLogSB.Append("\r\n----------"); } catch (Exception) { }
            try { ErrorLogSB.Append("\r\n* state:").Append(type); } catch (Exception) { }
            try { ErrorLogSB.Append("\r\n* log:").Append(log); } catch (Exception) { }

            //CALLSTACK
            try
            {
                try { ErrorLogSB.Append("\r\n* callstack:"); } catch (Exception) { }
                // Splitting on '\n' keeps each frame's position as its index. Empty pieces, such
                // as the one after a trailing newline, are skipped, but their numbers are not
                // reused, so the indices can have gaps.
                string[] stackList = stackTrace.Split('\n');
                for (int n = 0; n < stackList.Length; n++)
                {
                    if (string.IsNullOrEmpty(stackList[n]))
                        continue;

                    try { ErrorLogSB.Append("\r\n    [").Append(n).Append("] ").Append(stackList[n]); } catch (Exception) { }
                }
            }
            catch (Exception) { }

            //TIME
            try { ErrorLogSB.Append("\r\n* date(utc):").Append(DateTime.UtcNow); }
            catch (Exception) { }

            //TERMINAL
            try
            {
                ErrorLogSB.Append("\r\n* version:").Append(VersionControl.VersionStringDevelopment)
                            .Append(", os:").Append(Application.platform)
                            .Append(", device:").Append(SystemInfo.deviceModel)
                            .Append(", type:").Append(SystemInfo.deviceType)
                            .Append(", name:").Append(SystemInfo.deviceName);
            }
            catch (Exception) { }

            //ASSET
            try
            {
                ErrorLogSB.Append("\r\n* asset:").Append(VersionControl.VersionServer)
                        .Append(", i:").Append(AssetControl.InstalledAssetVersion);
            }
            catch (Exception) { }

            //SCENE
            try { ErrorLogSB.Append("\r\n* scene:").Append(SceneControl.SceneId); }
            catch (Exception) { }

            //USER
            try
            {
                // Read under the "User_Id" key; an unset or empty value is written as "null".
                string user = PlayerPrefs.GetString("User_Id", string.Empty);
                try { ErrorLogSB.Append("\r\n* user:").Append(string.IsNullOrEmpty(user) ? "null" : user); }
                catch (Exception) { }
            }
            catch (Exception) { }

            //PLAYTIME
            try { ErrorLogSB.Append("\r\n* playtime:").Append((float)(SEQ.seq.seq_platform_time_ms() - LogPlayTime) * 0.001f).Append(" sec"); }
            catch (Exception) { }

            //ERROR
            try { ErrorLogSB.Append("\r\n* restart:").Append(Restart.Generation); }
            catch (Exception) { }

            //WWWFILE
            try
            {
                // WeightCurrent is divided by 1024 twice for the MB figure, so 3145728 prints as
                // 3. A null map prints zeros in the same format, so the line is always present.
                if (null != Ext.Unity3D.Cdn.WWWFile.RamCacheMap)
                {
                    try
                    {
                        ErrorLogSB.Append("\r\n* wwwfile.ramcache size:").Append((float)Ext.Unity3D.Cdn.WWWFile.RamCacheMap.WeightCurrent / 1024f / 1024f)
                                  .Append(" MB, count:").Append(Ext.Unity3D.Cdn.WWWFile.RamCacheMap.Count)
                                  .Append(", commited:").Append(Ext.Unity3D.Cdn.WWWFile.RamCacheMap.CommitCount);
                    }
                    catch (Exception) { }
                }
                else
                {
                    try { ErrorLogSB.Append("\r\n* wwwfile.ramcache size:0 MB, count:0, commited:0"); }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }

            //WORKER
            try
            {
                // Writes one line per load worker with its state and queued count. A null slot
                // prints "null" and a null list prints 0. Each worker has its own try, so one bad
                // slot does not end the loop.
                if (null != Ext.Unity3D.Cdn.WWWFile.LoadList)
                {
                    for (int n = 0; n < Ext.Unity3D.Cdn.WWWFile.LoadList.Length; n++)
                    {
                        try
                        {
                            ErrorLogSB.Append("\r\n* wwwfile.worker[").Append(n).Append("]:");
                            if (null != Ext.Unity3D.Cdn.WWWFile.LoadList[n])
                            {
                                Ext.Unity3D.Cdn.WWWFile.LoadWorker worker = Ext.Unity3D.Cdn.WWWFile.LoadList[n];
                                ErrorLogSB.Append(worker.state).Append(", count:");
                                if (null != worker.list)
                                {
                                    ErrorLogSB.Append(worker.list.Count);
                                }
                                else
                                {
                                    ErrorLogSB.Append('0');
                                }
                            }
                            else
                            {
                                ErrorLogSB.Append("null");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                // The solo line appears only when SoloList exists.
                if (null != Ext.Unity3D.Cdn.WWWFile.SoloList)
                {
                    try { ErrorLogSB.Append("\r\n* wwwfile.worker(solo):").Append(Ext.Unity3D.Cdn.WWWFile.SoloList.Count); }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }

            //END
            try { ErrorLogSB.Append("\r\n"); } catch (Exception) { }

            // ToString returns a new string, so the next call can clear ErrorLogSB without
            // changing text already returned.
            return ErrorLogSB.ToString();
        }
        #endregion

        #region WWWFile Usage

        /// <summary>
        /// Builds a header with count/capacity and weight/capacity in MB, then one line per cached
        /// entry with its reference count and key. Foreground entries are tagged "c" and Background
        /// entries "u". One counter runs across both lists, so the Background indices continue
        /// after the Foreground ones. If the map is null, an empty message is logged.
        /// </summary>
        public static void CaptureWWWFileRamUsage()
        {
            //SB
            StringBuilder ramusage = new StringBuilder(1024);

            //RAM INFO
            int count = 0;
            Ext.Collection.PoolDictionary<string, Ext.Unity3D.Cdn.WWWFile.Data> ramCacheMap = Ext.Unity3D.Cdn.WWWFile.RamCacheMap;
            if (null != ramCacheMap)
            {
                ramusage.Append("count:").Append(ramCacheMap.Count).Append("/").Append(ramCacheMap.Capacity)
                .Append(", weight:").Append(ramCacheMap.WeightCurrent / 1024f / 1024f).Append('/').Append(ramCacheMap.WeightCapacity / 1024f / 1024f)
                .Append(" MB\n");

                //FOREGROUND
                if (null != ramCacheMap.Foreground)
                {
                    foreach (KeyValuePair<string, Ext.Collection.PoolDictionary<string, Ext.Unity3D.Cdn.WWWFile.Data>.RefData> localdata in ramCacheMap.Foreground)
                    {
                        var dataref = localdata.Value;
                        // Example: the third Foreground entry, holding two references, logs "c[2,
                        // r:2]:" followed by its key.
                        ramusage.Append("c[").Append(count++).Append(", r:").Append(dataref.RefCount).Append("]:").Append(dataref.Key).Append("\n");
                    }
                }

                //BACKGROUND
                if (null != ramCacheMap.Background)
                {
                    foreach (Ext.Collection.PoolDictionary<string, Ext.Unity3D.Cdn.WWWFile.Data>.RefData localdata in ramCacheMap.Background)
                    {
                        ramusage.Append("u[").Append(count++).Append(", r:").Append(localdata.RefCount).Append("]:").Append(localdata.Key).Append("\n");
                    }
                }
            }

            //LOG
            UnityEngine.Debug.Log(ramusage.ToString());
        }

        #endregion

        #endregion //Function
    }
}
