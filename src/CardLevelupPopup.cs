/*
 * Runs the card level-up popup. OnBuild shows the target card and the material cards and sets
 * state to Wait. An OK click in Wait while no clip is playing raises the Execute event with this
 * popup and keeps it from the default handling. RefreshResult then fills the bonus, level and
 * ability views and starts OnTask. OnTask plays a combine clip chosen by material count, then a
 * result clip chosen by bonus count, with OK, cancel and back locked until both finish.
 */
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 카드 레벨업 팝업
    /// </summary>
    public class CardLevelupPopup : Popup
    {
        public class Param : Popup.Param
        {
            public CardLargeView.Param cardParam;
            public List<CardLargeView.Param> materialParams;
            public int materialCount;
            public bool isNotice;
            public string noticeText;
        }

        [Serializable]
        public class Material
        {
            public RectTransform rectTransform;
            public CardLargeView card;
        }

        public enum EventType
        {
            Wait,
            Execute,
        }

        [SerializeField]
        private AnimationClips animClips;

        /// <summary>
        /// Clip index of the combine animation for one material. OnTask adds materialParams.Count -
        /// 1, so three materials with the default 0 play clip 2.
        /// </summary>
        [SerializeField]
        private int combineStartIndex = 0;

        [SerializeField]
        private CardLargeView card;

        [SerializeField]
        private RectTransform halo;

        [SerializeField]
        private RectTransform combine;

        [SerializeField]
        private RectTransform arrow;

        [SerializeField]
        private List<Material> materials;

        /// <summary>
        /// Clip index of the result animation for one bonus. With the default 5, two bonuses play
        /// clip 6.
        /// </summary>
        [SerializeField]
        private int resultStartIndex = 5;

        [SerializeField]
        private RectTransform result;

        [SerializeField]
        private CardLevelupBonusView[] bonus;

        [SerializeField]
        private CardLevelView level;

        [SerializeField]
        private CardAbilityView ability;

        [SerializeField]
        private Text notice;

        /// <summary>
        /// Stays Wait until OnTask starts and then becomes Execute, so later OK clicks no longer
        /// raise the Execute event again.
        /// </summary>
        private EventType state;

        #region
        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;
            var index = p.materialParams.Count - 1;
            state = EventType.Wait;

            halo.gameObject.SetActive(false);
            combine.gameObject.SetActive(true);
            result.gameObject.SetActive(false);
            card.Refresh(p.cardParam);
            // Shifts the arrow left 6 units for each material beyond the first: one material gives
            // 0 and three give -12.
            arrow.SetAnchoredPositionX(index * -6f);
            for (var i = 0; i < materials.Count; ++i)
            {
                var material = materials[i];
                if (material == null)
                    continue;

                // Material slots beyond the given params are hidden. Params beyond materials.Count
                // are not shown.
                if (i < p.materialParams.Count)
                {
                    material.rectTransform.gameObject.SetActive(true);
                    material.card.Refresh(p.materialParams[i]);
                }
                else
                {
                    material.rectTransform.gameObject.SetActive(false);
                }
            }

            notice.gameObject.SetActive(p.isNotice);
            notice.text = p.noticeText;

            animClips.EventListener += idx =>
            {
                PlaySound(SoundType.CardLevelupResult);
            };
        }

        /// <summary>
        /// Returns false only when it raises Execute, which happens for an OK click while in Wait
        /// and with no clip playing. Every other click returns true.
        /// </summary>
        protected override bool OnClickOverride(GameObject go)
        {
            var p = (Param)paramBuffer;
            var ret = retBuffer;
            if (ret.isOk)
            {
                if (state == EventType.Wait)
                {
                    if (!animClips.Ani.isPlaying)
                    {
                        notice.gameObject.SetActive(false);
                        // The popup passes itself so the handler can call RefreshResult on it.
                        DoEvent(EventType.Execute, this);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Bonus views beyond the given list are refreshed with null. The result clip offset is
        /// bonusParam.Count - 1.
        /// </summary>
        public void RefreshResult(List<CardLevelupBonusView.Param> bonusParam, CardLevelView.Param levelParam, CardAbilityView.Param abilityParam)
        {
            var p = (Param)paramBuffer;
            var index = bonusParam.Count - 1;

            for (var i = 0; i < bonus.Length; ++i)
            {
                var item = bonus[i];
                if (item == null)
                    continue;

                item.Refresh(i < bonusParam.Count ? bonusParam[i] : null);
            }

            level.Refresh(levelParam);
            ability.Refresh(abilityParam);

            // The signal cancels the animation coroutine once the popup object has been destroyed.
            var signal = new CancellableSignal(() => this == null);
            CoroutineTaskManager.AddTask(OnTask(index, signal));
        }

        private IEnumerator OnTask(int resultIndex, CancellableSignal signal)
        {
            var param = (Param)paramBuffer;
            var combinIndex = param.materialParams.Count - 1;

            state = EventType.Execute;

            BtnOkVisible = false;
            BtnCancelVisible = false;
            paramBuffer.backBtnLock = true;
            // The sound is offset from CardLevelupCombine1 by the material count, which relies on
            // the combine sound values being consecutive in SoundType.
            PlaySound(SoundType.CardLevelupCombine1 + combinIndex);
            animClips.SetClip(combineStartIndex + combinIndex);
            Ext.Unity3D.UnityExtension.ForcePlay(animClips.Ani);

            // The do-while yields at least one frame after ForcePlay before it checks isPlaying.
            do
            {
                yield return null;
                if (signal.IsCanceled())
                    yield break;
            }
            while (animClips.Ani.isPlaying);

            combine.gameObject.SetActive(false);
            result.gameObject.SetActive(true);

            animClips.SetClip(resultStartIndex + resultIndex);
            Ext.Unity3D.UnityExtension.ForcePlay(animClips.Ani);
            do
            {
                // Yielding 0 waits one frame, the same as yielding null.
                yield return 0;
                if (signal.IsCanceled())
                    yield break;
            }
            while (animClips.Ani.isPlaying);

            // Only OK comes back, centred. Cancel stays hidden, and back is unlocked.
            BtnOkVisible = true;
            btnOk.CachedRectTransform.SetAnchoredPositionX(0f);
            paramBuffer.backBtnLock = false;
        }
        #endregion
    }
}
