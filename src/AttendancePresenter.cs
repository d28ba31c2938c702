/*
 * Decides whether to show the daily attendance calendar and drives every step after it opens.
 * OnOpen refreshes both display lists and fetches attendance info, then opens the calendar only
 * when today's reward is unclaimed or the caller forced it. OpenAttendancePopup queues every
 * reward icon for preload and, once textures are loaded, opens the popup with delegates that fill
 * each calendar and consecutive-reward cell on demand. Clicks pass through NoticeDayChanged and
 * NoticeMonthChanged first, so a date rollover refreshes the popup before any reward request. A
 * claim runs CheckAttendance, shows the granted items, re-fetches info and plays the receive
 * animation, and a failed info fetch ends in an error notice that calls SystemControl.Reset.
 */
using UnityEngine;
using System;
using Mina.Wrapper;
using Mina.Extension;
using LitJson;

namespace Quaretra
{
    /// <summary>
    /// 출석 표출 관리자.
    /// </summary>
    public class AttendancePresenter : IPresenter
    {
        /// <summary>
        /// 입력 파라미터.
        /// </summary>
        public class Param : IPresenter.Param
        {
            /// <summary>
            /// 강제 오픈 여부.
            /// </summary>
            public bool forceOpened = false;
        }

        static private Popup.OnResultCallback onResultCallback = null;
        
        /// <summary>
        /// Icon scales for reward-popup cells. Profile icons use profileScale, and other icons use
        /// maxCountBasicScale when a package holds exactly rewardMaxCount products and basicScale
        /// otherwise.
        /// </summary>
        private readonly Vector2 basicScale = new Vector2(0.6f, 0.6f);
        private readonly Vector2 maxCountBasicScale = new Vector2(0.5f, 0.5f);
        private readonly Vector2 profileScale = new Vector2(0.4f, 0.4f);
        /// <summary>
        /// A package with exactly this many products counts as a max-count reward, which flags its
        /// cells and shrinks its non-profile icons.
        /// </summary>
        private readonly int rewardMaxCount = 5;

        /// <summary>
        /// 생성자.
        /// </summary>
        public AttendancePresenter() : base() {}

        protected override void OnOpen()
        {
            // paramBuffer must hold an AttendancePresenter.Param; with any other type the cast
            // yields null and every forceOpened read below throws.
            Param param = paramBuffer as Param;

            // now is captured once, so the lookup inside the async callback uses the day the
            // presenter opened, even if the fetch finishes after midnight.
            DateTime now = TimeControl.CurrentTime;
            // With a valid state fresh attendance info is fetched first, forced or not; otherwise
            // only forceOpened opens the calendar.
            if (AttendanceControl.IsValid(now))
            {
                // Both lists are refreshed here because OpenAttendancePopup reads DisplayList and
                // Map to queue icons and to fill cells.
                AttendanceDataWrapper.UpdateDisplayList();
                AttendanceConsecutiveDataWrapper.UpdateDisplayList();

                LoadingIndicator.Active();
                AttendanceControl.GetAttendanceInfo((result) =>
                {
                    LoadingIndicator.Complete();

                    // Only 1000 counts as success. Any other code opens the error popup, whose
                    // button resets the system, so the calendar is not shown.
                    if (result != 1000)
                    {
                        OpenExceptionPopup();
                        return;
                    }

                    // A missing entry for today counts as nothing to claim. For example, if
                    // today's reward is already taken and forceOpened is false, the presenter
                    // closes without showing anything.
                    AttendanceControl.AttendanceItem today = AttendanceControl.Find(now.Day);
                    if ((today != null && !today.IsTakeReward) || param.forceOpened)
                    {
                        OpenAttendancePopup();
                    }
                    else
                    {
                        Close();
                    }
                });
            }
            else if (param.forceOpened)
            {
                OpenAttendancePopup();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Maps 1 to 12 onto the name of the MONTH_TEXT member with that value. A month outside
        /// that range returns an empty string, so the enum is never cast from an undefined value.
        /// </summary>
        private string GetMonthText(int month)
        {
            if (month < 1 || month > 12)
            {
                return String.Empty;
            }

            return ((AttendanceControl.MONTH_TEXT)month).ToString();
        }

        private void OpenAttendancePopup()
        {
            // The month shown is fixed from this moment. Later month changes are handled by
            // NoticeMonthChanged, which calls Refresh.
            DateTime now = TimeControl.CurrentTime;

            // Null entries and entries with a null Product are skipped here.
            int size = AttendanceConsecutiveDataWrapper.DisplayList.Count;
            for (int i = 0; i < size; i++)
            {
                AttendanceConsecutiveDataWrapper.Data data = AttendanceConsecutiveDataWrapper.DisplayList[i];
                if (data == null || data.Product == null)
                {
                    continue;
                }

                // Icons from every usable consecutive entry go into the shared "Attendance"
                // preload group that PreloadTexture loads below.
                PreloadControl.AddDownloadPath("Attendance", data.Product.IconPath);
            }

            // Every non-null value in the full Map is queued, so each calendar cell's package icon
            // is already loaded when calendarFunc runs.
            var e = AttendanceDataWrapper.Map.Values.GetEnumerator();
            while (e.MoveNext())
            {
                AttendanceDataWrapper.Data data = e.Current;
                if (data == null)
                {
                    continue;
                }

                PreloadControl.AddDownloadPath("Attendance", data.PackageIconPath);
            }

            // The indicator stays active through the preload and the popup's opening; only the
            // popup's open callback completes it.
            LoadingIndicator.Active();
            PreloadControl.PreloadTexture("Attendance", () =>
            {
                AttendancePopup.Param popupParam = new AttendancePopup.Param();
                popupParam.title = LocaleControl.GetString(6026, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                popupParam.btnOkText = LocaleControl.GetString(6026, LocaleControl.LanguageBuiltInType, LocaleType.Button);

                popupParam.onClickedItemHandler = OnClickedItem;
                popupParam.onAutoReceive = OnAutoReceive;

                // The popup calls these checks to detect a date rollover. Each returns true after
                // it has hidden the popup and taken over the flow.
                popupParam.noticeDayChanged = NoticeDayChanged;
                popupParam.noticeMonthChanged = NoticeMonthChanged;

                // Time and counts are passed as functions, so the popup reads live values on every
                // call instead of values fixed at open.
                popupParam.timeFunc = () =>
                {
                    return TimeControl.CurrentTime;
                };

                popupParam.consecutiveCount = () =>
                {
                    return AttendanceControl.ConsecutiveCount;
                };

                popupParam.lastConsecutive = () =>
                {
                    return AttendanceConsecutiveDataWrapper.LastConsecutive;
                };

                popupParam.monthValue = now.Month;
                popupParam.monthText = GetMonthText(now.Month);

                // Fills the cell for DisplayList[index], so index must be within the list. A null
                // entry returns the view's params unchanged, and an entry without a Product sets
                // only the day.
                popupParam.consecutiveFunc = (ConsecutionItemView view, int index) =>
                {
                    ConsecutionItemView.Param viewParam = view.GetParam();

                    AttendanceConsecutiveDataWrapper.Data data = AttendanceConsecutiveDataWrapper.DisplayList[index];
                    if (data != null)
                    {
                        viewParam.day = data.Consecutive;

                        if (data.Product != null)
                        {
                            viewParam.icon = data.Product.Icon;
                            viewParam.iconType = data.Product.IconType;
                            viewParam.iconDownloadPath = data.Product.IconPath;
                            // A null Quantity is sent as -32768. For example, null gives -32768
                            // and 3 gives 3.
                            viewParam.iconQuantity = data.Product.Quantity != null ? (int)data.Product.Quantity : -32768;
                            viewParam.productTextColor = data.IconTextColor;
                        }
                    }

                    return viewParam;
                };

                // Fills the calendar cell for a day of the month. Days with no item keep the
                // view's existing params, and items without Data set only isReward.
                popupParam.calendarFunc = (CalendarItemView view, int day) =>
                {
                    CalendarItemView.Param viewParam = view.GetParam();

                    AttendanceControl.AttendanceItem item = AttendanceControl.Find(day);
                    if (item != null)
                    {
                        viewParam.isReward = item.IsTakeReward;

                        if (item.Data != null)
                        {
                            // Every day that has data gets the Disable state, no mask and a fixed
                            // 0.6 scale, whatever isReward holds.
                            viewParam.state = CalendarItemView.STATE.Disable;
                            viewParam.mask = CalendarItemView.MASK.None;
                            viewParam.scale = new Vector3(0.6f, 0.6f, 1.0f);
                            viewParam.iconType = item.Data.PackageIconType;
                            viewParam.icon = item.Data.PackageIcon;
                            viewParam.iconDownloadPath = item.Data.PackageIconPath;
                            viewParam.iconQuantity = item.Data.PackageQuantity;
                            viewParam.productText = item.Data.IconText;
                            viewParam.productTextColor = item.Data.IconTextColor;
                        }
                    }

                    return viewParam;
                };

                // Any button that closes the calendar also closes the presenter. The second
                // callback runs on open and ends the loading indicator started before the preload.
                Popup.OpenByScene("Popup_Attendance", popupParam, (pop, btn) =>
                {
                    Close();
                },
                (popup) =>
                {
                    LoadingIndicator.Complete();
                });
            });
        }

        /// <summary>
        /// Compares the current month with LastOpenTime's month. On a change it hides the calendar,
        /// shows a notice and returns true so the caller stops; NoticeMonthChangedStep2 reloads
        /// once the notice is dismissed. It returns false when the month matches.
        /// </summary>
        private bool NoticeMonthChanged(AttendancePopup attendancePopup)
        {
            if (TimeControl.CurrentTime.Month != AttendanceControl.LastOpenTime.Month)
            {
                attendancePopup.Hide();

                MessagePopup.Param popupParam = new MessagePopup.Param();
                popupParam.title = LocaleControl.GetString(6027, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                popupParam.message = LocaleControl.GetString(6027, LocaleControl.LanguageBuiltInType, LocaleType.Message);
                popupParam.btnOkText = LocaleControl.GetString(6027, LocaleControl.LanguageBuiltInType, LocaleType.Button);

                Popup.Open("Popup_Notice_1Btn", popupParam, (popup, btn) =>
                {
                    NoticeMonthChangedStep2(attendancePopup);
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Repeats OnOpen's refresh and fetch. Only on success does it move LastOpenTime to now, so
        /// later checks compare against the new month, and then it redraws the hidden popup for
        /// that month and shows it. A failed fetch leaves the popup hidden and opens the error
        /// notice.
        /// </summary>
        private void NoticeMonthChangedStep2(AttendancePopup popup)
        {
            AttendanceDataWrapper.UpdateDisplayList();
            AttendanceConsecutiveDataWrapper.UpdateDisplayList();

            LoadingIndicator.Active();
            AttendanceControl.GetAttendanceInfo((result) =>
            {
                LoadingIndicator.Complete();

                if(result != 1000)
                {
                    OpenExceptionPopup();
                    return;
                }

                DateTime time = TimeControl.CurrentTime;
                AttendanceControl.LastOpenTime = time;
                int month = time.Month;
                string monthText = AttendanceControl.GetMonthText(time.Month);
                
                popup.Refresh(month, monthText, true);
                popup.Show();
            });
        }

        /// <summary>
        /// Fires only when the month equals LastOpenTime's month and the day differs, leaving month
        /// changes to NoticeMonthChanged. For example, last opened on the 14th and now the 15th of
        /// the same month: the popup is hidden, a notice is shown, and dismissing it updates
        /// LastOpenTime and shows the popup again.
        /// </summary>
        private bool NoticeDayChanged(AttendancePopup attendancePopup)
        {
            DateTime time = TimeControl.CurrentTime;
            if (time.Month == AttendanceControl.LastOpenTime.Month)
            {
                if (time.Day != AttendanceControl.LastOpenTime.Day)
                {
                    attendancePopup.Hide();

                    MessagePopup.Param popupParam = new MessagePopup.Param();
                    popupParam.title = LocaleControl.GetString(6028, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                    popupParam.message = LocaleControl.GetString(6028, LocaleControl.LanguageBuiltInType, LocaleType.Message);
                    popupParam.btnOkText = LocaleControl.GetString(6028, LocaleControl.LanguageBuiltInType, LocaleType.Button);

                    Popup.Open("Popup_Notice_1Btn", popupParam, (popup, btn) =>
                    {
                        AttendanceControl.LastOpenTime = TimeControl.CurrentTime;
                        // time was captured before the notice was shown. Unlike the month path, no
                        // data is re-fetched here and Refresh receives false.
                        int month = time.Month;
                        string monthText = AttendanceControl.GetMonthText(time.Month);
                        attendancePopup.Refresh(month, monthText, false);
                        attendancePopup.Show();
                    });

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The rollover checks run first, so a stale calendar is refreshed instead of claiming the
        /// wrong day. Only the cell whose day matches today can claim; packages on other days just
        /// preview their contents.
        /// </summary>
        private void OnClickedItem(AttendancePopup popup, int index, int day)
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            if (NoticeDayChanged(popup))
            {
                return;
            }

            if (NoticeMonthChanged(popup))
            {
                return;
            }

            AttendanceControl.AttendanceItem item = AttendanceControl.Find(day);
            // Clicks on days without an item or without data do nothing.
            if (item == null || item.Data == null)
            {
                return;
            }

            // Today is matched by day of month only, against Data.Days.
            if (TimeControl.CurrentTime.Day == item.Data.Days)
            {
                // For a package, the contents popup is shown first and its button starts the
                // claim. A single item is claimed as soon as the calendar hides.
                if (item.Data.IsPackage)
                {
                    popup.Hide();
                    OpenAttendanceRewardPopup(item, () =>
                    {
                        TakeReward(popup, index);
                    });
                }
                else
                {
                    popup.Hide();
                    TakeReward(popup, index);
                }
            }
            else if (item.Data.IsPackage)
            {
                // On other days only packages respond: the contents popup opens, and its button
                // brings the calendar back without claiming.
                popup.Hide();
                OpenAttendanceRewardPopup(item, () =>
                {
                    popup.Show();
                });
            }
        }

        /// <summary>
        /// Sends the attendance check under the "attendanceReward" tag and passes the same tag to
        /// ProvidePresenter.Open. On 1000 the chain runs: provide view, then receive notice, then
        /// TakeRewardStep2.
        /// </summary>
        private void TakeReward(AttendancePopup popup, int index)
        {
            string tag = "attendanceReward";

            LoadingIndicator.Active();
            AttendanceControl.CheckAttendance((result) =>
            {
                LoadingIndicator.Complete();

                switch (result)
                {
                    case 1000:
                        ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
                        ProvidePresenter.Open(() =>
                        {
                            OpenAttendanceReceivePopup(() =>
                            {
                                TakeRewardStep2(popup, index);
                            });
                        }, tag);
                        break;

                    // -12009 shows an already-claimed notice and then returns to the hidden
                    // calendar instead of resetting.
                    case -12009:
                        OpenAlreadyTakeRewardPopup(() =>
                        {
                            popup.Show();
                        });
                        break;

                    // Every other code ends in the error popup and its reset.
                    default:
                        OpenExceptionPopup();
                        break;
                }
            }, tag);
        }

        /// <summary>
        /// Re-fetches attendance info after a claim, then plays the receive animation on the
        /// clicked cell. The flag passed says whether provide data exists under
        /// "attendanceConsecutiveReward", the same tag OnAutoReceive reads.
        /// </summary>
        private void TakeRewardStep2(AttendancePopup popup, int index)
        {
            LoadingIndicator.Active();
            AttendanceControl.GetAttendanceInfo((result) =>
            {
                LoadingIndicator.Complete();

                if (result != 1000)
                {
                    OpenExceptionPopup();
                    return;
                }

                ProvideControl.Data data = ProvideControl.GetData("attendanceConsecutiveReward");

                popup.PlayReceive(index, data != null);
            });
        }

        /// <summary>
        /// Does nothing when there is no data under the consecutive tag. Otherwise it hides the
        /// calendar, shows the granted items and the receive notice, then shows the calendar again
        /// and plays the consecutive cell's animation with an empty completion.
        /// </summary>
        private void OnAutoReceive(AttendancePopup popup, int index)
        {
            string tag = "attendanceConsecutiveReward";
            ProvideControl.Data data = ProvideControl.GetData(tag);
            if (data != null)
            {
                popup.Hide();
                ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
                ProvidePresenter.Open(() =>
                {
                    OpenAttendanceReceivePopup(() =>
                    {
                        popup.Show();
                        popup.PlayReceiveConsecution(index, () => {});
                    });
                }, tag);
            }
        }

        /// <summary>
        /// Shows a package's product list. item.Data.Products is read here to size the popup, so
        /// callers pass items with Data set, as OnClickedItem checks.
        /// </summary>
        private void OpenAttendanceRewardPopup(AttendanceControl.AttendanceItem item, Action callback)
        {
            AttendanceRewardPopup.Param popupParam = new AttendanceRewardPopup.Param();
            popupParam.title = LocaleControl.GetString(6029, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            popupParam.btnOkText = LocaleControl.GetString(6029, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            popupParam.message = item.Data.popupMessage;
            popupParam.itemCount = item.Data.Products.Count;
            // plusCount is one less than itemCount; for example, 3 products give itemCount 3 and
            // plusCount 2.
            popupParam.plusCount = item.Data.Products.Count - 1;
            popupParam.calendarFunc = (CalendarRewardItemView view, int index) =>
            {
                CalendarRewardItemView.Param viewParam = view.GetParam();
                if (item == null || item.Data == null)
                {
                    return viewParam;
                }

                viewParam.iconType = item.Data.Products[index].IconType;
                viewParam.iconDownloadPath = item.Data.Products[index].BigIconPath;
                // Quantity is cast directly, with no -32768 substitute as in consecutiveFunc.
                viewParam.iconQuantity = (int)item.Data.Products[index].Quantity;
                // With rewardMaxCount 5, a 5-product package sets isMaxCountReward and uses the
                // 0.5 scale for non-profile icons, while a 4-product package uses 0.6. Profile
                // icons use 0.4 in both cases.
                viewParam.isMaxCountReward = (this.rewardMaxCount == item.Data.Products.Count) ? true : false;
                viewParam.productText = item.Data.Products[index].Name;

                switch (item.Data.Products[index].IconType)
                {
                    case IconType.Profile:
                        viewParam.scale = profileScale;
                        break;

                    default:
                        {
                            if (this.rewardMaxCount == item.Data.Products.Count)
                            {
                                viewParam.scale = maxCountBasicScale;
                            }
                            else
                            {
                                viewParam.scale = basicScale;
                            }
                        }
                        break;
                }

                return viewParam;
            };

            // Any button runs the callback, so the caller decides whether dismissal claims the
            // reward or returns to the calendar.
            Popup.Open("Popup_Attendance_Reward", popupParam, (pop, btn) =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// A one-button notice shown after granted items are displayed; its callback continues the
        /// claim chain.
        /// </summary>
        private void OpenAttendanceReceivePopup(Action callback)
        {
            MessagePopup.Param popupParam = new MessagePopup.Param();
            popupParam.title = LocaleControl.GetString(6030, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            popupParam.btnOkText = LocaleControl.GetString(6030, LocaleControl.LanguageBuiltInType, LocaleType.Button);
            popupParam.message = LocaleControl.GetString(6030, LocaleControl.LanguageBuiltInType, LocaleType.Message);

            Popup.Open("Popup_Notice_1Btn", popupParam, (popup, btn) =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// A one-button notice for an already-claimed reward; its callback only resumes the
        /// caller's flow.
        /// </summary>
        private void OpenAlreadyTakeRewardPopup(Action callback)
        {
            MessagePopup.Param popupParam = new MessagePopup.Param();
            popupParam.title = LocaleControl.GetString(6031, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            popupParam.message = LocaleControl.GetString(6031, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            popupParam.btnOkText = LocaleControl.GetString(6031, LocaleControl.LanguageBuiltInType, LocaleType.Button);

            Popup.Open("Popup_Notice_1Btn", popupParam, (popup, btn) =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The only action on dismissal is SystemControl.Reset; no caller callback runs after this
        /// popup.
        /// </summary>
        private void OpenExceptionPopup()
        {
            MessagePopup.Param popupParam = new MessagePopup.Param();
            popupParam.title = LocaleControl.GetString(6032, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            popupParam.message = LocaleControl.GetString(6032, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            popupParam.btnOkText = LocaleControl.GetString(6032, LocaleControl.LanguageBuiltInType, LocaleType.Button);

            Popup.Open("Popup_Notice_1Btn", popupParam, (popup, btn) =>
            {
                SystemControl.Reset();
            });
        }
    }
}
