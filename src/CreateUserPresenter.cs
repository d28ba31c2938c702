/*
 * Walks a new user through picking a login channel and then a nickname. Opening shows the platform
 * popup. A channel pick signs in and then either adopts an account the server already holds for
 * that channel or moves on to nickname entry. The nickname is checked on every edit, confirmed in
 * a second popup and sent as a sign-up request. The login popup is hidden rather than closed
 * between steps, so back and failure paths can show it again. The presenter closes with true only
 * once an account is set up or sign-up succeeds, and with false when the platform popup is
 * cancelled.
 */
namespace Quaretra {
	using Mina.Util.Recording;
	using Mina.Wrapper;
	using UnityEngine;
	using UnityEngine.UI;

	public class CreateUserPresenter : IPresenter {

		protected override void OnOpen() {
			// Every text comes from locale entry 10 in the built-in language: message indices 0
			// and 1 fill the body, and indices 2 to 4 label the channels.
			var param = new PlatformPopup.Param() {
				icon = LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Icon),
				title = LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Title),
				messages = new string[] { LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Message), LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 1) },
				channelText = new string[] { LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 2), LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 3), LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Message, 4) },
				btnOkText = LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Button),
				useBtnClose = true,
				onClickedSelectLoginHandler = OnClickedSelectLogin,
			};

			// Only a non-ok result is handled here, closing the presenter with false; success is
			// closed from inside OnClickedSelectLogin.
			Popup.Open("Popup_Platform", param, delegate (Popup pop, Popup.Result btn) {
				if (!btn.isOk) {
					Close(false);
				}
			});

		}

		/// <summary>
		/// Signs out of all channels first, then signs in to the chosen one; TempChannel is set
		/// whether or not sign-in succeeded.
		/// </summary>
		private void OnClickedSelectLogin(PlatformPopup loginPopup, PlatformChannel channel) {
			LoadingIndicator.Active();
			AccountControl.AllSignOut(PlatformChannel.GUEST);
			AccountControl.SignIn(channel, false, delegate (bool success) {
				AccountControl.TempChannel = channel;
				LoadingIndicator.Complete();
				if (success) {
					// A guest sign-in skips the account lookup and goes straight to nickname
					// entry.
					if (channel == PlatformChannel.GUEST) {
						loginPopup.Hide();
						OpenNicknameInputPopup(loginPopup);
					} else {
						LoadingIndicator.Active();
						// Code 1000 sets up the returned account and closes both popups with true;
						// -5104 falls through to nickname entry like a guest; any other code only
						// hides the indicator and leaves the login popup hidden.
						AccountControl.FindSNSAccount(delegate (int responseCode, Network.Model.Entity.Authentication authInfo) {
							LoadingIndicator.Complete();
							switch (responseCode) {
								case 1000: {
										LoginControl.SetupAccount(authInfo.provider, authInfo.userID, authInfo.localPassword);
										loginPopup.Close();
										Close(true);
										break;
									}
								case -5104: {
										loginPopup.Hide();
										OpenNicknameInputPopup(loginPopup);
										break;
									}
							}
						});
					}
				} else {
					// The login popup is hidden behind the error popup and shown again once that
					// popup is dismissed.
					loginPopup.Hide();
					ViewControl.OpenWrongAccountPopup(delegate () {
						loginPopup.Show();
					});
				}
			});
		}

		/// <summary>
		/// oldNickname pre-fills the field and defaults to empty.
		/// </summary>
		private void OpenNicknameInputPopup(PlatformPopup loginPopup, string oldNickname = "") {
			// 닉네임 파라미터
			var nicknameMinLength = LoginControl.NicknameMinLength;
			var nicknameMaxLength = LoginControl.NicknameMaxLength;

			var param = new InputPopup.Param() {
				icon = LocaleControl.GetString(11L, LocaleControl.LanguageBuiltInType, LocaleType.Icon),
				title = LocaleControl.GetString(11L, LocaleControl.LanguageBuiltInType, LocaleType.Title),
				message = LocaleControl.GetString(11L, LocaleControl.LanguageBuiltInType, LocaleType.Message),
				btnOkText = LocaleControl.GetString(10L, LocaleControl.LanguageBuiltInType, LocaleType.Button),
				isAutoDisableIfEmpty = true,
				defaultInputValues = new InputPopup.DefaultInput[] {
					new InputPopup.DefaultInput {
						characterLimit = nicknameMaxLength,
						text = oldNickname,
						placeHolder = LocaleControl.GetString(20403011L),
					}
				}
			};

			// 이름이 바뀔때마다 입력 유효한지 확인합니다.
			var isValid = false;
			// isValid is shared with validCheckListener below, so the verdict for the latest edit
			// decides whether OK moves on to confirmation.
			param.updateListeners = new System.Action<InputPopup, System.String>[] {
				delegate (InputPopup pop, string str) {
					var text = pop.GetMessageString(1);
					// When the message string is null, the listener returns before touching
					// isValid or the button, so the previous verdict stands.
					if( text == null ) {
						return;
					}

					isValid = false;
					// Checks run in order: empty input clears the warning but keeps OK disabled,
					// then the length limits, then spaces; a string with the right length that
					// contains a space gets the space warning.
					if( string.IsNullOrEmpty(str) ) {
						pop.VerifyString = string.Empty;
					}
					else if( false == Ext.String.StringExtension.IsValidLength(str, nicknameMinLength, nicknameMaxLength) ) {
						pop.VerifyString = LocaleControl.GetString(20403008L);
					}
                    else if (str.Contains(" "))
                    {
                        pop.VerifyString = LocaleControl.GetString(20403001L);
                    }
                    else {
						pop.VerifyString = string.Empty;
						isValid = true;
					}
					
					pop.BtnOkEnable = isValid;
				}
			};

			// 입력 후 엔터를 누르면 실행됩니다.
			param.endEditListeners = new System.Action<InputPopup, System.String>[] {
				delegate (InputPopup pop, string str) {
					// The filtered text is what OpenNicknameConfirmPopup later reads from
					// InputString.
					pop.InputString = InputControl.Filtering(str);
				}
			};

			// 확인버튼 눌렀는지 확인함
			// false 를 리턴하면 정상처리 종료, true 를 리턴하면 이후 코드가 실행됩니다.
			param.validCheckListener = delegate (InputPopup pop) {
				// 정상처리 = 닉네임 신청 컨펌 팝업 실행
				if( isValid ) {
					OpenNicknameConfirmPopup(pop, loginPopup);
					return false;
				}

				return true;
			};

			// 뒤로가기 버튼을 눌렀을 경우
			var isBack = false;
			// Back restores the login popup and closes only this input popup; isBack tells the
			// result callback not to close the login popup as well.
			param.onClikedBackListener = delegate (InputPopup pop) {
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);

				// 뒤로가기 이벤트는 선택한 플랫폼에 따라 뒤로 가기 처리 방식이 다리 때문에 이 변수로 판단한다.
				isBack = true;
				loginPopup.Show();
				pop.Close();
			};

			// A non-ok result that did not come from back (for example the close button) closes
			// the whole login popup.
			Popup.Open("Popup_Input_1Btn", param, delegate (Popup pop, Popup.Result btn) {
				if (!btn.isOk) {
					if (!isBack) {
						loginPopup.Close();
					} else {
						pop.Close();
					}
				}
			});
		}

		private void OpenNicknameConfirmPopup(InputPopup inputPopup, PlatformPopup loginPopup) {

			// The nickname is read before the input popup is hidden, and the confirm popup shows
			// it between two locale lines.
			var nickname = inputPopup.InputString;

			var param = new MessagePopup.Param {
				icon = LocaleControl.GetString(12L, LocaleControl.LanguageBuiltInType, LocaleType.Icon),
				title = LocaleControl.GetString(12L, LocaleControl.LanguageBuiltInType, LocaleType.Title),
				btnOkText = LocaleControl.GetString(12L, LocaleControl.LanguageBuiltInType, LocaleType.Button),
				btnCancelText = LocaleControl.GetString(12L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1),
				messages = new string[] { LocaleControl.GetString(20403015L), nickname, LocaleControl.GetString(20403016L) }
			};

			inputPopup.Hide();
			Popup.Open("Popup_Confirm_2Btn", param, delegate (Popup pop, Popup.Result btn) {

				// On success the input popup is confirmed, the login popup is closed and the
				// presenter closes with true. On failure the input popup comes back with an empty
				// field. Cancel brings it back with the text kept.
				if (btn.isOk) {
					RequestSignUp(nickname, (bool isSucceed) =>
					{
						if(isSucceed)
						{
							inputPopup.Ok();
							loginPopup.Close();
							Close(true);
						}
						else
						{
							inputPopup.Show();
							inputPopup.InputString = string.Empty;
						}
					});
				}
				else {
					inputPopup.Show();
				}
			});
		}

		/// <summary>
		/// Each result reaches the callback: 1000 reports true at once, and every other code shows
		/// a notice popup and reports false only after it is dismissed. retryStep is passed
		/// straight through; this class always calls with the default 0.
		/// </summary>
		private void RequestSignUp(string nickname, System.Action<bool> callback, int retryStep = 0) {
			LoadingIndicator.Active();

			LoginControl.SignUp(retryStep, nickname, LocaleControl.LanguageCode, delegate (int result) {
				LoadingIndicator.Complete();
				switch (result) {
					case 1000: {
							callback?.Invoke(true);
							break;
						}
					case -5000: {
							ViewControl.OpenNotice1BtnPopup(13, delegate () {
								callback?.Invoke(false);
							});
							break;
						}
					case -5001: {
							ViewControl.OpenNotice1BtnPopup(14, delegate () {
								callback?.Invoke(false);
							});
							break;
						}
					// -5113 shows the same notice, 14, as -5001.
					case -5113: {
							ViewControl.OpenNotice1BtnPopup(14, delegate () {
								callback?.Invoke(false);
							});
							break;
						}
					case -5006: {
							ViewControl.OpenNotice1BtnPopup(15, delegate () {
								callback?.Invoke(false);
							});
							break;
						}
					// -1000 and any code not listed above share notice 16.
					case -1000:
					default: {
							ViewControl.OpenNotice1BtnPopup(16, delegate () {
								callback?.Invoke(false);
							});
							break;
						}
				}
			});

		}

	}

}
