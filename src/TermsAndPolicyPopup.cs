/*
 * Shows a terms-of-service and privacy-policy popup. The terms have three text blocks, and both
 * sections have their own scroll area, agree toggle and title framed by bars. OnBuild copies the
 * text from Param, stacks the three terms texts, sizes both scroll contents from the texts'
 * preferred heights, widens the bars to center each title, and disables OK. The toggle callbacks
 * OnTerms and OnPolicy enable OK only once both boxes are ticked.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;

namespace Quaretra
{
    public class TermsAndPolicyPopup : MessagePopup
    {
        // --------------------------------------------------
        [Header("Terms")]
        [SerializeField] private Text termsTitle;
        [SerializeField] private Text terms1;
        [SerializeField] private Text terms2;
        [SerializeField] private Text terms3;
        [SerializeField] private ScrollRect termsScroll;
        [SerializeField] private Toggle termsToggle;
        [SerializeField] private Text termsAgree;
        [SerializeField] private Image termsLeftBar;
        [SerializeField] private Image termsRightBar;

        [Header("Policy")]
        [SerializeField] private Text policyTitle;
        [SerializeField] private Text policy;
        [SerializeField] private ScrollRect policyScroll;
        [SerializeField] private Toggle policyToggle;
        [SerializeField] private Text policyAgree;
        [SerializeField] private Image policyLeftBar;
        [SerializeField] private Image policyRightBar;

        [Header("ETC")]
        [SerializeField] private float startPosition;

        /// <summary>
        /// Total width shared by a title and its two bars; whatever the title does not use is split
        /// evenly between the bars.
        /// </summary>
        private readonly float maxWidth = 350f;

        // --------------------------------------------------
        public class Param : MessagePopup.Param
        {
            public string termsTitle;
            public string policyTitle;
            public string terms1;
            public string terms2;
            public string terms3;
            public string policy;
            public string agree;

            /// <summary>
            /// Clears only the four long text bodies; the titles and the agree label are kept.
            /// </summary>
            public void Dispose()
            {
                terms1 = null;
                terms2 = null;
                terms3 = null;
                policy = null;
            }
        }
        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;
            termsTitle.text = p.termsTitle;
            policyTitle.text = p.policyTitle;
            // One agree string is used for both toggle labels.
            policyAgree.text = termsAgree.text = p.agree;

            terms1.text = p.terms1;
            terms2.text = p.terms2;
            terms3.text = p.terms3;
            policy.text = p.policy;

            // PREFER HEIGHT
            {
                // The terms texts are stacked by hand. For example, with preferred heights of 100,
                // 60 and 40, terms2 goes to y -100, terms3 goes to y -160, and the content height
                // is startPosition + 200.
                float prefer = startPosition;

                // 1번째 항목
                prefer += terms1.preferredHeight;

                // 2번째 항목
                terms2.rectTransform.SetLocalPositionY(terms1.preferredHeight * -1f);
                
                // 3번째 항목
                terms3.rectTransform.SetLocalPositionY((terms1.preferredHeight + terms2.preferredHeight) * -1f);

                prefer += terms2.preferredHeight;
                prefer += terms3.preferredHeight;

                termsScroll.content.SetSizeDeltaHeight(prefer);

                // The policy content is sized the same way, but from its single text block.
                prefer = startPosition;
                prefer += policy.preferredHeight;
                policyScroll.content.SetSizeDeltaHeight(prefer);
            }

            // 배경바 세팅
            {
                // For example, a title with a preferred width of 150 gives each bar (350 - 150) *
                // 0.5 = 100.
                var width = (maxWidth - termsTitle.preferredWidth) * 0.5f;
                termsLeftBar.rectTransform.SetSizeDeltaWidth(width);
                termsRightBar.rectTransform.SetSizeDeltaWidth(width);

                width = (maxWidth - policyTitle.preferredWidth) * 0.5f;
                policyLeftBar.rectTransform.SetSizeDeltaWidth(width);
                policyRightBar.rectTransform.SetSizeDeltaWidth(width);
            }

            // 버튼 세팅
            btnOk.interactable = false;
        }

        public void OnTerms()
        {
            Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

            // OnPolicy runs the same check, so the order in which the boxes are ticked does not
            // matter, and unticking either one disables OK again.
            if (termsToggle.isOn && policyToggle.isOn)
                btnOk.interactable = true;
            else
                btnOk.interactable = false;
        }

        public void OnPolicy()
        {
            Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

            if (termsToggle.isOn && policyToggle.isOn)
                btnOk.interactable = true;
            else
                btnOk.interactable = false;
        }
    }
}
