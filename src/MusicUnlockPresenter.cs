/*
 * Asks the user to unlock a music stage, showing their pass ticket count and the music that must
 * be cleared first. Using a ticket hides the unlock popup and opens a confirm popup when tickets
 * remain, or a shortage popup offering a diamond purchase when none do. A confirmation leads to
 * RequestUnlockStage; a cancel re-shows the unlock popup. A server response of 1000 confirms the
 * unlock popup and closes the presenter with true. resultBuffer.isOk follows the unlock popup's
 * button, and completeCallback is called directly only for a non-OK result that was not a user
 * action.
 */
using System;
using UnityEngine;
using Ext.String;

namespace Quaretra {
	public class MusicUnlockPresenter : IPresenter {
        /// <summary>
        /// Hides the base Param; paramBuffer must hold this type, because OnOpen and
        /// RequestUnlockStage cast it.
        /// </summary>
        new public class Param : IPresenter.Param {
            public short selectedCode;
            public Difficult difficult;
        }


		#region 함수
        // initalize
		public MusicUnlockPresenter() : base() {}

        // set message
        protected override void OnOpen() {
            Param p     = (   Param)this.paramBuffer;

			MusicUnlockPopup.Param param = new MusicUnlockPopup.Param();
            // The icon, title, message and cancel text all come from locale key 2000L, in the
            // built-in language, one entry per LocaleType.
            param.icon      = LocaleControl.GetString(2000L, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			param.title		= LocaleControl.GetString(2000L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			param.message	= LocaleControl.GetString(2000L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			param.btnCancelText	= LocaleControl.GetString(2000L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
			param.useTitle	= LocaleControl.GetString(30100007L);
            // The shown count is capped at MusicTicketDisplayMaxCount. For example, with a cap of
            // 99, a count of 150 shows as 99.
            int displayTicket = UserControl.PassTicket > ViewControl.MusicTicketDisplayMaxCount ? (int)ViewControl.MusicTicketDisplayMaxCount : UserControl.PassTicket;
            param.ticketCount = string.Format(LocaleControl.GetString(30100021L), displayTicket.ToCommaSeparatedStringI());
            // The music that must be cleared first is chosen by GameControl from the selected
            // music and difficulty; only its name is shown.
            string musicName  = GameControl.GetMustClearMusic(MusicDataWrapper.GetData(p.selectedCode), p.difficult).MusicName;
            param.nextMusicTitle = string.Format(LocaleControl.GetString(30100008L), musicName);

            // An OK result only marks resultBuffer; the presenter itself is closed by
            // RequestUnlockStage. A non-OK result that did not come from a user action reports the
            // result through completeCallback at once.
            Popup.Open("Popup_Music_Unlock", param , delegate(Popup popup, Popup.Result btn) {
                if(btn.isOk) {
                    resultBuffer.isOk   = true;
                } else {
                    resultBuffer.isOk = false;
                    if(!btn.isUserAction) {
                        this.completeCallback(this.resultBuffer);
                    }
                }
            }, delegate(Popup popup) {
                popup.BindEvent<MusicUnlockPopup.TouchEvent>(MusicUnlockPopup.TouchEvent.UseTicket,     delegate(int key, object arg) { OnUseTicket(    (MusicUnlockPopup)popup); });
                popup.BindEvent<MusicUnlockPopup.TouchEvent>(MusicUnlockPopup.TouchEvent.Previous,      delegate(int key, object arg) { OnPreviousMusic((MusicUnlockPopup)popup); });
            });
            
		}
        /// <summary>
        /// Uses the plain IPresenter.Result, which holds the isOk flag set above.
        /// </summary>
        protected override IPresenter.Result AllocResultType() {
            return (IPresenter.Result)new IPresenter.Result();
        }

        /// <summary> 로컬 패스권 풀기 요청    </summary>
        private void RequestUnlockStage(MusicUnlockPopup popup) {
            Param p     = (Param)paramBuffer;
            LoadingIndicator.Active();

            GameControl.UnlockStage(p.selectedCode, delegate(int responseCode) {
                LoadingIndicator.Complete();
                // Only 1000 counts as success; on any other code the unlock popup is shown again.
                if(responseCode == 1000) {
                    popup.Ok();
                    Close(true);
                } else {
                    popup.Show();
                }
            });
        }

        private void OnPreviousMusic(MusicUnlockPopup popup) {
            popup.Close();
        }

        // 패스권 사용 버튼 누를 시
        private void OnUseTicket(MusicUnlockPopup popup) {

            // The unlock popup is hidden in both branches. Every cancel path leads back to
            // popup.Show(), except the diamond-shortage OK path, which aborts the popup and opens
            // the store.
            if(UserControl.PassTicket > 0) {
                popup.Hide();
                this.OpenUseUnlockTicketPopup(delegate(bool isOk) {
                    if(isOk) {
                        RequestUnlockStage(popup);
                    }else{
                        popup.Show();
                    }
                });
            }else{
                popup.Hide();
                OpenShortageUnlockTicketPopup(delegate(bool isOk) {
                    if(isOk) {
                        // With too few diamonds for PassTicketCost, a shortage popup follows. Its
                        // OK opens the store on the diamond tab; with enough diamonds, the unlock
                        // is requested directly.
                        if(UserControl.Diamond < SelectMusicControl.PassTicketCost) {
                            ViewControl.OpenShortageDiamondPopup(delegate(bool popIsOk) {
                                if(popIsOk) {
                                    popup.Abort();
                                    StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
                                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null, false);
                                }else{
                                    popup.Show();
                                }
                            });
                        }else{
                            RequestUnlockStage(popup);
                        }
                    }else{
                        popup.Show();
                    }
                });
            }
        }
        
        /// <summary>   패스권 부족 알림 팝업 (공용)  </summary>
        private Popup OpenShortageUnlockTicketPopup(Action<bool> callback = null) {
            MoneyPopup.Param param = new MoneyPopup.Param();
            param.title         = LocaleControl.GetString(2001L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.messages      = new string[] {
                LocaleControl.GetString(2001L, LocaleControl.LanguageBuiltInType, LocaleType.Message),
                string.Empty,
                SelectMusicControl.PassTicketCost.ToCommaSeparatedStringI(),
            };
            param.isPriceActive = true;
            param.btnOkText     = LocaleControl.GetString(2001L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
            param.btnCancelText = LocaleControl.GetString(2001L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
            param.type          = MoneyPopup.TYPE.UnlockTicket;
            return Popup.Open("Popup_Money_2Btn", param, delegate(Popup pop, Popup.Result btn) {
                if(callback != null) callback(btn.isOk);
            });
        }

        /// <summary>   패스권 사용 재확인 팝업 (공용)  </summary>
        private Popup OpenUseUnlockTicketPopup(Action<bool> callback = null) {
            MoneyPopup.Param param = new MoneyPopup.Param();
            param.title         = LocaleControl.GetString(6044L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.messages      = new string[] {
                LocaleControl.GetString(6044L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 0),
                string.Format(LocaleControl.GetString(6044L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 1), UserControl.PassTicket),
                string.Empty,
            };
            param.btnOkText     = LocaleControl.GetString(6044L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
            param.btnCancelText = LocaleControl.GetString(6044L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
            param.type          = MoneyPopup.TYPE.UnlockTicket;
            return Popup.Open("Popup_Money_2Btn", param, delegate(Popup pop, Popup.Result btn) {
                if(callback != null) callback(btn.isOk);
            });
        }

        /// <summary>   개봉권 사용 팝업 (공용) 이미 패스했음   </summary>
        private Popup OpenAlreadyOpenPopup(Action callback) {
            MessagePopup.Param param = new MessagePopup.Param();
			param.icon      = LocaleControl.GetString(6042L, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			param.title		= LocaleControl.GetString(6042L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			param.message	= LocaleControl.GetString(6042L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			param.btnOkText	= LocaleControl.GetString(6042L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            return Popup.Open("Popup_Notice_1Btn", param, delegate(Popup pop, Popup.Result btn) {
                if(callback != null) callback();
            });
        }
        /// <summary>   존재하지 않는 곡 알림 팝업 (공용)   </summary>
        private Popup OpenNotExistMusicPopup(Action callback) {
            MessagePopup.Param param = new MessagePopup.Param();
            param.icon      = LocaleControl.GetString(6043L, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			param.title		= LocaleControl.GetString(6043L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			param.message	= LocaleControl.GetString(6043L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			param.btnOkText	= LocaleControl.GetString(6043L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            return Popup.Open("Popup_Notice_1Btn", param, delegate(Popup pop, Popup.Result btn) {
                if(callback != null) callback();
            });
        }


		#endregion
	}
}
