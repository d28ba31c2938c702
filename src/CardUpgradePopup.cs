/*
 * Runs the card upgrade popup. OnBuild shows the card and the single material and sets state to
 * Wait. An OK click in Wait while no clip is playing raises Execute with this popup. RefreshResult
 * stores the upgraded card data in Param, refreshes the level and ability views and starts OnTask.
 * OnTask plays clip 0 (combine), then clip 1 (result) together with the card's grade animation,
 * with the buttons and back locked until both clips end.
 */
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 카드 승급 팝업
    /// </summary>
    public class CardUpgradePopup : Popup
    {
        public class Param : Popup.Param
        {
            public CardLargeView.Param cardParam;
            public CardLargeView.Param materialParam;
            public bool isNotice;
            public string noticeText;
        }

        public enum EventType
        {
            Wait,
            Execute,
        }

        [SerializeField]
        private AnimationClips animClips;

        [SerializeField]
        private CardLargeView card;

        [SerializeField]
        private RectTransform halo;

        [SerializeField]
        private RectTransform combine;

        [SerializeField]
        private CardLargeView material;

        [SerializeField]
        private RectTransform result;

        [SerializeField]
        private CardLevelView level;

        [SerializeField]
        private CardAbilityView ability;

        [SerializeField]
        private Text notice;

        private EventType state;

        #region
        protected override void OnBuild()
        {
            base.OnBuild();

            var param = (Param)paramBuffer;
            state = EventType.Wait;

            halo.gameObject.SetActive(false);
            combine.gameObject.SetActive(true);
            result.gameObject.SetActive(false);
            card.Refresh(param.cardParam);
            material.Refresh(param.materialParam);

            notice.gameObject.SetActive(param.isNotice);
            notice.text = param.noticeText;

            // The handler reads cardParam from the Param object when the event fires rather than
            // when it is built. After RefreshResult has replaced it, event 0 therefore shows the
            // upgraded card.
            animClips.EventListener += idx =>
            {
                switch (idx)
                {
                    case 0:
                        card.Refresh(param.cardParam);
                        break;

                    case 1:
                        PlaySound(SoundType.CardLevelupResult);
                        break;
                }
            };
        }

        /// <summary>
        /// Returns false only when an OK click in Wait, with no clip playing, raises Execute. Every
        /// other click returns true.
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
                        DoEvent(EventType.Execute, this);
                        return false;
                    }
                }
            }

            return true;
        }

        public void RefreshResult(CardLargeView.Param cardParam, CardLevelView.Param levelParam, CardAbilityView.Param abilityParam, CardGrade grade)
        {
            var p = (Param)paramBuffer;
            // This has to be written before OnTask starts, because clip 0's event index 0
            // refreshes the card from this field.
            p.cardParam = cardParam;

            level.Refresh(levelParam);
            ability.Refresh(abilityParam);

            var signal = new CancellableSignal(() => this == null);
            CoroutineTaskManager.AddTask(OnTask(grade, signal));
        }

        /// <summary>
        /// Sets state to Execute and hides OK and cancel with back locked. It waits at least one
        /// frame and then until the combine clip stops, swaps to the result panel, plays the result
        /// clip together with the card's grade animation and waits again. Finally it shows a
        /// centred OK and unlocks back. It ends early if the popup is destroyed.
        /// </summary>
        private IEnumerator OnTask(CardGrade grade, CancellableSignal signal)
        {
            state = EventType.Execute;

            BtnOkVisible = false;
            BtnCancelVisible = false;
            paramBuffer.backBtnLock = true;

            animClips.SetClip(0);
            Ext.Unity3D.UnityExtension.ForcePlay(animClips.Ani);

            do
            {
                yield return null;
                if (signal.IsCanceled())
                    yield break;
            }
            while (animClips.Ani.isPlaying);

            combine.gameObject.SetActive(false);
            result.gameObject.SetActive(true);

            animClips.SetClip(1);
            Ext.Unity3D.UnityExtension.ForcePlay(animClips.Ani);
            card.ShowAnimation(grade);
            do
            {
                yield return 0;
                if (signal.IsCanceled())
                    yield break;
            }
            while (animClips.Ani.isPlaying);

            BtnOkVisible = true;
            btnOk.CachedRectTransform.SetAnchoredPositionX(0f);
            paramBuffer.backBtnLock = false;
        }
        #endregion
    }
}
