/*
 * Drives the profile screen's name card: it sets the three change-button captions, and it flips or
 * scales the card by playing one of two clips on a shared Animation. Reverse uses
 * "namecard_rotate" and Expand uses "namecard_scale". Each sets the clip's speed to +1 or -1 and,
 * when the animation is already running, keeps its current position, so the motion turns around
 * midway instead of jumping. Expand runs its callback at once when growing, but when shrinking it
 * waits in a coroutine until the animation stops.
 */
using Ext;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 프로필 메인 뷰.
    /// </summary>
    public class ProfileMainView : View
    {
        #region 변수

        // 프로필 변경 버튼
        [SerializeField]
        private ExpandButton btnProfileChange;
        // 닉네임 변경 버튼
        [SerializeField]
        private ExpandButton btnNicknameChange;
        // 한마디 변경 버튼
        [SerializeField]
        private ExpandButton btnConditionChange;
        // 명함
        [SerializeField]
        private NameCardView nameCardView;
        // 명함 애니메이션
        [SerializeField]
        private Animation nameCardAnim;

        #endregion

        #region 프로퍼티 (Unity Editor)



        #endregion

        #region 프로퍼티

        /// <summary>
        /// 명함 표시 영역
        /// </summary>
        public NameCardView NameCardView
        {
            get { return nameCardView; }
        }

        /// <summary>
        /// 명함 애니메이션.
        /// </summary>
        public Animation NameCardAnim
        {
            get { return nameCardAnim; }
        }

        #endregion

        #region 델리게이트



        #endregion

        #region 이벤트



        #endregion

        #region 메서드

        /// <summary>
        /// 초기화 한다.
        /// </summary>
        public void Initialize(Param p)
        {
            // The captions are copied straight from the param; no reference to the param is kept.
            btnProfileChange.Text = p.profileChangeText;
            btnNicknameChange.Text = p.nicknameChangeText;
            btnConditionChange.Text = p.conditionChangeText;
        }

        /// <summary>
        /// 명함 뒤집기.
        /// </summary>
        /// <param name="isReverse">앞면 여부</param>
        public void Reverse(bool isReverse)
        {
            // Makes the rotate clip the default clip, so ForcePlay acts on it rather than on the
            // scale clip that Expand may have left.
            nameCardAnim.clip = nameCardAnim["namecard_rotate"].clip;
            AnimationState animationState = nameCardAnim["namecard_rotate"];
            if (isReverse)
            {
                // Forward play turns the card over; speed -1 runs the same clip backwards to turn
                // it back.
                animationState.speed = 1;
                // The self-assignment keeps the position of a running animation, so a flip
                // requested mid-turn reverses from where it is. When idle, forward play starts at
                // 0 and backward play at 1, the clip's two ends.
                if (nameCardAnim.isPlaying)
                    animationState.normalizedTime = animationState.normalizedTime;
                else
                    animationState.normalizedTime = 0f;
            }
            else
            {
                animationState.speed = -1;
                if (nameCardAnim.isPlaying)
                    animationState.normalizedTime = animationState.normalizedTime;
                else
                    animationState.normalizedTime = 1f;
            }
            // Playback starts only after the clip, speed and time have all been set.
            nameCardAnim.ForcePlay(false);
        }

        /// <summary>
        /// 명함 축소/확대.
        /// </summary>
        /// <param name="isExpand">축소 여부</param>
        /// <param name="callback">콜백</param>
        public void Expand(bool isExpand, Action callback)
        {
            nameCardAnim.clip = nameCardAnim["namecard_scale"].clip;
            // Looks the state up by the clip's name, which after the line above is the scale clip.
            AnimationState animationState = nameCardAnim[nameCardAnim.clip.name];
            if (isExpand)
            {
                animationState.speed = 1;
                if (nameCardAnim.isPlaying)
                    animationState.normalizedTime = animationState.normalizedTime;
                else
                    animationState.normalizedTime = 0f;

                // On expand the callback fires right away, before the grow animation has played.
                if (callback != null)
                    callback();
            }
            else
            {
                animationState.speed = -1;
                if (nameCardAnim.isPlaying)
                    animationState.normalizedTime = animationState.normalizedTime;
                else
                    animationState.normalizedTime = 1f;

                // The signal reports cancelled once this view compares equal to null, which for a
                // Unity object includes after it has been destroyed; the pending callback is then
                // dropped instead of running against a destroyed view.
                CancellableSignal cancellableSignal = new CancellableSignal(() => this == null);
                CoroutineTaskManager.AddTask(OnTask(cancellableSignal, callback));
            }

            nameCardAnim.ForcePlay(false);
        }

        /// <summary>
        /// Waits for the shrink animation to finish, then runs the callback.
        /// </summary>
        private IEnumerator OnTask(CancellableSignal signal, Action callback)
        {
            do
            {
                // The first yield comes before any check, so isPlaying is read only after the
                // ForcePlay that follows AddTask has started the clip.
                yield return null;

                // Checked every frame, so destroying the view mid-animation ends the coroutine
                // without calling back.
                if (CancellableSignal.IsCanceled(signal))
                    yield break;
            } while (nameCardAnim.isPlaying);

            if (callback != null)
                callback();
        }
        #endregion

        // 파라미터
        public class Param : IDisposable
        {
            // 프로필 변경 텍스트
            public string profileChangeText;
            // 닉네임 변경 텍스트
            public string nicknameChangeText;
            // 한마디 변경 텍스트
            public string conditionChangeText;

            /// <summary>
            /// Clears the three caption strings.
            /// </summary>
            public void Dispose()
            {
                profileChangeText = null;
                nicknameChangeText = null;
                conditionChangeText = null;
            }
        }
    }
}
