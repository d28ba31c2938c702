/*
 * Drives the game settings popup. It gives the popup text-provider callbacks for its three views,
 * filled from locale strings and the current quality, sync, sound and account values, plus action
 * callbacks that change those values and refresh the popup. Account linking moves through
 * SettingView.STATE screens: OnAccount picks the first screen, ConnectFlatform signs in and either
 * stores a found account for a confirm screen or links the platform to the current guest account,
 * OnOk carries out the confirm screens, and OnBack steps back one screen. The presenter closes
 * with true when the popup closes, when touch sync calibration starts, and after a language change
 * reloads the scene.
 */
namespace Quaretra {
	using Ext.Event;
	using Mina.Util.Recording;
	using Mina.Wrapper;
	using Network.Model.Entity;
	using System.Collections.Generic;
	using UnityEngine;

	public class GameSettingPresenter : IPresenter {
		/// <summary>
		/// Multiplied by NoteSync for the displayed music sync offset; for example, NoteSync 3
		/// shows 0.06.
		/// </summary>
		private readonly float SYNC_TIME = 0.02f;
		/// <summary>
		/// GetGameOptionViewParam turns off the plus button when NoteSync equals this value.
		/// </summary>
		private readonly int SYNC_MAX_VALUE = 4;

		/// <summary>
		/// Set by ConnectFlatform when the chosen channel already has an account, and used by OnOk
		/// in the PrevisouAccountConfirm state to log in to it.
		/// </summary>
		protected Authentication authInfo;

		protected override void OnOpen() {
			GameSettingPopup.Param param = new GameSettingPopup.Param() {
				title = LocaleControl.GetString(31600001L),
				settingText = LocaleControl.GetString(31600002L),
				gameOptionText = LocaleControl.GetString(31600003L),
				supportText = LocaleControl.GetString(31600004L),
				onCustomer = OnCustomer,
				onTerms = OnTerms,
				onPrivacy = OnPrivacy,
				onHelp = OnHelp,
				onCredit = OnCredit,
				onSwitchAccount = OnSwitchAccount,
				onGraphic = OnGraphic,
				onTouchSyncAdjust = OnTouchSyncAdjust,
				onTouchSyncReset = OnTouchSyncReset,
				onMusicSyncMinus = OnMusicSyncMinus,
				onMusicSyncPlus = OnMusicSyncPlus,
				onBGM = OnBGM,
				onEffectSound = OnEffectSound,
				onAccount = OnAccount,
				onDisconnect = OnDisconnect,
				onLanguage = OnLanguage,
				onBack = OnBack,
				onConnectFacebook = OnConnectFacebook,
				onConnectGoogle = OnConnectGoogle,
				onOk = OnOk,
				supportViewFunc = GetSupportViewParam,
				gameOptionViewFunc = GetGameOptionViewParam,
				settingViewFunc = GetSettingViewParam
			};

			// Any popup result closes the presenter with true; the second delegate binds the three
			// tab-touch events right after the popup opens.
			Popup.Open("Popup_Game_Setting", param, delegate (Popup pop, Popup.Result btn) {
				Close(true);
			}, delegate (Popup popup) {
				popup.BindEvent<GameSettingPopup.TouchEvent>(GameSettingPopup.TouchEvent.Setting, delegate (int key, object arg) {
					OnSetting((GameSettingPopup)popup);
				});
				popup.BindEvent<GameSettingPopup.TouchEvent>(GameSettingPopup.TouchEvent.GameOption, delegate (int key, object arg) {
					OnGameOption((GameSettingPopup)popup);
				});
				popup.BindEvent<GameSettingPopup.TouchEvent>(GameSettingPopup.TouchEvent.Supprot, delegate (int key, object arg) {
					OnSupprot((GameSettingPopup)popup);
				});
			});
		}

		private void OnSetting(GameSettingPopup popup) {}

		private void OnGameOption(GameSettingPopup popup) {}

		private void OnSupprot(GameSettingPopup popup) {}

        /// <summary>
        /// Shows the loading indicator for 0.5 before opening a mailto link built from the locale
        /// support address.
        /// </summary>
        private void OnCustomer(GameSettingPopup popup) {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            string gameEmail = "mailto:" + LocaleControl.GetString(20403119L);
			if (gameEmail != null) {
				LoadingIndicator.Active();
                Wait.Active(0.5f, true, (Wait.Data _) => {
                    LoadingIndicator.Complete();
                    Application.OpenURL(gameEmail);
                });
			}
		}

		private void OnTerms(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// The terms and privacy pages take their URLs from locale entries 105 and 108.
			var url = LocaleControl.GetString(105L);
			ViewControl.OpenWebBrowser(url);
		}

		private void OnPrivacy(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			var url = LocaleControl.GetString(108L);
			ViewControl.OpenWebBrowser(url);
		}

		private void OnHelp(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // The settings popup stays hidden while the Help presenter is open and is shown again
            // whatever that presenter returns.
            popup.Hide();
            PresenterFactory.Open(PresenterFactory.Type.Help, new HelpPresenter.Param() {
                selectCode = 0,
            }, delegate (IPresenter.Result isOk) {
                popup.Show();
            });
        }

		private void OnCredit(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			var param = new Popup.Param();
			Popup.Open("Popup_Credit", param, delegate (Popup pop, Popup.Result btn) {
				
			});
		}

		private void OnSwitchAccount(GameSettingPopup gameSettingPopup) {
        }

		/// <summary>
		/// Picking the current quality returns early, with no sound.
		/// </summary>
		private void OnGraphic(GameSettingPopup popup, int value) {
			if(GameControl.Quality == value) {
				return;
			}

			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
			GameControl.Quality = value;
		}

		private void OnTouchSyncAdjust(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// After the fade, play mode switches to non-tutorial AutoSync, both the presenter and
			// the popup are closed, and the ingame loading scene opens.
			Fade.Out(Color.black, 0.5f, delegate () {
				IngameView.IsTutorialPlay = false;

				GameControl.PlayMode = GameControl.PLAYMODE_TYPE.AutoSync;
				TrackingControl.Retention("Info_TouchSync");

				Close(true);
				popup.Close();

				SceneControl.OpenScene(SceneControl.SCENE_TYPE.IngameLoading);
			});
		}

		private void OnTouchSyncReset(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

			// Resetting only zeroes the calibration and shows a toast; the popup is not refreshed.
			GameControl.Calibration = 0f;
			Toast.Active(LocaleControl.GetString(20403120L), ViewControl.ToastTouchable, ViewControl.ToastTime);
		}

		private void OnMusicSyncMinus(GameSettingPopup popup) {
			var sync = GameControl.NoteSync - 1;
			if (GameControl.NoteSync == sync) {
				return;
			}

			// Steps NoteSync by one. The only range limits are the button flags
			// GetGameOptionViewParam sets at 0 and SYNC_MAX_VALUE, and Refresh is called so the
			// new value can be shown.
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
			GameControl.NoteSync = sync;
			popup.Refresh();
		}

		private void OnMusicSyncPlus(GameSettingPopup popup) {
			var sync = GameControl.NoteSync + 1;
			if (GameControl.NoteSync == sync) {
				return;
			}

			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
			GameControl.NoteSync = sync;
			popup.Refresh();
		}

		private void OnBGM(GameSettingPopup popup, bool isOn) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

			// The switch is stored as 1 or 0 in SoundControl, mirrored into BgmPlayer, and the
			// music volume is set to 0.7 or 0.
			SoundControl.BGM = isOn ? 1 : 0;
			BgmPlayer.isBGM = isOn;
			BgmPlayer.SetVolume(isOn == true ? 0.7f : 0f, true);
		}

		private void OnEffectSound(GameSettingPopup popup, bool isOn) {
			SoundControl.EffectSound = isOn ? 1 : 0;
			BgmPlayer.isEffectSound = isOn;
			// Unlike OnBGM, the click plays after the new setting is stored.
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
		}

		private void OnAccount(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// The linked-account screen needs all three: a saved channel of at least 0, a
			// connected platform, and a user sns value of at least 0; otherwise the
			// channel-selection screen is shown.
			if( (int)AccountControl.SaveAccountChannel > -1 && AccountControl.IsConnectPlatform() && (int)UserControl.Me.sns > -1) {
				popup.RefreshSettingViewLayout(SettingView.STATE.AlreadyFlatformChannel);
			} else {
				popup.RefreshSettingViewLayout(SettingView.STATE.SelectFlatformChannel);
			}
		}

		private void OnDisconnect(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// Only opens the confirm screen; the unlink itself runs in OnOk.
			popup.RefreshSettingViewLayout(SettingView.STATE.DisconnectConfirm);
			popup.Refresh();
		}

		private void OnLanguage(GameSettingPopup popup, int code) {
			if(LocaleControl.LanguageCode == code) {
				return;
			}

			// Choosing the current language does nothing; any other code is narrowed to Int16 for
			// the request.
			RequestChangeLanguage(popup, (System.Int16)code);
		}

		private void OnBack(GameSettingPopup popup, SettingView.STATE state) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);

			// Back steps one screen up: select and already-linked go to Main, disconnect confirm
			// goes to already-linked, and previous-account confirm goes to select; any other state
			// only plays the sound.
			switch (state) {
				case SettingView.STATE.SelectFlatformChannel: {
						popup.RefreshSettingViewLayout(SettingView.STATE.Main);
						popup.Refresh();
					}
					break;
				case SettingView.STATE.AlreadyFlatformChannel: {
						popup.RefreshSettingViewLayout(SettingView.STATE.Main);
						popup.Refresh();
					}
					break;
				case SettingView.STATE.DisconnectConfirm: {
						popup.RefreshSettingViewLayout(SettingView.STATE.AlreadyFlatformChannel);
						popup.Refresh();
					}
					break;
				case SettingView.STATE.PrevisouAccountConfirm: {
						popup.RefreshSettingViewLayout(SettingView.STATE.SelectFlatformChannel);
						popup.Refresh();
					}
					break;
			}
		}

		private void OnConnectFacebook(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// ConnectFlatform finishes asynchronously, so this Refresh runs before sign-in ends;
			// its callbacks refresh again when the screen changes.
			ConnectFlatform(popup, PlatformChannel.FACEBOOK);
			popup.Refresh();
		}

		private void OnConnectGoogle(GameSettingPopup popup) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			ConnectFlatform(popup, PlatformChannel.GOOGLE);
			popup.Refresh();
		}

		private void OnOk(GameSettingPopup popup, SettingView.STATE state) {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// Only the two confirm states act; any other state just plays the sound.
			if (state == SettingView.STATE.PrevisouAccountConfirm) {
				// 이전 계정으로 전환 => 계정 로그인하며 로그인한 계정으로 전환하고 리로드
				LoadingIndicator.Active();
				// 1000 resets the whole system on the stored account; -3002 and -5002 show notice
				// 500; other codes only hide the indicator.
				LoginControl.Login(authInfo.provider, authInfo.userID, authInfo.localPassword, false, delegate (int result, List<RecentProvide> list) {
					LoadingIndicator.Complete();
					switch (result) {
						case 1000: {
								SystemControl.Reset();
								break;
							}
						case -3002:
						case -5002: {
								ViewControl.OpenNotice1BtnPopup(500, null);
								break;
							}
					}
				});
			} else if(state == SettingView.STATE.DisconnectConfirm) {
				// 계정 연동 해제
				DisconnectFlatform(popup);
			}
		}

		private void DisconnectFlatform(GameSettingPopup popup) {
			if ((int)AccountControl.SaveAccountChannel > -1) {
				LoadingIndicator.Active();
				// Whatever the result, the user is then marked as GUEST and the view returns to
				// Main.
				AccountControl.DisconnectSNSAccount(AccountControl.SaveAccountChannel, false, delegate (int result) {
					LoadingIndicator.Complete();
					UserControl.SetPlatformChannel(PlatformChannel.GUEST);
					popup.RefreshSettingViewLayout(SettingView.STATE.Main);
					popup.Refresh();
				});
			}
		}

		private void ConnectFlatform(GameSettingPopup popup, PlatformChannel channel) {
			LoadingIndicator.Active();
			AccountControl.AllSignOut(PlatformChannel.GUEST);
			// Same sign-out-then-sign-in sequence as the login flow; a failed sign-in only hides
			// the indicator.
			AccountControl.SignIn(channel, false, delegate (bool success) {
				AccountControl.TempChannel = channel;
				LoadingIndicator.Complete();
				if (success) {
					Debug.Log("success!!!!");
					LoadingIndicator.Active();
					AccountControl.FindSNSAccount(delegate (int result, Authentication authInfo) {
						LoadingIndicator.Complete();
							switch(result) {
							case 1000: {
									// 바인딩 된 계정 있음
									if (this.authInfo != null) {
										this.authInfo = new Authentication();
									}
									// The found account is kept for OnOk, and the view moves to
									// the screen asking whether to switch to it.
									this.authInfo = authInfo;
									popup.RefreshSettingViewLayout(SettingView.STATE.PrevisouAccountConfirm);
									popup.Refresh();
								}
								break;
							case -5104: {
									// 바인딩 된 계정 없음
									if(AccountControl.SaveAccountChannel == PlatformChannel.GUEST && AccountControl.IsSignIn(channel)) {
										// 현재 계정에 플랫폼 연결
										AccountControl.ConnectPlatform(AccountControl.TempChannel, delegate (int resultz) {
											// Linking happens only while the saved channel is
											// GUEST and the channel is signed in. On 1000,
											// TempChannel becomes the saved channel and is reset
											// to NONE; other results leave the screen unchanged.
											if(resultz == 1000) {
												AccountControl.SaveAccountChannel = AccountControl.TempChannel;
												UserControl.SetPlatformChannel(AccountControl.SaveAccountChannel);												
												AccountControl.TempChannel = PlatformChannel.NONE;
												popup.RefreshSettingViewLayout(SettingView.STATE.Main);
												popup.Refresh();
											}
										});
									}
								}
								break;
							// Other results show the wrong-account popup, and dismissing it does
							// nothing more.
							default: {
									ViewControl.OpenWrongAccountPopup(delegate () {
									});
								}
								break;
						}
					});
				}
			});
		}

		private void RequestChangeLanguage(GameSettingPopup popup, System.Int16 language) {
			LoadingIndicator.Active();

			// The indicator stays up on success until the scene reloads. On success the current
			// scene is reopened, with Result mapped to Lobby, then a news update is broadcast and
			// the presenter closes.
			UserControl.ChangeLanguage(language, delegate (int result) {
				switch (result) {
					case 1000: {
							LocaleControl.LanguageCode = language;
							popup.Close();
							var s = SceneControl.SceneId;
							if(SceneControl.SceneId == SceneControl.SCENE_TYPE.Result) {
								s = SceneControl.SCENE_TYPE.Lobby;
							}
							SceneControl.OpenScene(s, delegate () {
								BroadcastTunnel<string, object[]>.Notify("com.quaretra.news.update", null);
								Close(true);
							});
							break;
						}
					default: {
							LoadingIndicator.Complete();
							// unknown
							break;
						}
				}
			});
		}

		/// <summary>
		/// Each view provider fills the param object taken from the view and returns it.
		/// </summary>
		private SupportView.Param GetSupportViewParam(SupportView view) {
			SupportView.Param param = view.GetParam();
			param.customerText = LocaleControl.GetString(31600031L);
			param.termsText = LocaleControl.GetString(31600033L);
			param.privacyText = LocaleControl.GetString(31600034L);
			param.helpText = LocaleControl.GetString(31600035L);
			param.creditText = LocaleControl.GetString(31600036L);
			param.emailText = LocaleControl.GetString(20403119L);
			return param;
		}

		private GameOptionView.Param GetGameOptionViewParam(GameOptionView view) {
			GameOptionView.Param param = view.GetParam();

			param.graphicTitleText = LocaleControl.GetString(31600020L);
			param.graphicLowText = LocaleControl.GetString(31600025L);
			param.graphicHighText = LocaleControl.GetString(31600024L);
			param.graphicValue = GameControl.Quality;

			param.touchSyncTitleText = LocaleControl.GetString(31600021L);
			param.touchSyncAdjustText = LocaleControl.GetString(31600026L);
			param.touchSyncResetText = LocaleControl.GetString(31600027L);

			param.musicSyncTitleText = LocaleControl.GetString(31600022L);
			var sync = GameControl.NoteSync;
			param.isAbleMinus = true;
			param.isAblePlus = true;
			// At NoteSync 0, a fixed label is shown and minus is disabled. Otherwise, for example
			// NoteSync 2 gives 0.04, formatted after a "+ " prefix, and plus is disabled only when
			// NoteSync equals SYNC_MAX_VALUE.
			if (sync == 0) {
				param.musicSyncValueText = LocaleControl.GetString(20403121L);
				param.isAbleMinus = false;
			} else {
				var syncTime = sync * SYNC_TIME;
				param.musicSyncValueText = string.Format("+ " + LocaleControl.GetString(31600028L), syncTime);
				if(sync == SYNC_MAX_VALUE) {
					param.isAblePlus = false;
				}
			}

			param.bgmTitleText = LocaleControl.GetString(31600029L);
			param.bgmOnText = LocaleControl.GetString(31600037L);
			param.bgmOffText = LocaleControl.GetString(31600038L);
			param.bgmValue = SoundControl.BGM;

			param.effectSoundTitleText = LocaleControl.GetString(31600030L);
			param.effectSoundOnText = LocaleControl.GetString(31600037L);
			param.effectSoundOffText = LocaleControl.GetString(31600038L);
			param.effectSoundValue = SoundControl.EffectSound;

			return param;
		}

		private SettingView.Param GetSettingViewParam(SettingView view) {
			SettingView.Param param = view.GetParam();

			param.accountTitleText = LocaleControl.GetString(31600005L);
			param.languageTitleText = LocaleControl.GetString(31600006L);

			// The two language entries carry fixed spacing values of 88 and 6.
			List<SettingView.LanguageInfo> langList = new List<SettingView.LanguageInfo>();
			SettingView.LanguageInfo infoKr = new SettingView.LanguageInfo();
			infoKr.language = LocaleControl.GetString(31600008L);
			infoKr.space = 88;
			langList.Add(infoKr);
			SettingView.LanguageInfo infoEn = new SettingView.LanguageInfo();
			infoEn.language = LocaleControl.GetString(31600009L);
			infoEn.space = 6;
			langList.Add(infoEn);
			param.languages = langList;
			param.currentLanguage = LocaleControl.LanguageCode;

			param.backText = LocaleControl.GetString(20404018L);
			param.connectTitleText = LocaleControl.GetString(31600011L);
			param.facebookText = LocaleControl.GetString(31600014L);
			param.googleText = LocaleControl.GetString(31600013L);
			param.channel = AccountControl.SaveAccountChannel;
			param.alreadyTitleText = LocaleControl.GetString(31600019L);
			// For FACEBOOK or GOOGLE with a user sns value of at least 0, the text names that
			// channel through format 31600017; every other case uses 31600007. The account and
			// linked texts always match.
			switch (AccountControl.SaveAccountChannel) {
				case PlatformChannel.FACEBOOK: {
						if ((int)UserControl.Me.sns > -1) {
							param.accountStateText = param.alreadyChannelText = string.Format(LocaleControl.GetString(31600017L), LocaleControl.GetString(31600014L));
						} else {
							param.accountStateText = param.alreadyChannelText = LocaleControl.GetString(31600007L);
						}
						break;
					}
				case PlatformChannel.GOOGLE: {
						if ((int)UserControl.Me.sns > -1) {
							param.accountStateText = param.alreadyChannelText = string.Format(LocaleControl.GetString(31600017L), LocaleControl.GetString(31600013L));
						} else {
							param.accountStateText = param.alreadyChannelText = LocaleControl.GetString(31600007L);
						}
						break;
					}
				default: {
						param.accountStateText = param.alreadyChannelText = LocaleControl.GetString(31600007L);
						break;
					}
			}
			param.okText = LocaleControl.GetString(20404001L);
			param.cancelText = LocaleControl.GetString(20404002L);
			// confirmText is set only in the two confirm states; otherwise it keeps whatever
			// GetParam returned.
			if (view.State == SettingView.STATE.PrevisouAccountConfirm) {
				param.confirmText = LocaleControl.GetString(31600016L);
			} else if (view.State == SettingView.STATE.DisconnectConfirm) {
				param.confirmText = LocaleControl.GetString(31600018L);
			}
            return param;
		}	

	}

}
