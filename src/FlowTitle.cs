/*
 * Shows a title, and when its preferred width exceeds limitWidth it loops the title as a marquee.
 * A copy in secondText is placed secStart away. SetText resets the layout, measures the text, and
 * either arms the loop or hides the copy, centring the text if isCenterText is set. After waitTime
 * unscaled seconds, Update moves both texts by userDirection times movespeed per second. Any text
 * that reaches goal jumps back to regenPos, so the two copies take turns. Unscaled time keeps the
 * loop running when Time.timeScale is 0.
 */
using Ext.Unity3D;
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 텍스트가 지정한 길이이상으로 길다면 멈추지 않고 스크롤되는 텍스트를 만들기 위한 클래스
    /// 실제 스크롤 하기보단 텍스트를 두개그려냄
    /// </summary>
    public class FlowTitle : View
    {
        [SerializeField] Text firstText;

        [SerializeField] Text secondText;

        [SerializeField] private float limitWidth;

        [SerializeField] private float textDistance;

        /// <summary>
        /// isManualDistance 옵션을 킨다면 스크롤 거리를 수동으로 설정한다
        /// </summary>
        [SerializeField] private float textManualDistance;

        [SerializeField] private float waitTime;

        [SerializeField] private float movespeed;

        [SerializeField] private Vector3 userDirection = Vector3.left;

        [SerializeField] private RectTransform parent;

        [SerializeField] private bool isCenterText;

        /// <summary>
        /// 텍스트 거리의 수동 설정
        /// </summary>
        [SerializeField] private bool isManualDistance;

        private bool isAnimStart;

        /// <summary>
        /// Unscaled seconds since SetText, used only for the start delay. It keeps growing, so the
        /// delay happens once per SetText.
        /// </summary>
        private float t;

        /// <summary>
        /// Distance between the two copies; goal is its negative and regenPos sits at +secStart.
        /// </summary>
        private float secStart;

        private float goal;

        private Vector3 regenPos = Vector3.zero;

        private readonly Vector2 leftPivot = new Vector2(0, 0.5f);

        private readonly Vector2 centerPivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 텍스트 세팅
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            // Restores left pivot and alignment, because an earlier short-text call may have left
            // the text centred.
            firstText.alignment = TextAnchor.MiddleLeft;

            firstText.transform.localPosition = Vector3.zero;

            firstText.rectTransform.pivot = leftPivot;

            secondText.text = firstText.text = text;

            // preferredWidth is read after the new text is assigned, so it measures this string.
            float textWidth = firstText.preferredWidth;

            isAnimStart = false;

            if (textWidth > limitWidth)
            {
                if (isManualDistance)
                {
                    secStart = textManualDistance;
                }
                else
                {
                    // Example: textWidth 300 and textDistance 50 give secStart 350. The copy
                    // starts at x=350 and goal is -350. When the first text reaches -350 the copy
                    // is near 0, and the first text jumps to 350 behind it.
                    secStart = textWidth + textDistance;
                }

                regenPos = new Vector3(secStart, 0, 0);

                secondText.transform.localPosition = regenPos;

                secondText.gameObject.SetActive(true);

                goal = -secStart;

                t = 0;

                isAnimStart = true;
            }
            else
            {

                if (isCenterText)
                {
                    firstText.rectTransform.pivot = centerPivot;
                    // Pivot 0.5 and x = limitWidth/2 put the short text in the middle of the limit
                    // width.
                    firstText.rectTransform.SetLocalPositionX(limitWidth * 0.5f);
                    firstText.alignment = TextAnchor.MiddleCenter;
                }
                secondText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 차이나 트레이더등 갑자기 뜨면 이상한 텍스트들 페이드 인으로 자연스럽게 하기 옵션
        /// </summary>
        /// <param name="alpha">0 ~ 1</param>
        public void SetAlpha(float alpha)
        {
            firstText.SetAlpha(alpha);
            secondText.SetAlpha(alpha);
        }

        void Update()
        {
            if (!isAnimStart)
                return;

            t += Time.unscaledDeltaTime;

            if (t < waitTime)
                return;

            firstText.transform.Translate(userDirection * movespeed * Time.unscaledDeltaTime);

            // Only x <= goal is checked, so the wrap works for leftward motion such as the default
            // Vector3.left.
            if (firstText.transform.localPosition.x <= goal)
            {
                firstText.transform.localPosition = regenPos;
            }

            secondText.transform.Translate(userDirection * movespeed * Time.unscaledDeltaTime);

            if (secondText.transform.localPosition.x <= goal)
            {
                secondText.transform.localPosition = regenPos;
            }
        }
    }
}
