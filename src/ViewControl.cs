/*
 * Connects the game's shared UI pieces (the top bar, background image, popups, web view and
 * loading screen) to global events, and provides ready-made popups and view parameters for the
 * rest of the game. Open binds the top bar buttons, subscribes the user-data and screen-lock
 * broadcast tunnels and the popup listeners, and applies display and input settings. Close removes
 * the tunnel subscriptions and popup listeners, and IsOpened makes sure it only does so after an
 * Open. The screen-lock handlers share one bitmask, ScreenLockFlags, so several independent locks
 * can be held at once. Most popup helpers fill a MessagePopup.Param with title, message and button
 * text from LocaleControl for one numeric code, then hand it to Popup.Open together with a prefab
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Quaretra.Network.Model.Entity;

namespace Quaretra
{
    /// <summary>
    /// 뷰 컨트롤<BR />
    /// - 게임 공용 뷰 컴포넌트를 관리하고 씬 전환 시 이벤트 처리를 한다
    /// </summary>
    public static class ViewControl
    {
        /// <summary>
        /// 로딩 팁 표시 초 (PlayerPrefs 에 저장됨)
        /// </summary>
        public static float LoadingTipTerm {
            // Falls back to 5.0 seconds when "tip_Term" has never been stored; the setter saves
            // PlayerPrefs right away so the value survives a crash or forced quit.
            get { return PlayerPrefs.GetFloat("tip_Term", 5.0F); }
            set { PlayerPrefs.SetFloat("tip_Term", value); PlayerPrefs.Save(); }
        }

        /// <summary>
        /// Set to true by Open and back to false by Close; Close only unsubscribes while this is
        /// true, so calling Close before any Open does nothing.
        /// </summary>
        public static bool IsOpened { get; private set; }

        /// <summary>
        /// These display caps are passed unchanged as the limit argument of the matching TopView
        /// update call in the OnUpdate handlers below; how the limit is applied is decided by
        /// TopView.
        /// </summary>
        public static int HeadphoneDisplayMaxCount = 99999;
        public static int RhythmPointDisplayMaxCount = 999999999;
        public static int DiamondDisplayMaxCount = 99999;
        public static int RubyDisplayMaxCount = 99999;
        public static int MusicTicketDisplayMaxCount = 999;
        public static int NewsRefreshTime = 300;
        public static bool LeagueWeeklyClassLock4 = true;
        public static bool LeagueWeeklyClassLock5 = true;
        public static float ToastTime = 1.0F;
        public static bool ToastTouchable = true;

        /// <summary>
        /// 배경: 다운로드 후 설정
        /// </summary>
        public static void SetupBackground(Action callback)
        {
            // The image location comes from BackgroundDataWrapper, and its type, file path,
            // version and download locations are read back through the external-interface helpers
            // for the loader call.
            Ext.Unity3D.Cdn.WWWFile.DownloadPath downloadPath = BackgroundDataWrapper.GetImagePath();
            Ext.Unity3D.Cdn.WWWFile.LoadFrom_File_or_Location(Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Type(downloadPath),
                Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.FilePath(downloadPath),
                Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Version(downloadPath),
                Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Locations(downloadPath),
                0U, Ext.Unity3D.Cdn.WWWFile.ORDER.BEST_SIZE,
                delegate(Ext.Unity3D.Cdn.WWWFile.Result ret)
                {
                    // The texture is applied only on success, but the callback below runs in both
                    // cases, so callers continue even when the download fails and the previous
                    // background stays.
                    if(ret.Value.IsSucceed)
                    {
                        BackgroundImage.Instance.SetImage(ret.Value.Texture);
                    }
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 오픈<br />
        /// - 게임 최초 시작 시 이벤트 설정 후 호출
        /// </summary>
        public static void Open()
        {
            // Close first, so calling Open a second time does not add the broadcast-tunnel
            // handlers and popup listeners twice; Close does nothing when nothing is open yet.
            Close();

            IsOpened = true;

            TopView topView = TopView.Instance;
            // Every TopView button binding is skipped when no TopView instance exists, but the
            // event subscriptions and settings further down still run.
            if(topView != null)
            {
                // The Info button does nothing beyond its sound when the Profile scene is already
                // showing, so the same scene is not loaded again; otherwise the loading indicator
                // is started before the scene request.
                topView.BindEvent(TopView.EventType.Info, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    if(!SceneControl.IsCurrentScene(SceneControl.SCENE_TYPE.Profile))
                    {
                        LoadingIndicator.Active();
                        SceneControl.OpenScene(SceneControl.SCENE_TYPE.Profile, null, null);
                    }
                });

                // The store tab is set before OpenScene so the Store scene opens on the headphone
                // tab; unlike Info, there is no current-scene check, so tapping this while in the
                // Store opens the Store again.
                topView.BindEvent(TopView.EventType.Headphone, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    StoreControl.SetStoreTabType(StoreScene.TYPE.Headphone);

                    LoadingIndicator.Active();
                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null);
                });

                // Same flow as the headphone button, with the rhythm point tab selected.
                topView.BindEvent(TopView.EventType.RhythmPoint, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    StoreControl.SetStoreTabType(StoreScene.TYPE.RhythmPoint);

                    LoadingIndicator.Active();
                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null);
                });

                // Same flow as the headphone button, with the diamond tab selected.
                topView.BindEvent(TopView.EventType.Diamond, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);

                    LoadingIndicator.Active();
                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null);
                });

                // Same flow as the headphone button, with the ruby tab selected.
                topView.BindEvent(TopView.EventType.Ruby, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    StoreControl.SetStoreTabType(StoreScene.TYPE.Ruby);

                    LoadingIndicator.Active();
                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null);
                });

                // Expand calls topView.Initialize again with three localized strings that are
                // looked up at tap time, so a language change takes effect the next time this is
                // pressed; it uses the small button sound.
                topView.BindEvent(TopView.EventType.Expand, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                    string text1 = LocaleControl.GetString(30000009L);
                    string text2 = LocaleControl.GetString(30000010L);
                    string text3 = LocaleControl.GetString(30000011L);
                    topView.Initialize(text1, text2, text3);
                });

                // The notice web view opens only when NetworkControl.WebNoticeAddress is
                // non-empty; otherwise the tap only plays the sound.
                topView.BindEvent(TopView.EventType.Notice, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    string url = NetworkControl.WebNoticeAddress;
                    if(!string.IsNullOrEmpty(url))
                    {
                        OpenWebBrowser(url, WebView.WebViewType.Notice);
                    }
                });

                topView.BindEvent(TopView.EventType.Setting, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    PresenterFactory.Open(PresenterFactory.Type.GameSetting);
                });

                topView.BindEvent(TopView.EventType.Help, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                    // Opens the help presenter with selectCode 0 and no result callback.
                    PresenterFactory.Open(PresenterFactory.Type.Help, new HelpPresenter.Param() { selectCode = 0 }, null);
                });

                // Select only plays the small button sound; any other reaction must be handled
                // elsewhere.
                topView.BindEvent(TopView.EventType.Select, delegate(int evt, System.Object go)
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                });
            }

            // 유저 관련 이벤트
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.profile", OnUpdateProfile);
            // The user-data tunnels are keyed by these strings; each handler ignores its arguments
            // and reads the current value from UserControl, so one notify with any payload
            // refreshes that part of the top bar.
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.nickname", OnUpdateNickname);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.level", OnUpdateLevel);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.headphone", OnUpdateHeadphone);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.remainingtime", OnUpdateRemainingTime);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.rhythmpoint", OnUpdateRhythmPoint);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.diamond", OnUpdateDiamond);
            Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.ruby", OnUpdateRuby);

            // 화면 잠금 이벤트
            Ext.Event.BroadcastTunnel<int, bool>.Add(SCREEN_LOCK_POPU, ScreenLock_Popup);
            // Each screen-lock event id gets its own handler, which forwards the id to
            // OnScreenLocked so that only that id's bit in ScreenLockFlags changes.
            Ext.Event.BroadcastTunnel<int, bool>.Add(SCREEN_LOCK_FADE, ScreenLock_Fade);
            Ext.Event.BroadcastTunnel<int, bool>.Add(SCREEN_LOCK_LOAD, ScreenLock_LoadingIndicator);
            Ext.Event.BroadcastTunnel<int, bool>.Add(SCREEN_LOCK_WAIT, ScreenLock_Wait);
            Ext.Event.BroadcastTunnel<int, bool>.Add(SCREEN_LOCK_SCEN, ScreenLock_SceneControl);

            // While opened, any popup shown hides the current scene and any popup hidden shows it
            // again, and popup sound requests are turned into sound effects.
            Popup.PopupShowListener += OnPopupShow;
            Popup.PopupHideListener += OnPopupHide;
            Popup.SoundPlayListener += OnPopupSound;

            // Display and input settings: 60 fps target, NGUIPosition set up with a 1136 x 640
            // reference size, multi-touch off, and UICamera touch and other input processing
            // enabled.
            Ext.Unity3D._2DSystem.Resize(0, 0);
            Application.targetFrameRate = 60;
            NGUIPosition.Setup(1136.0F, 640.0F);
            Input.multiTouchEnabled = false;
            UICamera.EnableProcessTouch = true;
            UICamera.EnableProcessOthers = true;
        }

        /// <summary>
        /// 클로즈<br />
        /// - 게임 최종 종료 시 이벤트 해제 후 호출
        /// </summary>
        public static void Close()
        {
            // Only unsubscribes after a matching Open; the removals use the same keys and handlers
            // that Open added, so the two lists must be changed together.
            if(IsOpened)
            {
                IsOpened = false;

                // 유저 관련 이벤트
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.profile", OnUpdateProfile);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.nickname", OnUpdateNickname);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.level", OnUpdateLevel);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.headphone", OnUpdateHeadphone);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.remainingtime", OnUpdateRemainingTime);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.rhythmpoint", OnUpdateRhythmPoint);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.diamond", OnUpdateDiamond);
                Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.ruby", OnUpdateRuby);

                // 화면 잠금 이벤트
                Ext.Event.BroadcastTunnel<int, bool>.Remove(SCREEN_LOCK_POPU, ScreenLock_Popup);
                Ext.Event.BroadcastTunnel<int, bool>.Remove(SCREEN_LOCK_FADE, ScreenLock_Fade);
                Ext.Event.BroadcastTunnel<int, bool>.Remove(SCREEN_LOCK_LOAD, ScreenLock_LoadingIndicator);
                Ext.Event.BroadcastTunnel<int, bool>.Remove(SCREEN_LOCK_WAIT, ScreenLock_Wait);
                Ext.Event.BroadcastTunnel<int, bool>.Remove(SCREEN_LOCK_SCEN, ScreenLock_SceneControl);

                // Removing the popup listeners means popups no longer hide or show the scene once
                // the view control is closed.
                Popup.PopupShowListener -= OnPopupShow;
                Popup.PopupHideListener -= OnPopupHide;
                Popup.SoundPlayListener -= OnPopupSound;
            }
        }

        /// <summary>
        /// 화면 잠금 시 이벤트 핸들러
        /// </summary>
        /// <param name="on"></param>
        private static void ScreenLock_Popup(bool on)
        {
            // Sets or clears only the popup lock bit.
            OnScreenLocked(SCREEN_LOCK_POPU, on);
        }

        /// <summary>
        /// 화면 잠금 시 이벤트 핸들러
        /// </summary>
        /// <param name="on"></param>
        private static void ScreenLock_Fade(bool on)
        {
            // Sets or clears only the fade lock bit.
            OnScreenLocked(SCREEN_LOCK_FADE, on);
        }

        /// <summary>
        /// 화면 잠금 시 이벤트 핸들러
        /// </summary>
        /// <param name="on"></param>
        private static void ScreenLock_LoadingIndicator(bool on)
        {
            // Sets or clears only the loading-indicator lock bit.
            OnScreenLocked(SCREEN_LOCK_LOAD, on);
        }

        /// <summary>
        /// 화면 잠금 시 이벤트 핸들러
        /// </summary>
        /// <param name="on"></param>
        private static void ScreenLock_Wait(bool on)
        {
            // Sets or clears only the wait lock bit.
            OnScreenLocked(SCREEN_LOCK_WAIT, on);
        }

        /// <summary>
        /// 화면 잠금 시 이벤트 핸들러
        /// </summary>
        /// <param name="on"></param>
        private static void ScreenLock_SceneControl(bool on)
        {
            // Sets or clears only the scene lock bit, which ShowSceneLayout and HideSceneLayout
            // drive through their notify calls.
            OnScreenLocked(SCREEN_LOCK_SCEN, on);
        }

        /// <summary>
        /// 씬 타입 변경 상세: 씬 상단에 표시할 UI 상태
        /// </summary>
        /// <param name="sceneType"></param>
        public static void UpdateScene(SceneControl.SCENE_TYPE sceneType)
        {
            // Every shared element is turned off first and then turned on again per scene type, so
            // a scene that matches no case (for example one not listed below) ends with no top bar
            // and an inactive background.
            TopView.Instance.Inactive();
            TopView.Instance.InactiveEffect();
            BackgroundImage.Instance.Inactive();
            BackgroundImage.Instance.CoverVisible = false;
            switch(sceneType)
            {
            // These scenes get the top bar, the background updated with true, and the cover shown
            // over it.
            case SceneControl.SCENE_TYPE.Inventory:
            case SceneControl.SCENE_TYPE.MyRoom:
            case SceneControl.SCENE_TYPE.SelectMusic:
            case SceneControl.SCENE_TYPE.Result:
            case SceneControl.SCENE_TYPE.Profile:
            case SceneControl.SCENE_TYPE.Store:
            case SceneControl.SCENE_TYPE.LeagueWeekly:
                TopView.Instance.Active();
                BackgroundImage.Instance.UpdateImage(true);
                BackgroundImage.Instance.CoverVisible = true;
                break;
            // The lobby gets the top bar and a background updated with false, and the cover stays
            // hidden from the reset above.
            case SceneControl.SCENE_TYPE.Lobby:
                TopView.Instance.Active();
                BackgroundImage.Instance.UpdateImage(false);
                break;
            // These scenes get the background updated with true but no top bar and no cover.
            case SceneControl.SCENE_TYPE.Title:
            case SceneControl.SCENE_TYPE.CardBook:
            case SceneControl.SCENE_TYPE.IngameLoading:
                BackgroundImage.Instance.UpdateImage(true);
                break;
            }
        }

        /// <summary>
        /// 씬 레이아웃 보이기<br />
        /// - 메뉴 전환 시 사용됨<br />
        /// - 씬 레이아웃 숨김 상태에서 Popup 오픈될 경우 씬 레이아웃 복구<br />
        /// - 씬 전환 시 이전 씬의 씬 레이아웃 숨김 상태를 무시하기 위해 last - SCREEN_LOCK_SCEN 조건 필요
        /// </summary>
        public static void ShowSceneLayout()
        {
            // Notifying false clears the scene-lock bit through ScreenLock_SceneControl, but only
            // while Open's subscription is active; this runs before the canvases are shown.
            Ext.Event.BroadcastTunnel<int, bool>.Notify(SCREEN_LOCK_SCEN, false);

            if(SceneControl.SceneInstance != null)
            {
                Scene scene = SceneControl.SceneInstance;
                if(scene != null)
                {
                    SceneView sceneView = scene.SceneViewComponent;
                    // Unity's overloaded bool conversion also treats a destroyed SceneView
                    // component as missing, so canvases are only shown on a live view.
                    if(sceneView)
                    {
                        sceneView.ShowCanvases();
                    }
                }

                // Only the presence of the "topView" key matters; its value is not read. Scenes
                // without it keep their top bar effect as it is.
                Dictionary<string, string> caps = SceneControl.SceneInstance.Capabilities;
                if(caps != null && caps.ContainsKey("topView"))
                {
                    TopView.Instance.ActiveEffect();
                }
            }
        }

        /// <summary>
        /// 씬 레이아웃 숨기기<br />
        /// - 메뉴 전환 시 사용됨<br />
        /// - SCREEN_LOCK 사용 시 조건 체크를 제거함
        /// </summary>
        public static void HideSceneLayout()
        {
            // Sets the scene-lock bit before hiding, so IsScreenLocked reports true until
            // ShowSceneLayout clears it.
            Ext.Event.BroadcastTunnel<int, bool>.Notify(SCREEN_LOCK_SCEN, true);

            if(SceneControl.SceneInstance != null)
            {
                Scene scene = SceneControl.SceneInstance;
                if(scene != null)
                {
                    SceneView sceneView = scene.SceneViewComponent;
                    if(sceneView)
                    {
                        sceneView.HideCanvases();
                    }
                }

                // Mirrors ShowSceneLayout: the top bar effect is turned off only for scenes whose
                // capabilities contain the "topView" key.
                Dictionary<string, string> caps = SceneControl.SceneInstance.Capabilities;
                if(caps != null && caps.ContainsKey("topView"))
                {
                    TopView.Instance.InactiveEffect();
                }
            }
        }

        /// <summary>
        /// Event ids used both as broadcast-tunnel keys in Open and Close and as the cases in
        /// OnScreenLocked; a new lock needs an id here, a flag below, a handler, a case, and
        /// matching Add and Remove lines.
        /// </summary>
        public const int SCREEN_LOCK_POPU = 7771;
        public const int SCREEN_LOCK_FADE = 7772;
        public const int SCREEN_LOCK_LOAD = 7773;
        public const int SCREEN_LOCK_WAIT = 7774;
        public const int SCREEN_LOCK_SCEN = 7775;

        /// <summary>
        /// One distinct bit per lock, so each lock can be set and cleared on its own without
        /// touching the others.
        /// </summary>
        private const uint FLAG_SCREEN_LOCK_POPU = 0x01U;
        private const uint FLAG_SCREEN_LOCK_FADE = 0x02U;
        private const uint FLAG_SCREEN_LOCK_LOAD = 0x04U;
        private const uint FLAG_SCREEN_LOCK_WAIT = 0x08U;
        private const uint FLAG_SCREEN_LOCK_SCEN = 0x10U;
        /// <summary>
        /// Holds all active lock bits; for example popup on (0x01) plus loading on (0x04) gives
        /// 0x05, and turning loading off leaves 0x01, so the screen is still locked.
        /// </summary>
        private static uint ScreenLockFlags = 0x00000000U;
        public static bool IsScreenLocked
        {
            // True while any lock bit is set, no matter which locks are involved.
            get { return (0U != ScreenLockFlags); }
        }

        /// <summary>
        /// 화면 잠금<br />
        /// - 잠금: Event.Send(SCREEN_LOCK_XXXX, true/false);
        /// - [주의]모든 잠금은 씬 전환이 끝나면 해제됨
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="on"></param>
        public static void OnScreenLocked(int evt, bool on)
        {
            // An id that matches no case leaves type at 0, so OR with 0 and AND with ~0 both leave
            // ScreenLockFlags unchanged.
            uint type = 0U;
            switch(evt)
            {
            case SCREEN_LOCK_POPU:
                type = FLAG_SCREEN_LOCK_POPU;
                break;
            case SCREEN_LOCK_FADE:
                type = FLAG_SCREEN_LOCK_FADE;
                break;
            case SCREEN_LOCK_LOAD:
                type = FLAG_SCREEN_LOCK_LOAD;
                break;
            case SCREEN_LOCK_WAIT:
                type = FLAG_SCREEN_LOCK_WAIT;
                break;
            case SCREEN_LOCK_SCEN:
                type = FLAG_SCREEN_LOCK_SCEN;
                break;
            }

            // Locks are flags, not counters: two "on" calls for the same id followed by one "off"
            // clears that lock completely.
            if(on)
            {
                ScreenLockFlags |= type;
            }
            else
            {
                // Clears only this lock's bit; for example flags 0x11 with the scene lock (0x10)
                // turned off become 0x01.
                ScreenLockFlags &= ~type;
            }
        }

        /// <summary>
        /// 팝업 표시 시 이벤트 핸들러
        /// </summary>
        private static void OnPopupShow()
        {
            // Registered in Open as Popup.PopupShowListener, so showing a popup hides the current
            // scene through SceneControl.
            SceneControl.HideScene();
        }

        /// <summary>
        /// 팝업 숨김 시 이벤트 핸들러
        /// </summary>
        private static void OnPopupHide()
        {
            // Registered as Popup.PopupHideListener; hiding a popup shows the scene again through
            // SceneControl.
            SceneControl.ShowScene();
        }

        /// <summary>
        /// 사운드 출력 시 이벤트 핸들러
        /// </summary>
        private static void OnPopupSound(Popup.SoundType type)
        {
            // Maps each popup sound request to one sound asset; Close and Cancel share the cancel
            // sound, and a type with no case here plays nothing.
            switch(type)
            {
            case Popup.SoundType.Close:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
                break;
            case Popup.SoundType.Cancel:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
                break;
            case Popup.SoundType.Select:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
                break;
            case Popup.SoundType.Small:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                break;
            case Popup.SoundType.Equip:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);
                break;
            case Popup.SoundType.ReceiveWind:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_RECIVEWIND);
                break;
            case Popup.SoundType.ReceiveCard:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_CARD_SLIDE);
                break;
            case Popup.SoundType.OpenNormalCard:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_CARD_OPEN);
                break;
            case Popup.SoundType.OpenPremiumCard:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BOX_OPEN);
                break;
            case Popup.SoundType.CardJackpot:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_CHANGE_CARD);
                break;
            case Popup.SoundType.CardTurnA:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_GET_A_CARD);
                break;
            case Popup.SoundType.CardTurnS:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_GET_S_CARD);
                break;
            case Popup.SoundType.CardTurnR:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_GET_R_CARD);
                break;
            case Popup.SoundType.CardLevelupCombine1:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_1_CARD_INVENTORY);
                break;
            case Popup.SoundType.CardLevelupCombine2:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_2_CARD_INVENTORY);
                break;
            case Popup.SoundType.CardLevelupCombine3:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_3_CARD_INVENTORY);
                break;
            case Popup.SoundType.CardLevelupCombine4:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_4_CARD_INVENTORY);
                break;
            case Popup.SoundType.CardLevelupCombine5:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_5_CARD_INVENTORY);
                break;
            case Popup.SoundType.CardLevelupResult:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_POWER_UP_G_CARD_INVENTORY);
                break;
            case Popup.SoundType.Reward:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_GIFT);
                break;
            case Popup.SoundType.UserLevelup:
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_USER_LEVELUP);
                break;
            }
        }

        /// <summary>
        /// 정보: 업데이트 프로필 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateProfile(object[] args)
        {
            // Like every OnUpdate handler below, this returns without effect when no TopView
            // instance exists and ignores args, taking the value from UserControl instead.
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                topView.UpdateProfile(UserControl.ProfileImagePath);
            }
        }

        /// <summary>
        /// 정보: 업데이트 닉네임 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateNickname(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                topView.UpdateNickname(UserControl.Nickname);
            }
        }

        /// <summary>
        /// 정보: 업데이트 레벨 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateLevel(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // A level event also refreshes the experience bar, passing the max-level state and
                // a localized string, so level and exp are always updated together here.
                topView.UpdateLevel(UserControl.StarType, UserControl.Level, UserControl.Title);
                topView.UpdateExp(UserControl.Exp, UserControl.ExpMax, UserControl.IsMaxLevel, LocaleControl.GetString(30300018L));
            }
        }

        /// <summary>
        /// 정보: 업데이트 헤드폰 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateHeadphone(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // The third argument is true only while the current headphone count is below
                // UserControl.MaxHeadphone; for example 3 of 5 gives true and 5 of 5 gives false.
                topView.UpdateHeadphone(UserControl.Headphone, HeadphoneDisplayMaxCount, UserControl.Headphone < UserControl.MaxHeadphone);
            }
        }

        /// <summary>
        /// 정보: 업데이트 헤드폰지급시간 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateRemainingTime(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // Uses the same below-maximum test as the headphone handler, so the remaining time
                // and the headphone count agree on whether a refill is pending.
                topView.UpdateRemainingTime(UserControl.HeadphoneRemainingTime, UserControl.Headphone < UserControl.MaxHeadphone);
            }
        }

        /// <summary>
        /// 정보: 업데이트 리듬포인트 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateRhythmPoint(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // RhythmPointDisplayMaxCount is passed as the display limit for the rhythm point
                // value.
                topView.UpdateRhythmPoint(UserControl.RhythmPoint, RhythmPointDisplayMaxCount);
            }
        }

        /// <summary>
        /// 정보: 업데이트 다이아 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateDiamond(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // DiamondDisplayMaxCount is passed as the display limit for the diamond value.
                topView.UpdateDiamond(UserControl.Diamond, DiamondDisplayMaxCount);
            }
        }

        /// <summary>
        /// 정보: 업데이트 루비 이벤트
        /// </summary>
        /// <param name="args"></param>
        private static void OnUpdateRuby(object[] args)
        {
            TopView topView = TopView.Instance;
            if(topView != null)
            {
                // RubyDisplayMaxCount is passed as the display limit for the ruby value.
                topView.UpdateRuby(UserControl.Ruby, RubyDisplayMaxCount);
            }
        }

        /// <summary>
        /// 웹뷰 표시
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <param name="delay"></param>
        public static void OpenWebBrowser(string url, WebView.WebViewType type = WebView.WebViewType.Basic, float delay = 1.0F, bool useIndicator = true, Action onHide = null)
        {
            // The web view root is chosen before anything is shown; then, after a wait of delay
            // seconds (1 by default), the loading indicator is completed and the URL is shown, and
            // onHide runs from the web view's close callback.
            SetWebViewRoot(type);
            if(useIndicator)
            {
                // The indicator is started only when useIndicator is true, and it is completed in
                // the wait callback under the same condition, so the two calls stay paired.
                LoadingIndicator.Active();
            }
            Wait.Active(delay, true, delegate(Wait.Data data)
            {
                if(useIndicator)
                {
                    LoadingIndicator.Complete();
                }
                Webview.WebviewManager.Show(url, delegate()
                {
                    if(onHide != null)
                    {
                        onHide();
                    }
                });
            });
        }

        public static void SetWebViewRoot(WebView.WebViewType type)
        {
            // Basic selects basicWebView; every other type, including Notice, selects
            // noticeWebView.
            Webview.WebviewManager.SetRoot((type == WebView.WebViewType.Basic) ? WebView.Instance.basicWebView : WebView.Instance.noticeWebView);
        }

        /// <summary>
        /// 오류(클라이언트 버전 업데이트)<br />
        /// - code[17]
        /// </summary>
        public static void OpenClientUpdatedPopup()
        {
            // The popup text comes from code 0x11 (17). The loading indicator is completed first
            // so it does not stay on top of the popup.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(0x11L, LocaleType.Title);
            param.message = LocaleControl.GetString(0x11L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(0x11L, LocaleType.Button);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param,
                delegate(Popup popup, Popup.Result result)
                {
                    try
                    {
                        // Opens the market address read from the config for iOS or Android; on any
                        // other device nothing is opened. A failure while opening is logged as a
                        // warning and does not stop the quit.
                        switch(VersionControl.TargetDevice)
                        {
                        case Device.IOS:
                            Application.OpenURL(ConfigControl.GetSafe(string.Empty, GameConfig.MARKET_IOS));
                            break;
                        case Device.ANDROID:
                            Application.OpenURL(ConfigControl.GetSafe(string.Empty, GameConfig.MARKET_ANDROID));
                            break;
                        }
                    }
                    catch(Exception ex)
                    {
                        Debug.LogWarning(ex);
                    }

                    // Runs after any result, so every way of closing this popup quits the app.
                    SystemControl.Quit();
                });
        }

        /// <summary>
        /// 오류(에셋파일 업데이트)<br />
        /// - code[18]
        /// </summary>
        public static void OpenAssetUpdatePopup(Popup.OnResultCallback callback)
        {
            // Code 0x12 (18); the indicator is completed, and the caller's callback gets the popup
            // result unchanged.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(0x12L, LocaleType.Title);
            param.message = LocaleControl.GetString(0x12L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(0x12L, LocaleType.Button);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 오류(다운로드 데이터 사용 경고+설정 변경)<br />
        /// - code[0]
        /// </summary>
        public static void OpenDownloadByDataWarningPopup_WithSetupWifi(Popup.OnResultCallback callback)
        {
            // Code 0; the cancel text is button string index 1. The loading indicator is not
            // completed here, unlike the update popups.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(0x00L, LocaleType.Title);
            param.message = LocaleControl.GetString(0x00L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(0x00L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(0x00L, LocaleType.Button, 1);
            Popup.Open("Popup_Exception_2Btn", param, callback);
        }

        /// <summary>
        /// 오류(다운로드 실패)<br />
        /// - code[19]
        /// </summary>
        public static void OpenDownloadFailedPopup(Popup.OnResultCallback callback)
        {
            // Code 0x13 (19), one button; the loading indicator is not completed before opening.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(0x13L, LocaleType.Title);
            param.message = LocaleControl.GetString(0x13L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(0x13L, LocaleType.Button);
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 오류(http)
        /// - @param status: 에러 상태(실패, 타임아웃, 오류, 등등)
        /// - @param callback: 팝업 결과 핸들링
        /// - code[20]
        /// </summary>
        public static void OpenHttpErrorPopup(string status, Popup.OnResultCallback callback)
        {
            // Code 0x14 (20), two buttons and two message lines.
            MessagePopup.Param param= new MessagePopup.Param();
            param.title = LocaleControl.GetString(0x14L, LocaleType.Title);
            param.messages = new string[2];
            // This chained assignment puts the same localized text into both message and
            // messages[0].
            param.messages[0] = param.message = LocaleControl.GetString(0x14L, LocaleType.Message);
            // The second line shows the status as given; for example status "timeout" becomes
            // "(HTTP STATUS:timeout)".
            param.messages[1] = string.Format("(HTTP STATUS:{0})", status);
            param.btnOkText = LocaleControl.GetString(0x14L, LocaleType.Button, 0);
            param.btnCancelText = LocaleControl.GetString(0x14L, LocaleType.Button, 1);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_2Btn", param, callback);
        }

        /// <summary>
        /// 오류(상용 서버 오류)
        /// - @param code: 네트웍 응답 코드
        /// - @param comment: 네트웍 응답 코멘트
        /// - @param callback: 팝업 결과 핸들링
        /// - code[6019]
        /// </summary>
        public static void OpenNetworkFailedPopup(int code, Popup.OnResultCallback callback, string comment = null)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6019L, LocaleType.Title);
            param.messages = new string[2];
            param.messages[0] = LocaleControl.GetString(6019L, LocaleType.Message);
            // For code 500 and comment "busy" the second line is "500" and "busy" split by a
            // newline; a null or empty comment shows only "500".
            param.messages[1] = !string.IsNullOrEmpty(comment)?string.Format("{0}\n{1}", code, comment):code.ToString();
            param.btnOkText = LocaleControl.GetString(6019L, LocaleType.Button, 0);
            param.btnCancelText = LocaleControl.GetString(6019L, LocaleType.Button, 1);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_2Btn", param, callback);
        }

        /// <summary>
        /// 오류(http)
        /// - @param status: 에러 상태(실패, 타임아웃, 오류, 등등)
        /// - @param callback: 팝업 결과 핸들링
        /// - code[6020]
        /// </summary>
        public static void OpenHttpIrreducibleErrorPopup(string status, Popup.OnResultCallback callback)
        {
            // Code 6020 with one button; the status line is formatted the same way as in
            // OpenHttpErrorPopup.
            MessagePopup.Param param= new MessagePopup.Param();
            param.title = LocaleControl.GetString(6020L, LocaleType.Title);
            param.messages = new string[2];
            param.messages[0] = LocaleControl.GetString(6020L, LocaleType.Message);
            param.messages[1] = string.Format("(HTTP STATUS:{0})", status);
            param.btnOkText = LocaleControl.GetString(6020L, LocaleType.Button, 0);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 오류(상용 서버 오류)
        /// - @param code: 네트웍 응답 코드
        /// - @param comment: 네트웍 응답 코멘트
        /// - @param callback: 팝업 결과 핸들링
        /// - code[6020]
        /// </summary>
        public static void OpenNetworkIrreducibleFailedPopup(int code, Popup.OnResultCallback callback, string comment = null)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6020L, LocaleType.Title);
            param.messages = new string[2];
            param.messages[0] = LocaleControl.GetString(6020L, LocaleType.Message);
            // Same code and comment line as OpenNetworkFailedPopup, but with code 6020 texts and
            // only an OK button.
            param.messages[1] = !string.IsNullOrEmpty(comment)?string.Format("{0}\n{1}", code, comment):code.ToString();
            param.btnOkText = LocaleControl.GetString(6020L, LocaleType.Button, 0);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 오류(상용 네트웍 미접속)<br />
        /// - code[22]
        /// </summary>
        public static void OpenNetworkNotConnectedPopup(Popup.OnResultCallback callback)
        {
            // Code 22 with two buttons; the loading indicator is not completed before opening.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(22L, LocaleType.Title);
            param.message = LocaleControl.GetString(22L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(22L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(22L, LocaleType.Button, 1);
            Popup.Open("Popup_Exception_2Btn", param, callback);
        }

        /// <summary>
        /// 안드로이드 전용 종료<br />
        /// - code[23]
        /// </summary>
        public static void OpenExitPopup()
        {
            MessagePopup.Param param = new MessagePopup.Param();
            // backBtnIsOk is set so the back button counts as OK; only an OK result quits the app,
            // and cancel just closes the popup.
            param.backBtnIsOk = true;
            param.title = LocaleControl.GetString(23L, LocaleType.Title);
            param.message = LocaleControl.GetString(23L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(23L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(23L, LocaleType.Button, 1);
            Popup.Open("Popup_Notice_2Btn", param,
                delegate(Popup pop, Popup.Result btn)
                {
                    if(btn.isOk)
                    {
                        SystemControl.Quit();
                    }
                });
        }

        /// <summary>
        /// 오류(중복로그인)
        /// - code[6021]
        /// </summary>
        public static void OpenDuplicateLoginPopup(Popup.OnResultCallback callback)
        {
            // Code 6021, one button; the callback gets the popup result unchanged.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6021L, LocaleType.Title);
            param.message = LocaleControl.GetString(6021L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6021L, LocaleType.Button);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 구매(루비 부족)<br />
        /// - code[1002]
        /// </summary>
        /// <param name="callback">
        /// true: 루비 상점으로 이동해야 함<br />
        /// false: 아무것도 수행하지 않음
        /// </param>
        public static void OpenShortageRubyPopup(Action<bool> callback = null)
        {
            MoneyPopup.Param param = new MoneyPopup.Param();
            param.title = LocaleControl.GetString(1002L, LocaleType.Title);
            param.message = LocaleControl.GetString(1002L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(1002L, LocaleType.Button);
            // The ruby popup has no cancel button, and the callback is invoked with true for any
            // result, so callers always receive the go-to-store answer.
            param.useBtnCancel = false;
            param.type = MoneyPopup.TYPE.Ruby;
            Popup.Open("Popup_Money_2Btn", param,
                delegate(Popup popup, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback(true);
                    }
                });
        }

        /// <summary>
        /// 구매(다이아 부족)<br />
        /// - code[1001]
        /// </summary>
        /// <param name="callback">
        /// true: 루비 상점으로 이동해야 함(버튼:루비구매)<br />
        /// false: 아무것도 수행하지 않음(버튼:취소)
        /// </param>
        public static void OpenShortageDiamondPopup(Action<bool> callback = null)
        {
            MoneyPopup.Param param = new MoneyPopup.Param();
            param.title = LocaleControl.GetString(1001L, LocaleType.Title);
            param.message = LocaleControl.GetString(1001L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(1001L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(1001L, LocaleType.Button, 1);
            // Unlike the ruby popup, the callback here gets btn.isOk, so the cancel button sends
            // false.
            param.type = MoneyPopup.TYPE.Diamond;
            Popup.Open("Popup_Money_2Btn", param, 
                delegate(Popup popup, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback(btn.isOk);
                    }
                });
        }

        /// <summary>
        /// 오류(점검 서버 오류)<br />
        /// - code[6064]
        /// </summary>
        public static void OpenServerMaintenancePopup(Popup.OnResultCallback callback)
        {
            // Code 6064, one button; the indicator is completed first.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6064L, LocaleType.Title);
            param.message = LocaleControl.GetString(6064L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6064L, LocaleType.Button);
            LoadingIndicator.Complete();
            Popup.Open("Popup_Exception_1Btn", param, callback);
        }

        /// <summary>
        /// 구매(리듬포인트 부족)<br />
        /// - code[1003]
        /// </summary>
        /// <param name="callback">
        /// true: 리듬포인트 상점으로 이동해야 함(버튼:리듬포인트 상점)<br />
        /// false: 아무것도 수행하지 않음(버튼:취소)
        /// </param>
        public static void OpenShortageRhythmPointPopup(Action<bool> callback = null)
        {
            MoneyPopup.Param param = new MoneyPopup.Param();
            param.title = LocaleControl.GetString(1003L, LocaleType.Title);
            param.message = LocaleControl.GetString(1003L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(1003L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(1003L, LocaleType.Button, 1);
            // Same pattern as the diamond popup: two buttons, and the callback gets btn.isOk.
            param.type = MoneyPopup.TYPE.RhythmPoint;
            Popup.Open("Popup_Money_2Btn", param, 
                delegate(Popup popup, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback(btn.isOk);
                    }
                });
        }

        /// <summary>
        /// 오류(헤드폰 부족)<br />
        /// - code[1000]
        /// </summary>
        /// <param name="callback">
        /// true: 상점으로 이동해야 함(버튼:헤드폰 상점으로 이동)<br />
        /// false: 아무것도 수행하지 않음(버튼:취소)
        /// </param>
        public static void OpenShortageHeadphonePopup(Action<bool> callback = null)
        {
            MoneyPopup.Param param = new MoneyPopup.Param();
            // Only the headphone shortage popup also sets an icon string, read with
            // LocaleType.Icon for code 1000.
            param.icon = LocaleControl.GetString(1000L, LocaleType.Icon);
            param.title = LocaleControl.GetString(1000L, LocaleType.Title);
            param.message = LocaleControl.GetString(1000L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(1000L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(1000L, LocaleType.Button, 1);
            param.type = MoneyPopup.TYPE.Headphone;
            Popup.Open("Popup_Money_2Btn", param, 
                delegate(Popup popup, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback(btn.isOk);
                    }
                });
        }


        /// <summary>
        /// 구매(인앱결과)<br />
        /// - code[6000 ~ 6018]
        /// </summary>
        /// <param name="ret"></param>
        /// <param name="responseCode"></param>
        /// <param name="callback"></param>
        public static void OpenInAppPurchaseResultPopup(StoreControl.IAP_RESULT ret, int responseCode, Action callback)
        {
            // Most results open a one-button notice with a fixed code; network and
            // invalid-purchase results get their own popups, which also show responseCode. The
            // default case uses 6009, the same code as IapStoreFailedExcept.
            switch(ret)
            {
            case StoreControl.IAP_RESULT.Ok:
                OpenNotice1BtnPopup(6000, callback);
                break;
            case StoreControl.IAP_RESULT.Cancel:
                OpenNotice1BtnPopup(6003, callback);
                break;
            case StoreControl.IAP_RESULT.AlreadyReceived:
                OpenNotice1BtnPopup(6004, callback);
                break;
            case StoreControl.IAP_RESULT.ExceededNumberOfPurchases:
                OpenNotice1BtnPopup(6005, callback);
                break;
            case StoreControl.IAP_RESULT.NetworkExcept:
                OpenInAppPurchasePopup_NetworkExcept(responseCode, callback);
                break;
            case StoreControl.IAP_RESULT.InvalidPurchaseExcept:
                OpenInAppPurchasePopup_InvalidPurchaseExcept(responseCode, callback);
                break;
            case StoreControl.IAP_RESULT.IapUnavailableExcept:
                OpenNotice1BtnPopup(6008, callback);
                break;
            case StoreControl.IAP_RESULT.IapStoreFailedExcept:
                OpenNotice1BtnPopup(6009, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_BadJson:
                OpenNotice1BtnPopup(6010, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_BadData:
                OpenNotice1BtnPopup(6011, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_InvalidReceipt:
                OpenNotice1BtnPopup(6012, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_InvalidSharedSecretKey:
                OpenNotice1BtnPopup(6013, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_InvalidReceiveServer:
                OpenNotice1BtnPopup(6014, callback);
                break;
            case StoreControl.IAP_RESULT.IapAppleExcept_Subscription:
                OpenNotice1BtnPopup(6015, callback);
                break;
            case StoreControl.IAP_RESULT.IapGoogleExcept_GoogleIabV3AlreadyOwned:
                OpenNotice1BtnPopup(6016, callback);
                break;
            case StoreControl.IAP_RESULT.NotImplementedExcept:
                OpenNotice1BtnPopup(6017, callback);
                break;
            case StoreControl.IAP_RESULT.ApiNotImplementedExcept:
                OpenNotice1BtnPopup(6018, callback);
                break;
            default:
                OpenNotice1BtnPopup(6009, callback);
                break;
            }
        }

        /// <summary>
        /// 오류(인앱처리-서버 오류)<br />
        /// - code[6006]
        /// </summary>
        public static void OpenInAppPurchasePopup_NetworkExcept(int responseCode, Action callback)
        {
            // Code 6006, with the response code as the second message line.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6006L, LocaleType.Title);
            param.messages = new string[2];
            param.messages[0] = LocaleControl.GetString(6006L, LocaleType.Message);
            param.messages[1] = responseCode.ToString();
            param.btnOkText = LocaleControl.GetString(6006L, LocaleType.Button);
            Popup.Open("Popup_Exception_1Btn", param,
                delegate(Popup popup, Popup.Result result)
                {
                    // Any result of this popup calls SystemControl.Reset.
                    SystemControl.Reset();
                });
        }

        /// <summary>
        /// 오류(인앱처리-잘못된 구매 정보)<br />
        /// - code[6007]
        /// </summary>
        public static void OpenInAppPurchasePopup_InvalidPurchaseExcept(int responseCode, Action callback)
        {
            // Code 6007, built like the network-error popup with responseCode as the second line.
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6007L, LocaleType.Title);
            param.messages = new string[2];
            param.messages[0] = LocaleControl.GetString(6007L, LocaleType.Message);
            param.messages[1] = responseCode.ToString();
            param.btnOkText = LocaleControl.GetString(6007L, LocaleType.Button);
            Popup.Open("Popup_Exception_1Btn", param, 
                delegate(Popup popup, Popup.Result result)
                {
                    // As in the network-error popup, dismissal calls SystemControl.Reset.
                    SystemControl.Reset();
                });
        }

        /// <summary>
        /// 구매(보관함 공간 부족)<br />
        /// - code[5006]<br />
        /// - [주의]보관함 확장은 별도 품목이므로 일단 "상점으로 이동"하면 됨
        /// </summary>
        public static void OpenInventoryShortagePopup(Action callback = null)
        {
            InventoryShortagePopup.Param param= new InventoryShortagePopup.Param();
            param.title = LocaleControl.GetString(5006L, LocaleType.Title);
            param.message = LocaleControl.GetString(5006L, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(5006L, LocaleType.Button);
            param.btnCancelText = LocaleControl.GetString(5006L, LocaleType.Button, 1);
            // The popup is opened as not expandable with price 0, and the callback runs for either
            // button, so callers cannot tell OK from cancel.
            param.isExpansible = false;
            param.price = 0;
            Popup.Open("Popup_Inventory_Shortage", param, 
                delegate(Popup pop, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 알림(1버튼)
        /// </summary>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public static void OpenNotice1BtnPopup(int code, Action callback = null)
        {
            // 1버튼 팝업 파라미터
            MessagePopup.Param param = new MessagePopup.Param();
            // The same code selects title, message and button text, so a code passed here needs
            // all three texts to exist for a complete popup.
            param.title = LocaleControl.GetString(code, LocaleType.Title);
            param.message = LocaleControl.GetString(code, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(code, LocaleType.Button);
            // The callback takes no arguments and runs for any result.
            Popup.Open("Popup_Notice_1Btn", param,
                delegate(Popup popup, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 보상(아이템)<br />
        /// - Label_Item_Slot_Image_Type_01 : Type[0]<br />
        /// - Label_Item_Slot_Image_Type_02 : Type[1]<br />
        /// - Label_Item_Slot_Image_Type_03 : Type[2]
        /// </summary>
        /// <param name="provideList"></param>
        /// <param name="callback"></param>
        public static void PlayPurchaseDonePopup(List<RecentProvide> provideList, Action callback)
        {
            // With a null list no presenter opens and the callback runs at once. Otherwise earlier
            // provide data is cleared first so old rewards are not shown again, and the rewards
            // and the presenter both use the "all" key, so the two strings must stay equal.
            if(provideList != null)
            {
                ProvideControl.Clear();
                ProvideControl.AddRewards(provideList, "all");
                ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, true);
                ProvidePresenter.Open(delegate()
                {
                    if(callback != null)
                    {
                        callback();
                    }
                }, "all");
            }
            else
            {
                if(callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// 개별 상세
        /// </summary>
        /// <param name="text"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Popup OpenStoreDetailPopup(string text, Action callback)
        {
            // 1버튼 팝업 파라미터
            MessagePopup.Param param = new MessagePopup.Param();
            // This and the following account popups use the LanguageBuiltInType overload of
            // GetString and return the Popup from Popup.Open, so callers can hold on to it; the
            // message here is the caller's text, not a localized string.
            param.title = LocaleControl.GetString(6047L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = text;
            param.btnOkText = LocaleControl.GetString(6047L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            return Popup.Open("Popup_Store_Detail", param, 
                delegate(Popup pop, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 오류(잘못된 계정)<br />
        /// - code[6057]
        /// </summary>
        public static Popup OpenWrongAccountPopup(Action callback = null)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            // Code 6057, one button, with texts read through the built-in language type.
            param.title = LocaleControl.GetString(6057L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6057L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6057L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            return Popup.Open("Popup_Notice_1Btn", param, 
                delegate(Popup pop, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 알림(계정 복구 실패)<br />
        /// - code[6056]
        /// </summary>
        public static Popup OpenIapRecoveryFaieldPopup(Action<bool> callback, bool showCancelButton)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6056L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6056L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6056L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            // With showCancelButton the two-button prefab is used and a cancel text (button index
            // 1) is added; otherwise the one-button prefab is used. In both cases the callback
            // gets btn.isOk.
            string popupType = string.Empty;
            if(showCancelButton)
            {
                popupType = "Popup_Notice_2Btn";
                param.btnCancelText = LocaleControl.GetString(6056L, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
            }
            else
            {
                popupType = "Popup_Notice_1Btn";
            }
            return Popup.Open(popupType, param,
                delegate(Popup pop, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback(btn.isOk);
                    }
                });
        }

        /// <summary>
        /// 알림(미등록 계정)<br />
        /// - code[6068]
        /// </summary>
        public static Popup OpenNotExistAccountPopup(Action callback = null)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            // Code 6068, one button; the callback takes no arguments and runs for any result.
            param.title = LocaleControl.GetString(6068L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6068L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6068L, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            return Popup.Open("Popup_Notice_1Btn", param, 
                delegate(Popup pop, Popup.Result btn)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// 오류(디버그 오류)
        /// </summary>
        /// <param name="message"></param>
        /// <param name="stackTrace"></param>
        /// <param name="callback"></param>
        public static void OpenDebugPopup(string header, string message, string stackTrace, Popup.OnResultCallback callback)
        {
            // 디버그 에러
            Ext.Debugging.DebugX.LogWarning("DEBUG_ERROR:\nheader:\n{0}\nmessage:\n{1}\nstackTrace:{2}\n", header, message, stackTrace);
            // Everything is logged as a warning before the popup opens, so the details also reach
            // the log; the title is a fixed English string, not localized.
            DebugPopup.Param param = new DebugPopup.Param();
            param.title = "DEBUG ERROR";
            param.header = header;
            param.message = message;
            param.stackTrace = stackTrace;
            // Completes the loading indicator so the debug popup is not left under it.
            LoadingIndicator.Complete();
            Popup.Open("Popup_Debug", param, callback);
        }

        /// <summary>
        /// 백버튼 텍스트
        /// </summary>
        /// <returns></returns>
        public static string GetBackText()
        {
            // The back button label comes from one fixed locale code.
            return LocaleControl.GetString(20404018L);
        }

        /// <summary>
        /// 로딩 팁 표시 수<br />
        /// - Loading.prefab Label_Info 하위에 Label_Tip_XX GameObject 개수 반드시 확인 필요<br />
        /// - 로딩 씬에서 활성화된 Label_Tip_XX 만큼 표시됨
        /// </summary>
        public static int LoadingTipCount = 3;

        /// <summary>
        /// 로딩 팁 중복제거 셔플기법 사용 인덱스
        /// </summary>
        private static int LoadingTipIndex;

        /// <summary>
        /// 로딩 팁 중복제거 셔플기법 사용 배열
        /// </summary>
        private static int[] LoadingTipSuffle;

        /// <summary>
        /// 로딩 팁 얻기
        /// - 게임 최초 시작 시 중복제거 셔플 적용<br />
        /// - 로딩 씬 실행 시 마다 중복된 팁이 없도록 셔플기법으로 중복을 제거함<br />
        /// </summary>
        /// <returns></returns>
        public static string GetLoadingTip()
        {
            // Label_Tip_XX 개수가 변경되면 셔플 재시행
            if(LoadingTipSuffle == null || LoadingTipCount != LoadingTipSuffle.Length || LoadingTipIndex >= LoadingTipSuffle.Length)
            {
                // Reshuffles on the first call, when LoadingTipCount no longer matches the array
                // length, or when every index of the current round has been used; for example with
                // 3 tips the fourth call starts a new round.
                LoadingTipSuffle = GenerateLoadingTip(LoadingTipCount);
                LoadingTipIndex = 0;
            }

            // A LoadingTipCount of zero or less yields an empty array, and then an empty string is
            // returned instead of a tip.
            if(LoadingTipSuffle != null && 0 < LoadingTipSuffle.Length)
            {
                // The post-increment moves to the next slot for the next call. With order [2, 0,
                // 1], the first call returns key 31700003, then 31700001, then 31700002; a tip can
                // still repeat across a round boundary.
                int index = LoadingTipSuffle[LoadingTipIndex++];
                return LocaleControl.GetString(31700001L + index);
            }

            return string.Empty;
        }

        /// <summary>
        /// 로딩 팁 중복제거 셔플기법<br />
        /// - 로딩 팁 개수가 변경되면 셔플 재시행<br />
        /// - 중복되지 않은 인덱스가 순서대로 식별되며 끝까지 도달하면 셔플 재시행("우선순위 낮음!!!"팁도 제한을 두지 않고 무조건 셔플 후 지원하도록 함)
        /// </summary>
        /// <param name="count"></param>
        private static int[] GenerateLoadingTip(int count)
        {
            // Zero or negative counts return an empty array instead of throwing on a negative
            // size.
            if(count <= 0)
            {
                return new int[0];
            }

            // Starts from the identity order 0 .. count-1, so every tip index appears exactly once
            // before shuffling.
            int[] indices = new int[count];
            for(int i = 0; i < indices.Length; ++i)
            {
                indices[i] = i;
            }
            for(int i = 0; i < indices.Length; ++i)
            {
                // Random.Range with int arguments excludes its upper bound, so slot i swaps with a
                // random slot from i to the end. This is a Fisher-Yates shuffle, so each order is
                // equally likely; for count 3 there are 6 possible orders.
                int index = UnityEngine.Random.Range(i, indices.Length);
                int temp = indices[i];
                indices[i] = indices[index];
                indices[index] = temp;
            }

            return indices;
        }


        /// <summary>
        /// 상품 뷰 파라미터 생성
        /// </summary>
        /// <param name="product"></param>
        /// <param name="isName"></param>
        /// <returns></returns>
        public static ProductView.Param GetProductParam(Product product, bool isName = true)
        {
            // A null product returns a param with default fields. With isName false the name is
            // set to an empty string, and the profile path, artist and theme names are filled only
            // when ProfileData is present.
            ProductView.Param param = new ProductView.Param();
            if(product != null)
            {
                param.itemType = product.ItemType;
                param.productName = isName ? product.ItemName : string.Empty;
                param.quantity = product.Quantity;
                if(product.ProfileData != null)
                {
                    param.profilePath = product.ProfileData.IconImagePath;
                    param.artistName = product.ProfileData.artistData.Name;
                    param.themeName = product.ProfileData.ThemeData.Name;
                }
            }
            return param;
        }

        /// <summary>
        /// 카드 스몰 뷰 파라미터 생성
        /// - 카드 보유상태가 아닌 데이터 기반 카드 파라미터 생성<br />
        /// - 진화완료된 카드<br />
        /// </summary>
        /// <param name="data"></param>
        /// <param name="grade"></param>
        /// <param name="useGrade"></param>
        /// <returns></returns>
        public static CardSmallView.Param GetCardSmallParam(CardDataWrapper.Data data, CardGrade grade, bool useGrade = true)
        {
            // Builds from card data alone: level is 0 and cover is off. Normal cards get no sign
            // path, only Prism cards get isPrism, and useGrade false leaves gradePath null; a null
            // data gives null.
            if(data != null)
            {
                return new CardSmallView.Param()
                {
                    photoPath = data.SmallImagePath,
                    signPath = (data.Type != CardType.Normal)?data.ArtistData.SignImageSmallPath:null,
                    gradePath = (useGrade)?data.ThemeTypeSmallData.GetImagePath(grade):null, 
                    useGrade = useGrade,
                    isPrism = (data.Type == CardType.Prism),
                    level = 0, 
                    isCover = false,
                };
            }
            return null;
        }

        /// <summary>
        /// 카드 스몰 뷰 파라미터 생성
        /// - 카드 보유상태 기반 카드 파라미터 생성(레벨, 커버 포함)
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static CardSmallView.Param GetCardSmallParam(Card card, bool isCover = false)
        {
            // The owned-card version takes the level, grade, sign path and prism state from the
            // card itself, always shows the grade, and applies the caller's cover flag; a null
            // card gives null.
            if(card != null)
            {
                return new CardSmallView.Param()
                {
                    photoPath = card.Data.SmallImagePath,
                    signPath = card.SignImageSmallPath,
                    gradePath = card.Data.ThemeTypeSmallData.GetImagePath(card.Grade), 
                    useGrade = true,
                    isPrism = card.IsPrism,
                    level = card.Level,
                    isCover = isCover,
                };
            }
            return null;
        }

        /// <summary>
        /// 카드 라지 뷰 파라미터 생성
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static CardLargeView.Param GetCardLargeParam(Card card, bool isAnimation = true)
        {
            // isAnimation is true only when the caller allows animation and the card itself is
            // animated; passing false turns animation off even for animated cards. A null card
            // gives null.
            if(card != null)
            {
                return new CardLargeView.Param()
                {
                    photoPath = card.Data.LargeImagePath,
                    signPath = card.SignImageLargePath,
                    gradePath = card.Data.ThemeTypeLargeData.GetImagePath(card.Grade), 
                    useGrade = true,
                    grade = card.Grade,
                    isPrism = card.IsPrism,
                    namePath = card.Data.ArtistData.NameImagePath,
                    isAnimation = isAnimation ? card.IsAnimation : false,
                };
            }
            return null;
        }

        /// <summary>
        /// 카드 능력치 표시 뷰 파라미터 생성
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static CardAbilityView.Param GetCardAbilityParam(Card card, int scorePlus = 0, int energyPlus = 0)
        {
            // Score and energy come from the card, and the plus values are passed through as given
            // (0 by default); a null card gives null.
            if(card != null)
            {
                return new CardAbilityView.Param()
                {
                    score = card.Score,
                    scorePlus = scorePlus,
                    energy = card.Energy,
                    energyPlus = energyPlus,
                };
            }
            return null;
        }
    }
}
