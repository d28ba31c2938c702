/*
 * Opens a single-field input popup for editing the user's condition message and sends it to the
 * server. The field's character limit is UserControl.ConditionMessageMaxLength, and the text is
 * filtered when editing ends. The valid-check listener sends the request but returns false, so the
 * popup stays open until the server answers. Success calls the popup's Ok; a rejected string shows
 * a notice and then clears the field. The presenter closes with the button's isOk.
 */
using System;
using System.Linq;

namespace Quaretra
{
    public class ChangeConditionPresenter : IPresenter
    {
        public class Param : IPresenter.Param
        {
            public string message;
        }

        protected override void OnOpen()
        {
            InputPopup.Param param = new InputPopup.Param();
            param.title = LocaleControl.GetString(6038, LocaleType.Title);
            param.message = LocaleControl.GetString(6038, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6038, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(6038, LocaleType.Button, 1);
            // OK stays enabled even when the field is empty, so an empty message can be submitted.
            param.isAutoDisableIfEmpty = false;

            // Reference by Masterdata.
            int inputCount = UserControl.ConditionMessageMaxLength;
            param.defaultInputValues = new InputPopup.DefaultInput[]
            {
                    new InputPopup.DefaultInput()
                    {
                        characterLimit = inputCount,
                        text = string.Empty,
                        placeHolder = string.Empty,
                    },
            };

            param.endEditListeners = new Action<InputPopup, string>[]
            {
                    (InputPopup pop, string str) =>
                    {
                        // Replaces the typed text with its filtered form when editing ends, so the
                        // request sends the filtered text.
                        pop.InputString = InputControl.Filtering(str);
                    },
            };

            param.validCheckListener = (InputPopup pop) =>
            {
                //  Call request.
                ChangeConditionMessage(pop);

                //  Don't close popup.
                return false;
            };

            Popup.Open("Popup_Change_Condition", param,
                        (Popup pop, Popup.Result btn) =>
                        {
                            Close(btn.isOk);
                        }
            );
        }

        private void ChangeConditionMessage(InputPopup pop)
        {
            // The popup is hidden while the request runs. Success calls Ok, and a rejection shows
            // the popup again from the notice's callback.
            pop.Hide();

            LoadingIndicator.Active();
            UserControl.ChangeConditionMessage(pop.InputString,
            (int responseCode) =>
            {
                LoadingIndicator.Complete();

                switch (responseCode)
                {
                    case 1000:
                        pop.Ok();
                        break;
                    case -5113:     // プライバシー使用文字列に含まれる場合
                    case -5001:     // 禁止文字列に含まれる場合
                        ViewControl.OpenNotice1BtnPopup(6039, () =>
                        {
                            // After the popup is shown again, its result and input are cleared so
                            // the user starts from a blank field.
                            pop.GetResult().Clear();
                            pop.Show();
                            pop.InputString = string.Empty;
                        });
                        break;
                    default:
                        // Other codes are reported with 0, not with the actual response code.
                        ApiExceptControl.Except(0);
                        break;
                }
            });
        }
    }
}
