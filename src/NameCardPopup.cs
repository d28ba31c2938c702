/*
 * Shows a name card and lets the user flip it with an animation. OnBuild passes the card data from
 * Param to the NameCardView. OnReverse toggles isReverse, and Reverse then plays the rotate clip
 * forward or backward to match.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.Unity3D;
using Ext;
using Mina.Wrapper;

namespace Quaretra
{
    /// <summary>
    /// 명함 보기
    /// </summary>
    public class NameCardPopup : Popup
    {
        #region SubClass
        public class Param : Popup.Param
        {
            public NameCardView.Param nameCardParam;
        }
        #endregion

        #region Fields
        [SerializeField]
        private NameCardView nameCard;

        [SerializeField]
        private Animation nameCardAnim;

        /// <summary>
        /// Flip state, starting false and inverted on every OnReverse call.
        /// </summary>
        private bool isReverse;
        #endregion

        public NameCardPopup()
            : base()
        {
            
        }

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;
            
            SetNamecard(param);
        }

        public void SetNamecard(Param p)
        {
            nameCard.Refresh(p.nameCardParam);
        }

        public void OnReverse()
        {
            SoundFx.Play(AssetPathControl.SOUND_SLIDE_SCROLL);

            isReverse = !isReverse;

            Reverse(isReverse);
        }

        /// <summary>
        /// 명함 회전으로 상세보기
        /// </summary>
        /// <param name="isReverse">true: 회전, false:회전해제</param>
        private void Reverse(bool isReverse)
        {
            nameCardAnim.clip = nameCardAnim["namecard_rotate"].clip;

            var anim = nameCardAnim["namecard_rotate"];

            // Forward plays at speed 1 from the start and backward at speed -1 from the end. If
            // the clip is still running, its current time is kept, so a tap mid-flip turns around
            // from where it is: at 0.4 going forward, a tap runs it back from 0.4 to 0.
            if (isReverse)
            {
                anim.speed = 1.0f;

                if (nameCardAnim.isPlaying)
                {
                    anim.normalizedTime = anim.normalizedTime;
                }
                else
                {
                    anim.normalizedTime = 0;
                }
            }
            else
            {
                anim.speed = -1.0f;

                if (nameCardAnim.isPlaying)
                {
                    anim.normalizedTime = anim.normalizedTime;
                }
                else
                {
                    anim.normalizedTime = 1;
                }
            }

            UnityExtension.ForcePlay(nameCardAnim, false);
        }
    }
}
