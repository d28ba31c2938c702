/*
 * Shows a purchase popup for one profile picture and, once the player confirms, runs the buy
 * request and an optional follow-up request that applies the profile. OnOpen reads the profile
 * code from paramBuffer, preloads the icon behind a loading indicator, then opens the buy popup.
 * Its OK handler checks the diamond balance and calls RequsetBuyProfile. A true result there leads
 * to the confirm popup from OpenProfileBuyConfirmPopup, whose OK runs RequestChangeProfile. The
 * presenter closes with true only on paths where the buy request reported true, and with false on
 * cancel, on a shortage, or on a buy result reported as false.
 */
using Quaretra;
using Quaretra.Network;
using Ext;
using Ext.String;
using Ext.Unity3D.Cdn;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class ProfileBuyPresenter : IPresenter
    {
        /// <summary>
        /// Open parameters: profileCode selects the entry fetched through
        /// ProfileDataWrapper.GetData.
        /// </summary>
        public new class Param : IPresenter.Param
        {
            public long profileCode;
        }

        protected override void OnOpen()
        {
            // paramBuffer must hold this presenter's own Param. The profile data is looked up once
            // and captured by every callback below, so all popups and requests refer to the same
            // entry.
            Param param = paramBuffer as Param;
            ProfileDataWrapper.Data data =
                ProfileDataWrapper.GetData(param.profileCode);

            // The popup is only built inside the preload callback, so it never opens before the
            // icon fetch has finished and the indicator has been completed.
            LoadingIndicator.Active();
            PreloadControl.PreloadTexture(data.IconImagePath, () =>
            {
                LoadingIndicator.Complete();

                ProfileBuyPopup.Param popupParam = new ProfileBuyPopup.Param();
                // All four texts come from locale entry 6034. The cancel label is Button index 1,
                // and the OK label is the default Button string.
                popupParam.title = LocaleControl.GetString(6034, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                popupParam.message = LocaleControl.GetString(6034, LocaleControl.LanguageBuiltInType, LocaleType.Message);
                popupParam.btnOkText = LocaleControl.GetString(6034, LocaleControl.LanguageBuiltInType, LocaleType.Button);
                popupParam.btnCancelText = LocaleControl.GetString(6034, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
                popupParam.profilePath = data.IconImagePath;
                popupParam.artistName = data.artistData.Name;
                popupParam.version = data.Desc;
                popupParam.description = data.Desc2;
                popupParam.price = data.Price.ToCommaSeparatedStringI(3);

                Popup.Open("Popup_Profile_Buy", popupParam, (pop, btn) =>
                {
                    // Cancel closes with false. OK goes on only for the two diamond payment types,
                    // comparing the numeric Price with UserControl.Diamond.
                    if (btn.isOk)
                    {
                        if (data.PaymentType == ItemCategory.FreeDiamond ||
                            data.PaymentType == ItemCategory.PaidDiamond)
                        {
                            // Example: with 80 diamonds and a price of 100 the shortage popup
                            // opens and no buy request is sent. With exactly 100 the request goes
                            // ahead, since only a strictly smaller balance counts as short.
                            if (UserControl.Diamond < data.Price)
                            {
                                // Whatever the player picks, the presenter then closes with false.
                                // Accepting first sets the store to its Diamond tab and opens the
                                // Store scene.
                                ViewControl.OpenShortageDiamondPopup((isOk) =>
                                {
                                    if (isOk)
                                    {
                                        StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
                                        SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
                                    }
                                    else
                                    {
                                    }

                                    Close(false);
                                    return;
                                });

                            }
                            else
                            {
                                // The buy request must report true before anything else. The
                                // confirm popup then only decides whether the profile is also
                                // applied, so both of its outcomes close with true.
                                RequsetBuyProfile(data, (isOk) => 
                                {
                                    if (isOk)
                                    {
                                        OpenProfileBuyConfirmPopup(data, (popIsOk) =>
                                        {
                                            if (popIsOk)
                                            {
                                                RequestChangeProfile(data, () =>
                                                {
                                                    Close(true);
                                                });

                                            }
                                            else
                                            {
                                                Close(true);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        // A false result here arrives after the notice popup for
                                        // -5101 or -5102 has been dismissed.
                                        Close(false);
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        Close(false);
                    }
                });
            });
        }

        /// <summary>
        /// Sends the buy through UserControl.BuyProfile and maps the result code. 1000 reports
        /// true. -5101 and -5102 each show their own notice popup and report false once it is
        /// dismissed. Any other code is passed to ApiExceptControl.Except. The loading indicator
        /// covers only the network wait.
        /// </summary>
        private void RequsetBuyProfile(ProfileDataWrapper.Data data, Action<bool> callback)
        {
            LoadingIndicator.Active();
            UserControl.BuyProfile(data, (result) =>
            {
                LoadingIndicator.Complete();

                switch (result)
                {
                    case 1000:
                        if (callback != null)
                            callback(true);
                        break;
                    case -5101:
                        OpenAlreadyHaveProfilePopup(() =>
                            {
                                if (callback != null)
                                    callback(false);
                            });
                        break;
                    case -5102:
                        OpenCanNotBuyProfilePopup(() =>
                            {
                                if (callback != null)
                                    callback(false);
                            });
                        break;
                    default:
                        ApiExceptControl.Except();
                        break;
                }
            });
        }

        /// <summary>
        /// Applies the bought profile through UserControl.ChangeProfile. The callback runs for
        /// result 1000, and any other result is passed to ApiExceptControl.Except.
        /// </summary>
        private void RequestChangeProfile(ProfileDataWrapper.Data data, Action callback)
        {
            LoadingIndicator.Active();
            UserControl.ChangeProfile(data, (result) =>
            {
                LoadingIndicator.Complete();

                switch (result)
                {
                    case 1000:
                        if (callback != null)
                            callback();
                        break;
                    default:
                        ApiExceptControl.Except();
                        break;
                }
            });
        }

        /// <summary>
        /// One-button notice built from locale entry 6035, shown for buy result -5101. callback
        /// runs whichever button closes it.
        /// </summary>
        private Popup OpenAlreadyHaveProfilePopup(Action callback)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6035, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6035, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6035, LocaleControl.LanguageBuiltInType, LocaleType.Button);

            return Popup.Open("Popup_Notice_1Btn", param,
                (pop, btn) =>
                {
                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Same kind of notice, built from locale entry 6036 and shown for buy result -5102.
        /// </summary>
        private Popup OpenCanNotBuyProfilePopup(Action callback)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6036, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6036, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6036, LocaleControl.LanguageBuiltInType, LocaleType.Button);

            return Popup.Open("Popup_Notice_1Btn", param,
                (pop, btn) =>
                {
                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Two-button popup from locale entry 6037 that shows the bought icon. callback receives
        /// btn.isOk, so the caller gets false when the player cancels.
        /// </summary>
        private Popup OpenProfileBuyConfirmPopup(ProfileDataWrapper.Data data, Action<bool> callback)
        {
            ProfileBuyConfirmPopup.Param param = new ProfileBuyConfirmPopup.Param();
            param.title = LocaleControl.GetString(6037, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6037, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6037, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(6037, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
            param.profilePath = data.IconImagePath;

            return Popup.Open("Popup_Profile_Buy_Confirm", param,
                (pop, btn) =>
                {
                    if (callback != null)
                        callback(btn.isOk);
                });
        }
    }
}
