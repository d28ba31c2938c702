/*
 * Runs the title screen as a chain of states: each SetState* method records a StateType and starts
 * its own work. It moves on directly, from a popup or presenter callback, or from a task added
 * with AddStateTask that keeps checking for completion. The usual path is network check, optional
 * language choice, two intro animations, terms acceptance, then asset loading and product info
 * reads. After that comes either automatic login for a saved account or the main menu, where the
 * NewGame event leads to user creation. Successful login ends in SetStateNextScene, which chooses
 * the lobby or tutorial presenters by tutorial step.
 */
using Mina.Wrapper;
using Ext.Unity3D;
using Quaretra.Network;
using Quaretra.Network.Model.Entity;
using UnityEngine;

namespace Quaretra
{
    public class TitleScene : Scene
    {
        /// <summary>
        /// Values passed to SetState; each SetState* method below sets exactly one of them before
        /// doing its own work.
        /// </summary>
        public enum StateType
        {
            NetworkCheck = 0,
            SelectLanguage,
            Intro1,
            Intro2,
            TermsAndPolicy,

            Loading,
            LoadingDone,

            Main,

            NewGame,
            AutoLogin,

            NextScene,
        };

        private TitleView sceneView;

        private string versionString;

        /// <summary>
        /// Terms acceptance is stored in PlayerPrefs as 1 or 0 under a fixed key. An unset key
        /// reads as 0, so a fresh install counts as not accepted and SetStateTermsAndPolicy opens
        /// the terms presenter.
        /// </summary>
        public bool IsTermsAndPolicy {
            set { PlayerPrefs.SetInt("vrraveawerbawawve", value ? 1 : 0); }
            get { return 1 == PlayerPrefs.GetInt("vrraveawerbawawve", 0); }
        }
        
        private int termsPage;

        /// <summary>
        /// The NewGame binding made here is removed in OnClose, so the two must stay paired.
        /// </summary>
        protected override void OnOpen()
        {
			BgmPlayer.PlaySingle(AssetPathControl.BGM_MAIN, true);
			
			SleepTimeoutWrapper.SetNeverSleep();

            sceneView = SceneViewComponent as TitleView;
			sceneView.BindEvent(TitleView.EventType.NewGame, (evt, go) =>
			{
				OnNewGame();
			});

            versionString = VersionControl.VersionString;

            SetStateNetworkCheck();
        }

        protected override void OnClose()
        {
            SceneControl.IsUpdateGC = true;

            sceneView.RemoveEvent(TitleView.EventType.NewGame);
        }

        protected override void OnBack()
        {
			ViewControl.OpenExitPopup();
        }

        /// <summary>
        /// Branches on the server state NetworkControl already holds. A valid connection with a
        /// usable saved account skips language selection and goes to the intro; otherwise the
        /// player picks a language first. Each invalid state opens a popup and leaves the flow at
        /// NetworkCheck until that popup's callback resets or quits.
        /// </summary>
        private void SetStateNetworkCheck()
        {
            SetState(StateType.NetworkCheck);

            if(NetworkControl.IsValid) {
                if(LoginControl.IsAccountExists && LoginControl.IsLoginAvailable) {
                    SetStateIntro1();
                }
                else {
                    SetStateSelectLanguage();
                }
            }
            else {
                switch(NetworkControl.State) {
                case NetworkControl.ServerState.Maintenance:
                    ViewControl.OpenWebBrowser(NetworkControl.NoticeAddress, 
                        WebView.WebViewType.Basic, 0.5f, true, ()=>{
                            SystemControl.Quit();
                        });
                    break;
                case NetworkControl.ServerState.Failed:
                    ViewControl.OpenHttpIrreducibleErrorPopup(NetworkControl.ServerStateHttpErrorStatus, 
                        (pop, btn) => {
                            SystemControl.Reset();
                        });
                    break;
                case NetworkControl.ServerState.TimeOut:
                case NetworkControl.ServerState.Error:
						ViewControl.OpenNetworkIrreducibleFailedPopup(NetworkControl.ServerStateErrCode, 
                        (pop, btn) => { 
                            SystemControl.Reset();
                        });
                    break;
                case NetworkControl.ServerState.Updated:
                    ViewControl.OpenClientUpdatedPopup();
                    break;
                case NetworkControl.ServerState.NotReachable:
                    // Only this popup offers a choice: OK resets the system to retry, and any
                    // other button quits the application.
                    ViewControl.OpenNetworkNotConnectedPopup((pop, btn) => { 
						if(btn.isOk) {
                            SystemControl.Reset();
                        } else {
							Application.Quit();
						}
                    });
                    break;
                case NetworkControl.ServerState.Unknown:
                    ViewControl.OpenDebugPopup("CLIENT ERROR", "SERVER_STATE.Unknwon", "Title Scene",
                        (pop, btn) => {
                            SystemControl.Reset();
                        });
                    break;
                default:
                    break;
                }
            }
        }
        
	    /// <summary>
	    /// The popup text comes from locale entry 8 in the build language. Whenever the player
	    /// changes the selection, updateCallback reloads that entry's message in the chosen
	    /// language and refreshes the popup, so it previews the choice.
	    /// </summary>
	    private void SetStateSelectLanguage()
        {
            SetState(StateType.SelectLanguage);

            LanguagePopup.Param param = new LanguagePopup.Param();
            param.icon = string.Empty;
            param.title = LocaleControl.GetString(8, VersionControl.BuildLanguage, LocaleType.Title);
            param.message = LocaleControl.GetString(8, VersionControl.BuildLanguage, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(8, VersionControl.BuildLanguage, LocaleType.Button);
            param.backBtnLock = true;
            param.language = Language.None;
            param.updateCallback = (popup, language) => {
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                string newMessage = LocaleControl.GetString(8, language, LocaleType.Message);
                popup.Refresh((Language) language, newMessage);
            };

            Popup.Open("Popup_Language", param, (popup, btn) => {
                if(btn.isOk) {
                    LanguagePopup.Result result = btn as LanguagePopup.Result;
                    // The locale code is written only when the popup reports a change. Any OK
                    // continues to the first intro, and a non-OK result does not advance the flow.
                    if(result.isChanged) {
						LocaleControl.LanguageCode = (short) result.language;
                    }
                    
                    SetStateIntro1();
                }
            });
        }

        private void SetStateIntro1()
        {
            SetState(StateType.Intro1);

            sceneView.ShowIntro();

            // The task re-checks the view each time it runs and moves to Intro2 once the opening
            // animation reports completion; Intro2 repeats this with the title animation.
            AddStateTask(() => {
                if (sceneView.IsOpenAnimCompleted) {
                    SetStateIntro2();
                }
            });
        }

        private void SetStateIntro2()
        {
            SetState(StateType.Intro2);

            sceneView.ShowTitleAni();

            AddStateTask(() => {
                if (sceneView.IsTitleAnimCompleted) {
                    SetStateTermsAndPolicy();
                }
            });
        }

        /// <summary>
        /// Previously accepted terms go straight to loading. Otherwise the terms presenter opens,
        /// and its callback marks the terms accepted, whatever the result, before loading starts.
        /// </summary>
        private void SetStateTermsAndPolicy()
        {
            SetState(StateType.TermsAndPolicy);
            if (IsTermsAndPolicy) {
                SetStateLoading();
            } else {
                PresenterFactory.Open(PresenterFactory.Type.TermsAndPolicy, null, (result) => {
                    IsTermsAndPolicy = true;

                    SetStateLoading();
                });
            }
        }

        /// <summary>
        /// Per-attempt loading fields, reset in SetStateLoading so a retry after a download failure
        /// starts fresh. They hold the last AssetControl state handled, whether product infos were
        /// read, and whether the mobile data warning popup is open.
        /// </summary>
        private AssetControl.STATE loadingState;
        private bool isDoneReadProductInfos;
        private bool isOpenTryDownloadPopup;
        private void SetStateLoading()
        {
            SetState(StateType.Loading);

            sceneView.DownloadWaitText.text = LocaleControl.GetString(101);
            sceneView.DownloadText.text = string.Empty;
            sceneView.UpdatingText.text = LocaleControl.GetString(104);
            sceneView.LoadingText.text = LocaleControl.GetString(103);
            sceneView.ShowVersion(versionString);
            // An installed asset version of 0 means nothing has been installed yet, so the
            // download variant is shown; any other value shows the updating variant.
            sceneView.ShowLoading((AssetControl.InstalledAssetVersion == 0)
                ? TitleView.LoadingType.Download : TitleView.LoadingType.Updating);
            sceneView.StartLoadingGauge();

            // The tip text is fetched through the delegate and stays empty until the locale data
            // is open.
            sceneView.Tip.Setup(0,
                ViewControl.LoadingTipTerm, () => (LocaleControl.IsOpened)
                    ? ViewControl.GetLoadingTip(): string.Empty);

            loadingState = AssetControl.STATE.None;
            isDoneReadProductInfos = false;
            isOpenTryDownloadPopup = false;

            // Passes true whenever the device is not on a local area network, which covers carrier
            // data and no connection.
            AssetControl.Open(Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork);

            AddStateTask(() => {

                // Asset progress fills 97.5% of the gauge, and the last 2.5% is added once product
                // infos are read. For example, progress 0.4 before the read shows 0.39, and
                // progress 1.0 after it shows 1.0.
                sceneView.UpdateLoadingGauge(AssetControl.Progress * 0.975f
                                             + (isDoneReadProductInfos ? 0.025f : 0.0f));

                CheckTryDownload();

                // Cases run only when AssetControl.State differs from the last value seen, so each
                // runs once per transition rather than on every task run. This matters for Done
                // and Except, which start a request or open a popup.
                if (loadingState != AssetControl.State) {
                    loadingState = AssetControl.State;
                    switch (AssetControl.State) {
                        case AssetControl.STATE.None:
                            break;
                        case AssetControl.STATE.Network:
                            break;
                        case AssetControl.STATE.OpenStorage:
                            if(AssetControl.InstalledAssetVersion != 0 && AssetControl.IsUpdating) {
                                sceneView.ShowLoading(TitleView.LoadingType.Updating);
                            }
                            break;
                        case AssetControl.STATE.OpenContents:
                            break;
                        case AssetControl.STATE.Download:
                            break;
                        case AssetControl.STATE.Done:
                            // Loading ends only after the store product infos are read with
                            // StoreControl.ReadProductTimeout. A 0.5 second wait then lets the
                            // full gauge show before the loading UI hides and the flow moves on.
                            StoreControl.StartReadProductInfos(StoreControl.ReadProductTimeout,
                                () => {
                                    isDoneReadProductInfos = true;
                                    Wait.Active(0.5f, false, (data) => {
                                        sceneView.HideLoading();
                                        sceneView.Tip.Stop();
                                        SetStateLoadingDone();
                                    });
                                });
                            break;
                        case AssetControl.STATE.Except:
                            // Retrying re-enters SetStateLoading, which resets the per-attempt
                            // fields and calls AssetControl.Open again, and then switches
                            // AssetControl to basic storage. Declining resets the system.
                            ViewControl.OpenDownloadFailedPopup((pop, btn) => {
                                if(btn.isOk) {
                                    if(LoadingIndicator.IsActive) {
                                        LoadingIndicator.Complete();
                                    }
                                    SetStateLoading();
                                    AssetControl.SetBasicStorage();
                                }
                                else {
                                    SystemControl.Reset();
                                }
                            });
                            break;
                        case AssetControl.STATE.UpdatedClientVersion:
                            ViewControl.OpenClientUpdatedPopup();
                            break;
                    }
                }
            });

        }

        /// <summary>
        /// With a usable saved account, the saved channel picks the login path: guest accounts log
        /// in automatically, while Google and Facebook first go through AutoSNSSignIn. Without such
        /// an account, the main menu waits for the NewGame button.
        /// </summary>
        private void SetStateLoadingDone()
        {
            SetState(StateType.LoadingDone);

            SceneControl.IsEnableBackButton = true;

			if(LoginControl.IsAccountExists && LoginControl.IsLoginAvailable) {
				switch(AccountControl.SaveAccountChannel) {
				case PlatformChannel.GUEST:
                    AccountControl.TempChannel = PlatformChannel.GUEST;
					SetStateAutoLogin();
					break;
				case PlatformChannel.GOOGLE:
				case PlatformChannel.FACEBOOK:
					if(AccountControl.CacheAccountChannel > PlatformChannel.NONE) {
						AutoSNSSignIn(AccountControl.SaveAccountChannel);
					} else {
						AutoSNSSignIn(AccountControl.SaveAccountChannel);
					}
					break;
				}

			} else {
				SetStateMain();
			}
        }

        /// <summary>
        /// Main is reached from several paths: no saved account, cancelled user creation, and
        /// blocked or failed login. The view's flags therefore decide whether the intro and version
        /// still need showing.
        /// </summary>
        private void SetStateMain()
        {
            SetState(StateType.Main);

            sceneView.ShowMain();
			
			if(!sceneView.IsShowTitleIntro) {
				sceneView.ShowIntro();
			}
			
			if(sceneView.IsShowVersion) {
				sceneView.ShowVersion(versionString);
			}
        }

        /// <summary>
        /// Success hides the main menu and proceeds to auto login; any other result returns to
        /// Main.
        /// </summary>
        private void SetStateNewGame()
        {
            SetState(StateType.NewGame);
            
            PresenterFactory.Open(PresenterFactory.Type.CreateUser, null, (result) => {
                if(result.isOk) {
                    sceneView.HideMain();
                    SetStateAutoLogin();
                } else {
                    SetStateMain();
                }
            });
        }

        private void SetStateAutoLogin()
        {
            SetState(StateType.AutoLogin);
			
			// The indicator spans the login request and is completed before any result is handled.
			LoadingIndicator.Active();
            LoginControl.LoginAuto((result, list) => {
                LoadingIndicator.Complete();

                switch (result) {
                    case NetworkUtility.Result.Success:
					
						// A non-null list holds rewards. They are loaded into ProvideControl and
						// shown in the provide presenter, and the next scene opens after that
						// presenter closes.
						if(list != null) {
                            ProvideControl.Clear();
                            ProvideControl.AddRewards(list, "all");
                            ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);
                            ProvidePresenter.Open(()=>{
								SetStateNextScene();
							}, "all");
						} else {
							SetStateNextScene();
						}
                        break;
                    case NetworkUtility.Result.LoginFailed:
                        // A LoginFailed result sends the player to user creation.
                        SetStateNewGame();
                        break;

                    case NetworkUtility.Result.InAppComplete_FailedWriting:

                        // The second argument is true once three or more incomplete purchase
                        // attempts have failed. Declining sets ForceFinishIncompletePurchase
                        // before the reset.
                        ViewControl.OpenIapRecoveryFaieldPopup
							((isOk) => 
							{
								if(!isOk) {
									LoginControl.ForceFinishIncompletePurchase = true;
								}
								SystemControl.Reset();
							}, 
							(3 <= LoginControl.IncompletePurchaseFailedCount));

                        break;

                    case NetworkUtility.Result.UpdateContentsFailed:
                        break;

                    case NetworkUtility.Result.BlackUserFailed:

                        // A BlackUserFailed result shows notice 500, then clears the saved account
                        // and returns to Main.
                        ViewControl.OpenNotice1BtnPopup(500, () => {
                            LoginControl.ClearAccount();
                            SetStateMain();
                        });

                        break;

                    default:
                        // Any result not listed above also clears the saved account and returns to
                        // Main.
                        LoginControl.ClearAccount();
                        SetStateMain();
                        break;
                }
            });
        }

        /// <summary>
        /// When CheckTutorialState is false, the lobby opens once the background is set up.
        /// Otherwise the tutorial step picks the presenters. Steps before ProleProfile show the
        /// profile tutorial and then the skip prompt, and steps before LeaderSkill show only the
        /// skip prompt. Accepting the skip opens the lobby, declining calls GoAutoSync, and later
        /// steps open nothing here.
        /// </summary>
        private void SetStateNextScene()
        {
            SetState(StateType.NextScene);

            if(TutorialControl.CheckTutorialState() == false) {
                ViewControl.SetupBackground(() => {
                    LoadingIndicator.Active();
                    SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby);
                });
            }
            else if(TutorialControl.Step < TutorialStep.ProleProfile) {

                PresenterFactory.Open(PresenterFactory.Type.TutorialProfile, null, (result) =>
                {
                    PresenterFactory.Open(PresenterFactory.Type.TutorialSkip, null, (result2) =>
                    {
                        if (result2.isOk)
                        {
                            ViewControl.SetupBackground(() =>
                            {
                                LoadingIndicator.Active();
                                SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby);
                            });
                        }
                        else
                        {
                            TutorialControl.GoAutoSync();
                        }
                    });

                });
            }
            else if(TutorialControl.Step < TutorialStep.LeaderSkill) {

                PresenterFactory.Open(PresenterFactory.Type.TutorialSkip, null, (result2) =>
                {
                    if (result2.isOk)
                    {
                        ViewControl.SetupBackground(() =>
                        {
                            LoadingIndicator.Active();
                            SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby);
                        });
                    }
                    else
                    {
                        TutorialControl.GoAutoSync();
                    }
                });
            }
        }

        /// <summary>
        /// Called on every loading task run. When AssetControl asks for a download attempt while
        /// downloading, a LAN connection starts it at once, and any other connection first shows
        /// the mobile data warning. isOpenTryDownloadPopup stops a second warning from opening
        /// while one is up; OK starts the download and any other button quits.
        /// </summary>
        private void CheckTryDownload()
        {
            if(isOpenTryDownloadPopup) {
                return;
            }
            
            if(AssetControl.IsRequireTryDownload && AssetControl.IsDownloading) {

				if(Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {

	                if(!isOpenTryDownloadPopup) {
	                    isOpenTryDownloadPopup = true;
	                    ViewControl.OpenDownloadByDataWarningPopup_WithSetupWifi((pop, btn) => {
	                        isOpenTryDownloadPopup = false;

	                        if(btn.isOk) {
	                            AssetControl.TryDownload();
	                        }
	                        else {
	                            SystemControl.Quit();
	                        }
	                    });
	                }
				}
				else {
					AssetControl.TryDownload();
				}
            }
        }

        /// <summary>
        /// Signs in through the given channel, then looks up the matching game account. TempChannel
        /// is recorded whether or not sign-in succeeds, and a failed sign-in only completes the
        /// indicator.
        /// </summary>
        private void AutoSNSSignIn(PlatformChannel channel)
        {
            LoadingIndicator.Active();
            AccountControl.SignIn(channel, true, (success) =>
            {
                AccountControl.TempChannel = channel;

                LoadingIndicator.Complete();
                if(success) {
                    LoadingIndicator.Active();
                    AccountControl.FindSNSAccount((result, authInfo) => {
                        LoadingIndicator.Complete();
                        switch(result) {
                            case NetworkUtility.Result.Success:

                                // The found account's provider, user ID and local password are
                                // stored so SetStateAutoLogin logs in with them.
                                LoginControl.SetupAccount(authInfo.provider, 
                                    authInfo.userID, authInfo.localPassword);

                                sceneView.HideMain();
                                SetStateAutoLogin();
                                break;

                            case NetworkUtility.Result.SnsAccountNotFound:
                                // With no usable saved account, the saved channel is cleared and
                                // the system resets. Otherwise a set temp channel is cached, and
                                // auto login continues with the existing account.
                                if(!LoginControl.IsAccountExists || !LoginControl.IsLoginAvailable) {
                                    ViewControl.OpenWrongAccountPopup(() => {
                                        AccountControl.ChangeSaveAccountChannel(PlatformChannel.NONE);
                                        SystemControl.Reset();
                                    });
                                }
                                else {
                                    if(AccountControl.TempChannel > PlatformChannel.NONE) {
                                        AccountControl.CacheAccountChannel = AccountControl.TempChannel;
                                    }
                                    SetStateAutoLogin();
                                }
                                break;

                            default:
                                // Any other lookup result shows the wrong account popup and then
                                // resets.
                                ViewControl.OpenWrongAccountPopup(() => {
                                    SystemControl.Reset();
                                });
                                break;
                        }
                    });
                }
            });
        }

		private void OnNewGame()
        {
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            SetStateNewGame();
        }
    }
   
}
