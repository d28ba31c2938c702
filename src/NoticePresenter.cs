/*
 * Shows the pending notices one at a time when opened: first, on non-iOS devices, a web notice in
 * a browser view, then each entry of NoticeControl's list in order. index walks the list. Each
 * available notice is downloaded if needed, its image preloaded, and its popup opened; closing the
 * popup advances to the next. isTodayCheck mirrors the popup's "today" toggle. isImageClick stops
 * the chain once the notice image's link has been followed. The presenter closes with true when
 * the list runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mina.Wrapper;

namespace Quaretra {

    public class NoticePresenter : IPresenter {
        #region 변수

        private List<NoticeControl.Data>    noticeList;
        private int                         index;
        private bool                        isTodayCheck;
        private bool                        isImageClick;

        #endregion

        #region 함수

        // initalize
        public NoticePresenter() : base() {}

        // set message
        protected override void OnOpen() {
            isImageClick = false;

            // On iOS the web notice is skipped, and only the list notices are shown.
            if(VersionControl.TargetDevice == VersionControl.TARGET_DEVICE.iOS) {
                CheckNoticePopup();
                return;
            }

            if(NoticeControl.IsWebNoticeAvailable) {
                string address = NetworkControl.WebNoticeAddress;
                if(!string.IsNullOrEmpty(address)) {
                    ViewControl.OpenWebBrowser(address, WebView.WebViewType.Notice, 0.5f, true, delegate() {
                        CheckNoticePopup();
                    });
                }else{
                    CheckNoticePopup();
                }
            }else{
                CheckNoticePopup();
            }
        }

        private void CheckNoticePopup() {
            noticeList  = NoticeControl.GetList;
            // An empty list closes the presenter without showing anything.
            if(noticeList.Count > 0) {
                index = 0;
                ShowPopup();
            }else{
                Close(true);
            }
        }

        private void ShowPopup() {
            NoticeControl.Data data = noticeList[index];
            // Unavailable notices are skipped. The download callback acts only when isDone is
            // true, and a failed download also moves on to the next notice.
            if(data.IsShowAvailable) {
                if(!data.IsDonwload) {
                    LoadingIndicator.Active();
                    NoticeControl.DownloadNotice(data, delegate(bool isDone, bool isFailed) {
                        if(isDone) {
                            LoadingIndicator.Complete();
                            if(isFailed) {
                                // 다운로드 실패
                                CheckNextNotice();
                            }else{
                                // 다운로드 성공
                                OpenNoticePopup(data, delegate() {
                                    CheckNextNotice();
                                });
                            }
                        }
                    });
                }else{
                    OpenNoticePopup(data, delegate() { CheckNextNotice(); });
                }
            }else{
                CheckNextNotice();
            }
        }

        private void CheckNextNotice() {
            // After an image click, the chain stops here. Closing is then left to OnImage's URI
            // callback.
            if(isImageClick) return;

            ++index;
            if(this.index < noticeList.Count) {
                ShowPopup();
            }else{
                Close(true);
            }
        }

        private void OpenNoticePopup(NoticeControl.Data data, Action callback = null) {
            NoticePopup.Param param = new NoticePopup.Param();
            param.title         = LocaleControl.GetString(20102030L);
            param.imagePath     = data.ImageUrlPath;
            param.message       = LocaleControl.GetString(30900002L);
            // The date is recorded when the popup is built. On close, the day is compared by day
            // of month only, so the "not today" mark is kept only when the popup closes on the
            // same day number it was opened on.
            DateTime openTime   = DateTime.Now.Date;

            LoadingIndicator.Active();
            PreloadControl.PreloadTexture(data.ImageUrlPath, delegate() {
                LoadingIndicator.Complete();
                isTodayCheck = false;

                Popup.Open("Popup_Notice", param, delegate(Popup pop, Popup.Result btn) {
                    if(isTodayCheck) {
                        if(openTime.Day == DateTime.Now.Date.Day) {
                            data.CloseTime      = DateTime.Now.Date;
                            data.TodayNotShow   = 1;
                        }
                    }
                    if(callback != null) callback();
                }, delegate(Popup popup) {
                    // The old handlers are removed before binding, so each event has just one
                    // handler on this popup.
                    popup.RemoveEvent<NoticePopup.EVENT>(NoticePopup.EVENT.Today);
                    popup.BindEvent<NoticePopup.EVENT>(NoticePopup.EVENT.Today,     delegate(int key, object arg) { OnToday((NoticePopup)popup, (bool)arg); });
                    popup.RemoveEvent<NoticePopup.EVENT>(NoticePopup.EVENT.Image);
                    popup.BindEvent<NoticePopup.EVENT>(NoticePopup.EVENT.Image,     delegate(int key, object arg) { OnImage((NoticePopup)popup, data); });
                });
            });
        }

        #endregion
        #region Event

        private void OnToday(NoticePopup popup, bool isTodayCheck) {
            this.isTodayCheck = isTodayCheck;
        }

        private void OnImage(NoticePopup popup, NoticeControl.Data data) {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // A notice without a URL ignores the click. Otherwise, isImageClick is set before the
            // popup closes, so the close callback's CheckNextNotice returns at once.
            if(data.IsNoneUrl || !data.IsUrl) return;
            isImageClick = true;

            if(data.IsUrl) {
                popup.Close();

                bool isScene = UriExecuteControl.IsOpenScene(data.Url);
                // A URI that opens a scene resets the scene hide count and leaves the presenter
                // open. Any other URI closes the presenter once it has run.
                if(isScene) {
                    NoticeControl.ReSetScenceHideCount();
                }

                UriExecuteControl.OpenUri(data.Url, delegate(UriExecuteControl.URI_RESULT result) {
                    if(!isScene) {
                        Close(true);
                    }
                });
            }
        }
        #endregion
    }
}
