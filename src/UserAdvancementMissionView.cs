/*
 * Shows one advancement mission row: a description, a value/max counter, a fill gauge, and either
 * a progress text or a completion animation. Refresh returns the mission's completion flag, or
 * false when no mission param is given; in that case the progress area and the animation are
 * hidden. Completed missions are dimmed to completeAlpha, while the others are drawn at full
 * opacity with the progress text.
 */
using Ext;
using Ext.Async;
using Ext.String;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 유저 장인 미션 뷰.
    /// </summary>
    public class UserAdvancementMissionView : View
    {
        #region 변수

        // 진행 기반
        [SerializeField]
        private GameObject progressBase;
        // 설명
        [SerializeField]
        private FlowTitle description;
        // 수치
        [SerializeField]
        private Text number;
        // 게이지 배경
        [SerializeField]
        private Image gaugeBackground;
        // 게이지 바
        [SerializeField]
        private Image gaugeBar;
        // 진행
        [SerializeField]
        private Text progress;
        // 완료 애니메이션
        [SerializeField]
        private Animation completeAnim;
        // 완료 시 투명도
        [SerializeField]
        private float completeAlpha;

        #endregion

        #region 프로퍼티 (Unity Editor)



        #endregion

        #region 프로퍼티



        #endregion

        #region 델리게이트



        #endregion

        #region 이벤트



        #endregion

        #region 메서드

        /// <summary>
        /// 화면에 표시한다.
        /// </summary>
        /// <param name="progress">진행 텍스트</param>
        /// <param name="param">파라미터</param>
        /// <returns>완료 여부</returns>
        public bool Refresh(string progress, Param param)
        {
            if (param != null)
            {
                description.SetText(param.description);
                string sValue = param.value.ToCommaSeparatedStringL();
                string sValueMax = param.valueMax.ToCommaSeparatedStringL();
                // The counter reads "value/max": value 30 and max 120 put the two formatted
                // numbers either side of a slash.
                number.text = string.Format("{0}/{1}", sValue, sValueMax);
                // Casting both to float gives a fraction: 30 of 120 fills 0.25 of the bar, where
                // integer division would give 0.
                gaugeBar.fillAmount = (float)param.value / (float)param.valueMax;
                // Completion comes only from the flag, not from value reaching valueMax.
                if (param.isCompleted)
                {
                    // 미션 수행율에 따른 처리
                    this.description.SetAlpha(completeAlpha);
                    this.number.SetAlpha(completeAlpha);
                    this.gaugeBackground.SetAlpha(completeAlpha);
                    this.gaugeBar.SetAlpha(completeAlpha);
                    this.progress.gameObject.SetActive(false);

                    // 애니메이션 처리
                    completeAnim.gameObject.SetActive(true);
                    // The animation object is shown for every completed mission, but it only plays
                    // when isAnimation is set.
                    if (param.isAnimation == true)
                        completeAnim.ForcePlay(true);
                }
                else
                {
                    // 미션 수행율에 따른 처리
                    this.description.SetAlpha(1f);
                    this.number.SetAlpha(1f);
                    this.gaugeBackground.SetAlpha(1f);
                    this.gaugeBar.SetAlpha(1f);
                    this.progress.gameObject.SetActive(true);
                    // The progress text comes from the separate argument, not from param.
                    this.progress.text = progress;

                    // 애니메이션 처리
                    completeAnim.gameObject.SetActive(false);
                }
                return param.isCompleted;
            }
            else
            {
                // A null param hides the whole progress area and the completion animation.
                progressBase.gameObject.SetActive(false);
                this.completeAnim.gameObject.SetActive(false);
                return false;
            }
        }

        #endregion

        // 파라미터
        public class Param
        {
            // 설명
            public string description;
            // 값
            public long value;
            // 최대 값
            public long valueMax;
            // 보상 획득
            public bool isCompleted;
            // 애니메이션 재생
            public bool isAnimation;
        }
    }
}
