/*
 * Lets the user pick Korean or English and reports whether the pick differs from the starting
 * language. OnBuild records the given language as both previous and next, then renders the
 * buttons. OnSelect marks a selection and reports the tapped language through updateCallback.
 * Refresh highlights the given language and enables OK once something is selected. On OK,
 * OnClickOverride writes the language and the changed flag into this popup's own Result type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.String;

namespace Quaretra
{
    public class LanguagePopup : Popup
    {
        public class Param : Popup.Param
        {
            public string message;
            public Language language;
            public Action<LanguagePopup, Language> updateCallback;
        }

        public class Result : Popup.Result
        {
            public bool isChanged;
            public Language language;

            public override void Clear()
            {
                base.Clear();
                isChanged = false;
                language = Language.None;
            }
        }

        /// <summary>
        /// Matches Language only by underlying value. Refresh casts Language to this enum, so a
        /// Language of value 0 is treated as koKR and 1 as enUS.
        /// </summary>
        private enum STATE
        {
            koKR,
            enUS
        }

        [SerializeField]
        private ExpandButton btnEnglish;

        [SerializeField]
        private ExpandButton btnKorean;

        [SerializeField]
        private Text text;

        Language prevLanguage;
        Language nextLanguage;
        bool isSelected;
        [SerializeField]
        Color32 basicColor;

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            text.text = p.message;
            prevLanguage = p.language;
            nextLanguage = p.language;

            // Starting from Language.None means nothing is chosen yet, so Refresh keeps OK
            // disabled and close hidden until OnSelect runs.
            isSelected = p.language != Language.None ? true : false;
            Refresh(nextLanguage);
        }

        protected override bool OnClickOverride(GameObject go)
        {
            if (retBuffer.isOk)
            {
                var r = (Result)retBuffer;
                // For example, opening with koKR and confirming enUS gives isChanged true and
                // language enUS.
                r.isChanged = prevLanguage == nextLanguage ? false : true;
                r.language = nextLanguage;
            }
            return true;
        }
        
        protected override Popup.Result AllocResultType()
        {
            return new Result();
        }

        public void Refresh(Language language, string message = "")
        {
            var p = (Param)paramBuffer;

            nextLanguage = language;

            // Both buttons are reset to the plain look first, so only the matching one ends up
            // highlighted.
            btnEnglish.SetButtonType(ExpandButton.ButtonType.Blue, false);
            btnEnglish.TextColor = basicColor;
            btnKorean.SetButtonType(ExpandButton.ButtonType.Blue, false);
            btnKorean.TextColor = basicColor;

            if (isSelected == false)
            {
                BtnOkEnable = false;
                BtnCloseVisible = false;
            }
            else
            {
                // A value matching neither case leaves both buttons plain but still enables OK.
                switch ((STATE)language)
                {
                    case STATE.koKR:
                        btnKorean.SetButtonType(ExpandButton.ButtonType.Cyan, false);
                        btnKorean.TextColor = Color.white;
                        break;
                    case STATE.enUS:
                        btnEnglish.SetButtonType(ExpandButton.ButtonType.Cyan, false);
                        btnEnglish.TextColor = Color.white;
                        break;
                }

                // An empty message keeps the current text.
                if (!string.IsNullOrEmpty(message))
                {
                    text.text = message;
                }

                BtnOkEnable = true;
            }

        }

        public void OnSelect(GameObject go)
        {
            var p = (Param)paramBuffer;

            isSelected = true;

            if (go == btnEnglish.gameObject)
            {
                if (p.updateCallback != null)
                {
                    p.updateCallback(this, Language.enUS);
                }
            }
            else if (go == btnKorean.gameObject)
            {
                if (p.updateCallback != null)
                {
                    p.updateCallback(this, Language.koKR);
                }
            }
        }
    }
}
