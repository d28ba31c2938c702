/*
 * Plays the weekly league result animation and keeps the popup from being dismissed until it ends.
 * OnBuild fills the result item and the current league in slot 1. It picks the promote or degrade
 * clip, fills slot 0 or slot 2 with the new league, and then starts a coroutine task that
 * re-enables OK and back once the animation stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.UI;

namespace Quaretra
{
    public class LeagueWeeklyResultPopup : Popup
    {
        public class Param : Popup.Param
        {          
            public LeagueWeeklyResultItemView.Param itemParam;
            public LeagueView.Param currentLeagueParam;
            public LeagueView.Param updateLeagueParam;
            
            public LeagueResult result;
        }

        [SerializeField]
        Animation anim;
        [SerializeField]
        AnimationClips animClip;

        [SerializeField]
        LeagueWeeklyResultItemView item;

        [SerializeField]
        LeagueView[] leagues;

        [SerializeField]
        GameObject bronzeEffect;
        [SerializeField]
        GameObject silverEffect;
        [SerializeField]
        GameObject goldEffect;

        public enum LeagueResult
        {
            Promote,
            Degrade
        }

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            item.Refresh(p.itemParam);
            leagues[1].Refresh(p.currentLeagueParam);

            switch (p.result)
            {
                case LeagueResult.Promote:
                    anim.clip = animClip.AniClips[0];

                    leagues[0].Refresh(p.updateLeagueParam);

                    // Icon indices 0 to 2 show the bronze effect, 3 to 5 silver and 6 to 8 gold;
                    // any other index shows none.
                    switch (p.updateLeagueParam.leagueIconIndex)
                    {
                        case 0 :case 1  : case 2:
                            bronzeEffect.gameObject.SetActive(true);
                            break;
                        case 3: case 4: case 5:
                            silverEffect.gameObject.SetActive(true);
                            break;
                        case 6: case 7: case 8:
                            goldEffect.gameObject.SetActive(true);
                            break;
                    }
                    break;
                case LeagueResult.Degrade:
                    anim.clip = animClip.AniClips[1];

                    leagues[2].Refresh(p.updateLeagueParam);
                    break;
            }
            // OK and back stay locked while the animation plays; OnTask releases them.
            BtnOkEnable = false;
            paramBuffer.backBtnLock = true;

            anim.ForcePlay(true);

            // The signal's condition turns true once the popup is destroyed, because Unity's ==
            // reports a destroyed object as null, and that lets the task stop.
            CoroutineTaskManager.AddTask(
             OnTask(
                 new CancellableSignal(
                     () => this == null)));
        }

        private IEnumerator OnTask(CancellableSignal signal)
        {
            WaitForEndOfFrame wfef = new WaitForEndOfFrame();

            // The do-while waits at least one frame before reading isPlaying. If the task is
            // canceled, it ends without restoring the buttons.
            do
            {
                yield return wfef;

                if (CancellableSignal.IsCanceled(signal))
                {
                    yield break;
                }

            } while (anim.isPlaying);
            BtnOkEnable = true;
            paramBuffer.backBtnLock = false;
        }

    }

}
