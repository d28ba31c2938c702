/*
 * Downloads the full-size help images for the tutorial state given in its Param, in the built-in
 * language, and shows them in a help popup. A coroutine loads the images one at a time, yielding
 * each frame until the current load calls back. It keeps only the textures that loaded. Closing
 * the popup clears the stored load results and closes the presenter. GetCompleted and SetCompleted
 * keep a per-state flag in PlayerPrefs as a bool string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ext.Unity3D.Cdn;
using Ext.Collection;
using Ext.Unity3D;
using Mina.Wrapper;

namespace Quaretra
{
    public class TutorialHelpPresenter : IPresenter
    {
        public class Param : IPresenter.Param
        {
            public TutorialHelpControl.STATE state;
        }

        private TutorialHelpControl.STATE state;
        private List<WWWFile.Result> imageSaveResult;

        protected override void OnOpen()
        {
            TutorialHelpPresenter.Param prmInst;
            // paramBuffer must hold a TutorialHelpPresenter.Param, because prmInst is used without
            // a null check.
            prmInst = paramBuffer as TutorialHelpPresenter.Param;
            this.state = prmInst.state;

            List<WWWFile.DownloadPath> pathList = TutorialHelpControl.FindFullImages(state, LocaleControl.LanguageBuiltInType);

            LoadingIndicator.Active();
            CoroutineTaskManager.AddTask(OnTask(pathList, (textures) =>
            {
                LoadingIndicator.Complete();
                TutorialHelpPopup.Param popupParam = new TutorialHelpPopup.Param();
                popupParam.btnOkIsImage = true;
                popupParam.textures = textures;
                Popup.Open("Popup_Tutorial_Help", popupParam, (pop, btn) =>
                {
                    imageSaveResult.Clear();
                    imageSaveResult = null;
                    Close(true);
                });
            }));
        }

        private IEnumerator OnTask(List<WWWFile.DownloadPath> pathList, System.Action<List<Texture2D>> callback)
        {
            WaitForEndOfFrame wfef = new WaitForEndOfFrame();
            List<Texture2D> textures = new List<Texture2D>();
            // Keeps every load result until the popup closes, when the list is cleared and
            // released.
            imageSaveResult = new List<WWWFile.Result>();
            foreach (WWWFile.DownloadPath path in pathList)
            {
                // A flag per path, captured by the callback. The loop below waits for it to turn
                // false, so each load finishes before the next one starts.
                bool isWait = true;
                imageSaveResult.Add(WWWFile.LoadFrom_File_or_Location(
                    CdnControl.SAVE_TYPE,
                    path.FilePath(),
                    path.Version(),
                    path.Locations(),
                    16u,
                    WWWFile.ORDER.ASYNC,
                    (ret) =>
                    {
                        // Failed loads are skipped, so textures can be shorter than pathList and
                        // its positions need not line up with the paths.
                        if (ret.Value.IsSucceed == true)
                        {
                            textures.Add(ret.Value.Texture);
                        }
                        isWait = false;
                    }));

                while (isWait == true)
                {
                    yield return wfef;
                }
            }

            if (callback != null)
            {
                callback.Invoke(textures);
            }
        }

        private bool GetCompleted(TutorialHelpControl.STATE state)
        {
            string key = string.Format("tutorial_help_{0}", state.ToString());
            // A missing key reads as "False". A stored value that is not a bool string makes
            // bool.Parse throw.
            return bool.Parse(PlayerPrefs.GetString(key, bool.FalseString));
        }

        private void SetCompleted(TutorialHelpControl.STATE state, bool value)
        {
            string key = string.Format("tutorial_help_{0}", state.ToString());
            PlayerPrefs.SetString(key, value.ToString());
        }
    }
}
