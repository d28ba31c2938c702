/*
 * Runs the nickname change in three steps: an input popup that checks length and spaces as the
 * user types, a server check of the name, and a confirmation popup that shows the cost before the
 * change request. The isValid flag, shared by the update listener and the valid-check listener,
 * decides whether OK starts the server check. The input popup is hidden during each request, then
 * either reshown with an empty field or confirmed with Ok. resultBuffer.isOk is set to true when
 * the change succeeds and to false when the user leaves for the store. It is handed to
 * completeCallback when the input popup closes.
 */
using System;
using Quaretra;
using System.Linq;
using UnityEngine.UI;
using Ext.String;

namespace Quaretra
{
    public class ChangeNicknamePresenter : IPresenter
    {
        /// <summary>
        /// nickname is only used as the placeholder of the otherwise empty input field.
        /// </summary>
        public class Param : IPresenter.Param
        {
            public string nickname;
        }

        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;

            InputPopup.Param popupParam = new InputPopup.Param();
            popupParam.title = LocaleControl.GetString(6040, LocaleType.Title);
            popupParam.message = LocaleControl.GetString(6040, LocaleType.Message);
            popupParam.btnOkText = LocaleControl.GetString(6040, LocaleType.Button);
            popupParam.btnCancelText = LocaleControl.GetString(6040, LocaleType.Button, 1);
            // OK starts disabled while the field is empty. After that, the update listener
            // controls it through BtnOkEnable.
            popupParam.isAutoDisableIfEmpty = true;

            // The limits are read once when the popup opens. The maximum also becomes the field's
            // character limit.
            int nicknameMinLength = LoginControl.NicknameMinLength;
            int nicknameMaxLength = LoginControl.NicknameMaxLength;
            popupParam.defaultInputValues = new InputPopup.DefaultInput[]
            {
                    new InputPopup.DefaultInput()
                    {
                        characterLimit = nicknameMaxLength,
                        text = string.Empty,
                        placeHolder = param.nickname,
                    },
            };

            // Shared by the two listeners below. The update listener resets it on every change, so
            // a true value never carries over from an earlier edit.
            bool isValid = false;
            popupParam.updateListeners = new Action<InputPopup, string>[]
            {
                    (InputPopup popup, string str) =>
                    {
                        isValid = false;

                        // Checks run in this order. A bad length shows message variant 1 in red, a
                        // space shows variant 2 in red, and otherwise the grey variant 0 is shown.
                        // For example, with limits 2 to 10, "a" fails the length check and "ab c"
                        // fails the space check.
                        if (false == str.IsValidLength(nicknameMinLength, nicknameMaxLength))
                        {
                            popup.MessageString = string.Format("<color=#E03131FF>{0}</color>", LocaleControl.GetString(6040, LocaleType.Message, 1));
                        }
                        else if (true == str.Contains(" "))
                        {
                            popup.MessageString = string.Format("<color=#E03131FF>{0}</color>", LocaleControl.GetString(6040, LocaleType.Message, 2));
                        }
                        else
                        {
                            popup.MessageString = string.Format("<color=#ADB5BDFF>{0}</color>", LocaleControl.GetString(6040, LocaleType.Message, 0));
                            // The IsNullOrEmpty check keeps empty input invalid even when it
                            // passes the earlier checks.
                            isValid = !string.IsNullOrEmpty(str);
                        }

                        popup.BtnOkEnable = isValid;
                    },
            };

            popupParam.endEditListeners = new Action<InputPopup, string>[]
            {
                    (InputPopup pop, string str) =>
                    {
                        pop.InputString = InputControl.Filtering(str);
                    },
            };

            // Valid input starts the server check and keeps the popup open. Otherwise the listener
            // returns true and sends no request.
            popupParam.validCheckListener = (InputPopup pop) =>
            {
                if (true == isValid)
                {
                    //  Request nickname validation.
                    RequestValidNickname(pop);

                    //  Don't close popup.
                    return false;
                }

                return true;
            };

            Popup.Open("Popup_Change_Nickname", popupParam,
                (Popup popup, Popup.Result btn) =>
                {
                    // Every close reports resultBuffer, whichever button was pressed, so the
                    // outcome depends on the isOk value set during the requests.
                    completeCallback(resultBuffer);
                }
            );
        }

        /// <summary>
        /// Only asks the server whether the name is acceptable. On 1000 it moves on to the
        /// confirmation popup. On -5000, -5001 or -5113 it shows notice 13 or 14, then shows the
        /// popup again with its result and text cleared.
        /// </summary>
        private void RequestValidNickname(InputPopup popup)
        {
            popup.Hide();

            LoadingIndicator.Active();
            UserControl.ValidNickname(popup.InputString,
            (int responseCode) =>
            {
                LoadingIndicator.Complete();
                switch (responseCode)
                {
                    case 1000:
                        // A confirmed change calls Ok on the input popup. A declined or failed
                        // change shows the popup again with an empty field.
                        OpenConfirmPopup(popup, popup.InputString, (bool isSucceed) =>
                        {
                            if(true == isSucceed)
                            {
                                popup.Ok();
                            }
                            else
                            {
                                popup.Show();
                                popup.InputString = string.Empty;
                            }
                        });
                        break;
                    case -5000:     // フィルター
                        ViewControl.OpenNotice1BtnPopup(13, () =>
                        {
                            popup.GetResult().Clear();
                            popup.Show();
                            popup.InputString = string.Empty;
                        });
                        break;
                    case -5001:     // 禁止文字列に含まれる場合
                    case -5113:     // プライバシー使用文字列に含まれる場合
                        ViewControl.OpenNotice1BtnPopup(14, () =>
                        {
                            popup.GetResult().Clear();
                            popup.Show();
                            popup.InputString = string.Empty;
                        });
                        break;
                    default:
                        ApiExceptControl.Except(0);
                        break;
                }
            });
        }

        /// <summary>
        /// Sends the actual change. On 1000 it sets resultBuffer.isOk and calls callback(true).
        /// Filtered or forbidden names call callback(false) after their notice is dismissed.
        /// Unlisted codes go to ApiExceptControl with 0 and do not call callback.
        /// </summary>
        private void RequsetChangeNickname(string name, Action<bool> callback)
        {
            LoadingIndicator.Active();
            UserControl.ChangeNickname(name,
                (int responseCode) =>
                {
                    LoadingIndicator.Complete();
                    switch (responseCode)
                    {
                        case 1000:
                            resultBuffer.isOk = true;

                            if(null != callback)
                                callback(true);

                            break;
                        case -5000:
                            ViewControl.OpenNotice1BtnPopup(13,()=> 
                            {
                                if(null != callback)
                                    callback(false);
                            });
                            break;
                        case -5001:     // 禁止文字列に含まれる場合
                        case -5113:     // プライバシー使用文字列に含まれる場合
                            ViewControl.OpenNotice1BtnPopup(14, ()=> 
                            {
                                if(null != callback)
                                    callback(false);
                            });
                            break;
                        default:
                            ApiExceptControl.Except(0);
                            break;
                    }
                }
            );
        }

        private void OpenConfirmPopup(InputPopup inputPopup, string name, Action<bool> callback)
        {
            //Nickname change cost.
            int nickNameCost = (0 < UserControl.NicknameChanger) ? 0 : UserControl.NicknameChangeDiamondCost;

            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6041, LocaleType.Title);
            // The message is built from three parts: the base text, the new name, and the cost
            // formatted with comma separators.
            param.messages = new string[]{ LocaleControl.GetString(6041, LocaleType.Message), name, nickNameCost.ToCommaSeparatedStringI() };
            param.btnOkText = LocaleControl.GetString(6041, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(6041, LocaleType.Button, 1);

            Popup.Open("Popup_Change_Nickname_Confirm", param,
            (Popup popup, Popup.Result btn) =>
            {
                if (true == btn.isOk)
                {
                    // Checked again when OK is pressed. The request is sent only with a changer or
                    // enough diamonds; for example, a cost of 300 with 250 diamonds opens the
                    // shortage dialog instead.
                    if (0 < UserControl.NicknameChanger ||
                        UserControl.NicknameChangeDiamondCost <= UserControl.Diamond)
                    {
                        RequsetChangeNickname(name, callback);
                    }
                    else
                    {
                        ViewControl.OpenShortageDiamondPopup((bool isOk) =>
                        {
                            if (true == isOk)
                            {
                                // Leaving for the store counts as not changed. Closing the input
                                // popup triggers completeCallback with false, and the indicator
                                // stays active during the scene change.
                                resultBuffer.isOk = false;

                                inputPopup.Close();
                                LoadingIndicator.Active();
                                StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
                                SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
                            }

                            // Runs on both answers, so declining the store shows the input popup
                            // again through the callback from RequestValidNickname.
                            if (null != callback)
                                callback(false);
                        });
                    }
                }
                else
                {
                    if (null != callback)
                        callback(false);
                }
            });
        }
    }
}
