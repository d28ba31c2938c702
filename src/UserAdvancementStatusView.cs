/*
 * Draws one star step of an advancement track relative to the player's current step. A completed
 * step shows its star in enabled colours, a future step shows a placeholder star in disabled
 * colours, and the current step shows the now marker with its title. Colours come from
 * enabledColors and disabledColors at the step's index wrapped to the array length, and the bar
 * gradient runs from this step's colour to the next step's. The level text and the circle share
 * the chosen colour.
 */
using Ext;
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 유저 장인 상태 뷰.
    /// </summary>
    public class UserAdvancementStatusView : View
    {
        #region 변수

        #region Colors

        // 활성화된 색상
        [SerializeField]
        private Color32[] enabledColors;
        // 비활성화된 색상
        [SerializeField]
        private Color32[] disabledColors;

        #endregion



        #region Sprites

        // 스타 스프라이트
        [SerializeField]
        private SpritesComponent starSprites;

        #endregion



        #region Graphics

        // - Bar
        // 바
        [SerializeField]
        private Image bar;
        // 바 그라디언트
        [SerializeField]
        private UIGradient barGradient;
        // - Star
        // 동그라미
        [SerializeField]
        private Image circle;
        // 레벨 표시
        [SerializeField]
        private Text level;
        // 이미 획득한 별
        [SerializeField]
        private Image before;
        // - Now
        // 현재 획득 상태
        [SerializeField]
        private Image now;
        // 현재 획득 상태 선
        [SerializeField]
        private Image nowLine;
        // 현재 획득 상태 별
        [SerializeField]
        private Image nowStar;
        // 현재 획득 중인 단계 타이틀
        [SerializeField]
        private Text nowTitle;
        // 앞으로 획득할 별
        [SerializeField]
        private Image after;
        // 앞으로 획득할 별
        [SerializeField]
        private SpritesComponent afterSprites;

        #endregion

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
        /// <param name="index">등급</param>
        /// <param name="currentIndex">현재 등급</param>
        /// <param name="starTitle">별 타이틀</param>
        /// <param name="level">레벨</param>
        public void Refresh(int index, int currentIndex, string starTitle, string level)
        {
            // Saves the alpha of the gradient's end colour so it can be restored after the colours
            // below are overwritten.
            float alpha = barGradient.m_color2.a;
            // Wraps the step into the colour arrays: with 5 colours, index 7 uses colour 2, and
            // index 4 uses colour 4 with next wrapping to 0. disabledColors is read with the same
            // indices, so it needs at least as many entries as enabledColors. index must not be
            // negative, since C# % keeps the sign of the dividend.
            int current = index % enabledColors.Length;
            int next = (index + 1) % enabledColors.Length;
            Color32 color = Color.white;
            Color32 color1 = Color.white;
            Color32 color2 = Color.white;
            // All three star markers are hidden first; the branch below shows one of them.
            before.gameObject.SetActive(false);
            after.gameObject.SetActive(false);
            now.gameObject.SetActive(false);
            // Steps before the current one are complete.
            if (index < currentIndex)
            {
                // 별
                this.before.gameObject.SetActive(true);
                // Completed stars pick their sprite with the raw index, while future stars below
                // use the wrapped index.
                this.before.sprite = this.starSprites.GetSprite(index);
                this.before.SetNativeSize();
                // 원형
                color = enabledColors[current];
                // 바 그라디언트
                color1 = enabledColors[current];
                color2 = enabledColors[next];
            }
            else if (index > currentIndex)
            {
                // 별
                this.after.gameObject.SetActive(true);
                this.after.sprite = this.afterSprites.GetSprite(current);
                this.after.SetNativeSize();
                // 원형
                color = disabledColors[current];
                // 바 그라디언트
                color1 = disabledColors[current];
                color2 = disabledColors[next];
            }
            else
            {
                // 현황
                this.now.gameObject.SetActive(true);
                // The current step's marker, line, title, circle and level text all use its
                // enabled colour, while its bar gradient below uses the disabled colours.
                this.now.color = enabledColors[current];
                this.nowLine.color = enabledColors[current];
                this.nowStar.sprite = this.starSprites.GetSprite(index);
                this.nowStar.SetNativeSize();
                this.nowTitle.text = starTitle;
                this.nowTitle.color = enabledColors[current];
                // 원형
                color = enabledColors[current];
                // 바 그라디언트
                color1 = disabledColors[current];
                color2 = disabledColors[next];
            }
            barGradient.m_color1 = color1;
            barGradient.m_color2 = color2;
            // Only colour2's alpha is kept from before, so the end of the gradient keeps its
            // original transparency whatever colour is assigned.
            barGradient.m_color2.a = alpha;
            // Marks the bar graphic dirty so that it is rebuilt with the new gradient colours.
            bar.SetAllDirty();
            circle.color = color;
            this.level.text = level;
            // The parameter named level shadows the Text field, hence this.level for the field.
            this.level.color = color;
        }

        #endregion
    }
}
