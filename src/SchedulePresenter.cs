/*
 * Shows the schedule popup, and first reloads the schedule from the server once the current server
 * time has reached ScheduleControl.ExpiredTime. A button click in a cell is routed by the clicked
 * GameObject's name, which is parsed as an index into ScheduleControl.DisplayList. Depending on
 * the schedule's status, the click opens its URI, claims its reward or buys it with diamonds. Each
 * server request is wrapped in LoadingIndicator.Active and Complete. The schedule popup is hidden
 * while a notice or confirm popup sits in front of it and shown again afterwards. A -13001
 * response, or a click after expiry, leads to notice 6058 and then a reload that rebuilds the
 * cells.
 */
using UnityEngine;
using System.Collections.Generic;
using Mina.Wrapper;
using Ext.String;

namespace Quaretra
{
    public class SchedulePresenter : IPresenter
    {
        // 결과값
        public class Result : IPresenter.Result
        {
            /// <summary>
            /// Starts as an empty string. It is created through AllocResultType.
            /// </summary>
            public string uri = string.Empty;
        }

        protected override void OnOpen()
        {
            System.DateTime serverTime = TimeControl.CurrentTime;
            // The server is asked again only once expiry has passed. Otherwise the cached
            // DisplayList is shown directly.
            if (serverTime >= ScheduleControl.ExpiredTime)
            {
                LoadingIndicator.Active();
                ScheduleControl.GetSchedule(
                    (responseCode) =>
                    {
                        LoadingIndicator.Complete();
                        // Only success code 1000 opens the popup. On any other code this callback
                        // neither opens the popup nor closes the presenter.
                        if (responseCode == 1000)
                        {
                            OpenPopup();
                        }
                    }
                );
            }
            else
            {
                OpenPopup();
            }
        }

        protected override IPresenter.Result AllocResultType()
        {
            return new SchedulePresenter.Result();
        }

        private void OpenPopup()
        {
            // Set each time the popup opens, so it holds the expiry that was last shown to the
            // user.
            ScheduleControl.LastExpiredTime = ScheduleControl.ExpiredTime;

            SchedulePopup.Param param = new SchedulePopup.Param();
            param.title = LocaleControl.GetString(5500L, LocaleType.Title, 0);
            param.remainingTimeHeader = LocaleControl.GetString(5500L, LocaleType.Message, 0);
            param.expiredTime = ScheduleControl.ExpiredTime;
            // A delegate rather than a fixed time, so the popup reads the current server time each
            // time it calls it.
            param.timeFunc = () => TimeControl.CurrentTime;
            // The first render has no cell animation. Refreshes after a reward or a reload pass
            // true.
            param.cellParams = GetScheduleCellParam(false);
            Popup.Open("Popup_Schedule", param, (Popup popup, Popup.Result btn) =>
            {
                // Runs on any button that closes the popup. The new mark is rechecked before the
                // presenter closes with true.
                ScheduleControl.CheckNewMark();
                Close(true);
            }, (popup) =>
            {
                SchedulePopup childPopup = popup as SchedulePopup;
                // The event argument is the clicked GameObject, whose name OnClick parses as the
                // schedule index.
                popup.BindEvent<SchedulePopup.EventType>(SchedulePopup.EventType.Button, (evt, arg) => { OnClick(childPopup, (GameObject)arg); });
            });
        }

        // 버튼 클릭
        private void OnClick(SchedulePopup popup, GameObject go)
        {
            // A non-numeric name, an out-of-range index or any other exception is only logged as a
            // warning, so the click then does nothing.
            try
            {
                int index = int.Parse(go.name);
                Schedule schedule = ScheduleControl.DisplayList[index];
                if (schedule != null)
                {
                    SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

                    // 만료시 갱신
                    if (ScheduleControl.ExpiredTime <= TimeControl.CurrentTime)
                    {
                        popup.Hide();
                        ViewControl.OpenNotice1BtnPopup(6058, () =>
                        {
                            RequestGetSchedule(popup);
                        });
                    }
                    else
                    {
                        // Statuses other than these three get only the click sound.
                        switch (schedule.Status)
                        {
                            case ScheduleStatus.PROGRESS:
                                // The popup and the presenter both close after the URI callback,
                                // whatever its result.
                                UriExecuteControl.OpenUri(schedule.Uri, (result) =>
                                {
                                    popup.Close();
                                    Close(true);
                                });
                                break;

                            case ScheduleStatus.BEFORE_REWARD:
                                OnReward(popup, schedule);
                                break;

                            case ScheduleStatus.BEFORE_PAYMENT:
                                OnAddSchedule(popup, schedule);
                                break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        // 보상받기
        private void OnReward(SchedulePopup popup, Schedule schedule)
        {
            LoadingIndicator.Active();

            ScheduleControl.GetReward(schedule, (responseCode) =>
            {
                LoadingIndicator.Complete();
                // On success the reward display opens over the hidden popup. When it finishes, the
                // popup returns with animated cells rebuilt from DisplayList. Other codes apart
                // from -13001 leave the popup as it is.
                if (responseCode == 1000)
                {
                    popup.Hide();
                    ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);
                    ProvidePresenter.Open(() =>
                    {
                        popup.Show();
                        popup.Refresh(GetScheduleCellParam(true));
                    }, "all");
                }
                else if (responseCode == -13001)
                {
                    // -13001 takes the same path as a click after expiry: notice first, then
                    // reload.
                    popup.Hide();
                    ViewControl.OpenNotice1BtnPopup(6058, () =>
                    {
                        RequestGetSchedule(popup);
                    });
                }
            });
        }

        // 신청하기
        private void OnAddSchedule(SchedulePopup popup, Schedule schedule)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6053L, LocaleType.Title, 0);
            param.btnOkText = LocaleControl.GetString(6053L, LocaleType.Button, 0);
            param.btnCancelText = LocaleControl.GetString(6053L, LocaleType.Button, 1);
            // The second line is OpenDiamondCost formatted by ToCommaSeparatedStringI(3).
            param.messages = new string[]
            {
                LocaleControl.GetString(6053L, LocaleType.Message, 0),
                ScheduleControl.OpenDiamondCost.ToCommaSeparatedStringI(3)
            };

            // Hidden while the confirm popup is up. Cancel shows it again right away; OK keeps it
            // hidden until RequestAddSchedule's response arrives.
            popup.Hide();
            Popup.Open("Popup_Buy_Confirm", param, (pop, btn) =>
            {
                if (btn.isOk == true)
                {
                    RequestAddSchedule(popup, schedule);
                }
                else
                {
                    popup.Show();
                }
            });
        }

        // 갱신하기
        private void RequestGetSchedule(SchedulePopup popup)
        {
            LoadingIndicator.Active();
            ScheduleControl.GetSchedule((responseCode) =>
            {
                LoadingIndicator.Complete();
                // Shown again on any response code, but the expiry and the cells change only on
                // 1000.
                popup.Show();
                if (responseCode == 1000)
                {
                    popup.SetExpiredTime(ScheduleControl.ExpiredTime);
                    popup.Refresh(GetScheduleCellParam(true));
                }
            });
        }

        // 스케쥴 추가
        private void RequestAddSchedule(SchedulePopup popup, Schedule schedule)
        {
            LoadingIndicator.Active();
            ScheduleControl.AddSchedule(schedule, (responseCode) =>
            {
                LoadingIndicator.Complete();
                if (responseCode == 1000)
                {
                    // Refresh runs before Show, so the popup reappears already holding the new
                    // statuses, without animation.
                    ViewControl.OpenNotice1BtnPopup(6000, () =>
                    {
                        popup.Refresh(GetScheduleCellParam(false));
                        popup.Show();
                    });
                }
                else if (responseCode == -6001)
                {
                    // -6001 leads to the diamond-shortage prompt. Accepting closes the schedule
                    // popup and opens the store on its Diamond tab; declining brings the popup
                    // back.
                    popup.Hide();
                    ViewControl.OpenShortageDiamondPopup((isOk) =>
                    {
                        if (isOk == true)
                        {
                            popup.Close();
                            LoadingIndicator.Active();
                            StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
                            SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store, null, null);
                        }
                        else
                        {
                            popup.Show();
                        }
                    });
                }
                else if (responseCode == -13001)
                {
                    popup.Hide();
                    ViewControl.OpenNotice1BtnPopup(6058, () =>
                    {
                        RequestGetSchedule(popup);
                    });
                }
                else
                {
                    // Any other code only brings the popup back, with its cells unchanged.
                    popup.Show();
                }
            });
        }

        // 스케줄 셀 정보
        private List<ScheduleCellView.Param> GetScheduleCellParam(bool isAnimation)
        {
            List<ScheduleCellView.Param> cellParams = new List<ScheduleCellView.Param>();

            // One cell per DisplayList entry, in list order. This is the same list that OnClick
            // indexes into.
            for (int i = 0; i < ScheduleControl.DisplayList.Count; i++)
            {
                Schedule schedule = ScheduleControl.DisplayList[i];

                ScheduleCellView.Param cellParam = new ScheduleCellView.Param();
                cellParam.type = schedule.IconType;
                cellParam.name = schedule.Name;
                cellParam.description = schedule.Description;
                cellParam.value = schedule.Value;
                cellParam.valueMax = schedule.ValueMax;
                // The header and the three button labels come from the same locale entries for
                // every cell.
                cellParam.expHeader = LocaleControl.GetString(5500L, LocaleType.Message, 1);
                cellParam.exp = schedule.Exp;
                cellParam.productParam = ViewControl.GetProductParam(schedule.Data);
                cellParam.status = schedule.Status;
                cellParam.btnShortcutString = LocaleControl.GetString(5500L, LocaleType.Button, 0);
                cellParam.btnReceiveString = LocaleControl.GetString(5500L, LocaleType.Button, 1);
                cellParam.btnBuyString = LocaleControl.GetString(5500L, LocaleType.Button, 2);
                // Each cell carries the same OpenDiamondCost, not a price taken from its own
                // schedule.
                cellParam.price = ScheduleControl.OpenDiamondCost;
                cellParam.isAnimation = isAnimation;
                cellParams.Add(cellParam);
            }

            return cellParams;
        }
    }
}
