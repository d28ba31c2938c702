/*
 * Downloads the terms text and the policy text for the current language code. Both are shown in an
 * agreement popup whose labels use the built-in language. The terms are cut into three parts at
 * line breaks near the one-third and two-thirds marks. If either download gives null, including
 * when splitting throws, a load-fail notice appears and its button resets the system. The
 * presenter closes with true only when the agreement popup returns OK.
 */
using UnityEngine;
using Mina.Wrapper;
using Ext.Unity3D.Cdn;
using Ext.Debugging;

namespace Quaretra
{
    public class TermsAndPolicyPresenter : IPresenter
    {
        protected override void OnOpen()
        {
            LoadingIndicator.Active();
            // Each download callback calls LoadingIndicator.Complete, pairing with this Active and
            // with the one made before GetPolicy.
            GetTerms((terms1, terms2, terms3) =>
            {
                // All three parts must be present. GetTerms reports either three strings or three
                // nulls.
                if (terms1 == null || terms2 == null || terms3 == null)
                {
                    OpenTermsAndPolicyLoadFailPopup(() =>
                    {
                        SystemControl.Reset();
                    });
                    return;
                }

                LoadingIndicator.Active();
                GetPolicy((policy) =>
                {
                    if (policy == null)
                    {
                        OpenTermsAndPolicyLoadFailPopup(() =>
                        {
                            SystemControl.Reset();
                        });
                        return;
                    }

                    TermsAndPolicyPopup.Param popupParam = new TermsAndPolicyPopup.Param();
                    popupParam.title = LocaleControl.GetString(6024L, LocaleControl.LanguageBuiltInType, LocaleType.Title, 0);
                    popupParam.termsTitle = LocaleControl.GetString(6024L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 0);
                    popupParam.policyTitle = LocaleControl.GetString(6024L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 1);
                    popupParam.agree = LocaleControl.GetString(20403113L);
                    popupParam.btnOkText = LocaleControl.GetString(6024L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
                    popupParam.terms1 = terms1.Trim();
                    popupParam.terms2 = terms2.Trim();
                    popupParam.terms3 = terms3.Trim();
                    popupParam.policy = policy.Trim();

                    // A button other than OK closes the popup but leaves the presenter open.
                    Popup.Open("Popup_TermsAndPolicy", popupParam, (pop, btn) =>
                    {
                        if (btn.isOk == true)
                        {
                            Close(true);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// 약관
        /// </summary>
        public void GetTerms(System.Action<string, string, string> callBack)
        {
            // The address arrays are indexed by the integer value of the language code.
            string termsAdress = AccountControl.TermsAdress[(int)LocaleControl.LanguageCode];
            string termsText = string.Empty;
            WWWFile.LoadFrom_Location(default(WWWFile.TYPE), WWWFile.Location.CreateNet(termsAdress, true, null), 0u, default(WWWFile.ORDER), (ret) =>
            {
                LoadingIndicator.Complete();
                if (ret.Value.IsSucceed == true)
                {
                    try
                    {
                        termsText = ret.Value.Utf8;

                        // First pass cuts equal thirds, with the remainder going to the last one.
                        // For length 31, the thirds start at 0, 10 and 20, and the last is 11
                        // long. Only terms2 and terms3 from this pass are used, to find line
                        // breaks.
                        string terms1 = termsText.Substring(0, termsText.Length / 3);
                        string terms2 = termsText.Substring(termsText.Length / 3, termsText.Length / 3);
                        string terms3 = termsText.Substring((termsText.Length / 3) * 2, (termsText.Length / 3) + (termsText.Length % 3));

                        // These are the offsets of the first newline inside the second and the
                        // third third.
                        int start1 = terms2.IndexOf("\n");
                        int start2 = terms3.IndexOf("\n");
                        // Worked with length 30 and newlines at absolute 13 and 22, so start1 is 3
                        // and start2 is 2. terms1 is [0,13), terms2 starts at 14 with length 8 to
                        // end at 22, and terms3 is [23,30). Both newlines are left out of the
                        // parts.
                        int length1 = termsText.Length / 3 + start1;
                        int length2 = termsText.Length / 3 + start1 + 1;
                        int length3 = termsText.Length / 3 + start2 - start1 - 1;
                        int length4 = length2 + length3 + 1;
                        int length5 = termsText.Length - length4;

                        terms1 = termsText.Substring(0, length1);
                        terms2 = termsText.Substring(length2, length3);
                        terms3 = termsText.Substring(length4, length5);

                        if (callBack != null) callBack.Invoke(terms1, terms2, terms3);
                    }
                    catch (System.Exception)
                    {
                        // Any exception while splitting reports null for all three parts.
                        DebugX.LogWarning("TERMS_LOAD_EXCEPT");
                        if (callBack != null) callBack.Invoke(null, null, null);
                        return;
                    }
                }
                else
                {
                    if (callBack != null) callBack.Invoke(null, null, null);
                }
            });
        }

        public void GetPolicy(System.Action<string> callBack)
        {
            string policyAddress = AccountControl.PolicyAddress[(int)LocaleControl.LanguageCode];
            string policyText = string.Empty;

            WWWFile.LoadFrom_Location(default(WWWFile.TYPE), WWWFile.Location.CreateNet(policyAddress, true, null), 0u, default(WWWFile.ORDER), (ret) =>
            {
                LoadingIndicator.Complete();
                if (ret.Value.IsSucceed == true)
                {
                    try
                    {
                        // The policy is passed on whole. Trimming happens in OnOpen.
                        policyText = ret.Value.Utf8;
                        if (callBack != null) callBack.Invoke(policyText);
                    }
                    catch (System.Exception)
                    {
                        DebugX.LogWarning("POLICY_LOAD_EXCEPT");
                        if (callBack != null) callBack.Invoke(null);
                        return;
                    }
                }
                else
                {
                    if (callBack != null) callBack.Invoke(null);
                }
            });
        }

        private Popup OpenTermsAndPolicyLoadFailPopup(System.Action callback = null)
        {
            MessagePopup.Param popupParam = new MessagePopup.Param();
            popupParam.title = LocaleControl.GetString(6055L, LocaleType.Title, 0);
            popupParam.message = LocaleControl.GetString(6055L, LocaleType.Message, 0);
            popupParam.btnOkText = LocaleControl.GetString(6055L, LocaleType.Button, 0);

            // The callback runs on whichever button closes the notice.
            return Popup.Open("Popup_Notice_1Btn", popupParam, (pop, btn) =>
            {
                if (callback != null)
                    callback.Invoke();
            });
        }
    }
}
