/*
 * Plays a timed splash sequence while a coroutine loads built-in configuration and locale data,
 * then opens the Title scene. OnOpen starts the loader and enters Ready. Each state registers a
 * state task whose condition moves it on: Ready after 0.3 seconds, Play after 7 seconds or once
 * the view stops playing, and Wait once isAllCompleted is set. Complete then opens the title. The
 * loader and the state chain share only isAllCompleted, so the title opens only after the load
 * callback has run, whether it succeeded or failed.
 */
using System;
using System.Collections;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;

namespace Quaretra
{
    public class SplashScene : Scene
    {
        private SplashView sceneView;

        private float readyStart = 0;
        private float readyWaitDelay = 0.3f;

        private float timeOutStart = 0;
        private float timeOutDelay = 7.0f;

        /// <summary>
        /// Written only by the load callback and read by the Wait state's task.
        /// </summary>
        private bool isAllCompleted = false;

        public SplashScene()
        {
        }

        override protected void OnOpen()
        {
            SleepTimeoutWrapper.SetNeverSleep();

            SceneControl.IsEnableBackButton = false;

            this.sceneView = (SplashView)base.SceneViewComponent;
            // The signal counts as canceled once the scene is no longer opened, which lets the
            // loader stop waiting after the scene closes.
            CoroutineTaskManager.AddTask(this.LoadBuiltIn(new CancellableSignal(() => { return false == this.IsOpened; })));

            this.SetStateReady();
        }

        override protected void OnClose()
        {
            this.sceneView = null;

            SceneControl.IsUpdateGC = true;
        }

        private void SetStateReady()
        {
            this.SetState(StateType.Ready);

            this.readyWaitDelay = 0.3f;
            this.readyStart = Time.time;
            this.AddStateTask(() =>
            {
                // Despite its name this is elapsed time. For example, a start at 10.0 and a
                // current time of 10.3 give 0.3, which meets the delay.
                float remaining = (Time.time - readyStart);
                if (remaining >= this.readyWaitDelay)
                {
                    this.SetStatePlay();
                }
            });
        }

        private void SetStatePlay()
        {
            this.SetState(StateType.Play);

            this.timeOutDelay = 7.0f;
            this.timeOutStart = Time.time;
            this.sceneView.Play = true;

            this.AddStateTask(() =>
            {
                float remaining = (Time.time - timeOutStart);
                // Play ends on timeout or as soon as the view clears its Play flag, whichever
                // comes first.
                if (remaining >= this.timeOutDelay || false == this.sceneView.Play)
                {
                    this.SetStateWait();
                }
            });
        }

        private void SetStateWait()
        {
            this.SetState(StateType.Wait);

            this.AddStateTask(() =>
            {
                if (true == this.isAllCompleted)
                {
                    this.SetStateComplete();
                }
            });
        }

        private void SetStateComplete()
        {
            this.SetState(StateType.Complete);

            this.SetStateOpenScene(SceneControl.SCENE_TYPE.Title);
        }

        private IEnumerator LoadBuiltIn(CancellableSignal signal)
        {
            // Waits at least one frame, then polls each frame until the network layer reports
            // done. A cancel exits here without loading and without setting isAllCompleted.
            do
            {
                yield return 0;
                if (CancellableSignal.IsCanceled(signal))
                {
                    yield break;
                }
            }
            while (NetworkControl.IsDone == false);

            string url = VersionControl.BuiltInAddress;
            // An empty configured address is replaced by a fixed one, so the download path is
            // always built from a non-empty URL.
            if (string.IsNullOrEmpty(url))
            {
                url = "http://unknown-service-provider.empty-url-exception.com/unknwon/data.json?b=1";
            }


            // The version passed to the loader is the URL's query text.
            var path = new WWWFile.DownloadPath(WWWFile.TYPE.BUILT_IN, url, AssetPathControl.PATH_FILE_ASSET_BUILT_IN, Ext.String.UriQuery.ExtractQueryText(url), true);
            WWWFile.LoadFrom_File_or_Location(WWWFile_DownloadPathExternalInterface.Type(path), WWWFile_DownloadPathExternalInterface.FilePath(path), WWWFile_DownloadPathExternalInterface.Version(path), WWWFile_DownloadPathExternalInterface.Locations(path), 16u, Ext.Unity3D.Cdn.WWWFile.ORDER.NETWORK_CACHE_FILE, (Ext.Unity3D.Cdn.WWWFile.Result ret) =>
            {
                if (ret.Value.IsSucceed == true)
                {
                    string value = null;
                    try
                    {
                        value = ret.Value.Utf8;

                        // The root must be a JSON object with config, locale and popupLocale
                        // arrays. A missing key or a wrong shape throws, is logged below, and
                        // leaves the later storages unopened.
                        var result = (JObject)JsonConvert.DeserializeObject(value);

                        var config = result["config"].ToObject<GameConfigData[]>();
                        var localeList = result["locale"].ToObject<LocaleData[]>();
                        var popupList = result["popupLocale"].ToObject<PopupLocaleData[]>();

                        // Each store is keyed by the entry's code64 under the "Asset" name.
                        Storage<long, GameConfigData>.Open(config, (GameConfigData v) => { return v.code64; }, "Asset");
                        Storage<long, LocaleData>.Open(localeList, (LocaleData v) => { return v.code64; }, "Asset");
                        Storage<long, PopupLocaleData>.Open(popupList, (PopupLocaleData v) => { return v.code64; }, "Asset");

                        // Runs only after all three storages are filled.
                        LocaleControl.Open();
                    }
                    catch (Exception e)
                    {
                        Ext.Debugging.DebugX.LogWarning(e);
                    }
                }
                // Set outside the success branch, so a failed download or parse still lets Wait
                // advance to Complete.
                this.isAllCompleted = true;
            });
        }


        public enum StateType
        {
            Ready = 0,
            Play,
            Wait,
            Complete
        }
    }
}
