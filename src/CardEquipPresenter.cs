/*
 * Equips a chosen card, asking for confirmation first when another card is already equipped. When
 * a card is equipped, OnOpen opens a comparison popup built from GetStatusParam and binds its
 * Equip event to OnEquip; otherwise OnEquip runs at once. OnEquip sends InventoryControl.Equip and
 * maps the response. Success shows a toast and closes, -7000 and -7001 show notices and then close
 * the presenter, and other codes go to ApiExceptControl.
 */
using UnityEngine;
using System;
using Mina.Wrapper;
using LitJson;

namespace Quaretra
{
    /// <summary>
    /// 카드 장착 진행 관리자.
    /// </summary>
    public class CardEquipPresenter : IPresenter
    {
        /// <summary>
        /// 입력 파라미터.
        /// </summary>
        public class Param : IPresenter.Param
        {
            /// <summary>
            /// equippedCard may be null, which skips the confirmation popup. selectedCard is the
            /// card sent to Equip.
            /// </summary>
            public string artistName;
            public Card equippedCard;
            public Card selectedCard;
        }

        /// <summary>
        /// 생성자.
        /// </summary>
        public CardEquipPresenter() : base() { }
        
        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;
            // The button sound plays only on the confirmation path; OnEquip plays its own equip
            // sound on either path.
            if(param.equippedCard != null)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

                CardEquipPopup.Param popupParam = new CardEquipPopup.Param();
                popupParam.title = LocaleControl.GetString(5001, LocaleType.Title);
                popupParam.btnCancelText = LocaleControl.GetString(5001, LocaleType.Button, 1);
                popupParam.btnEquipText = LocaleControl.GetString(5001, LocaleType.Button);
                popupParam.equippedCardParam = GetStatusParam(param.equippedCard, param.artistName);
                popupParam.selectedCardParam = GetStatusParam(param.selectedCard, param.artistName);

                // Closing the popup closes the presenter. The open callback binds Equip so that
                // pressing it starts OnEquip with this popup, which stays hidden during the
                // request.
                Popup.Open("Popup_Card_Equip", popupParam, (popup, btn) =>
                {
                    Close();
                },
                (popup) =>
                {
                    popup.BindEvent<CardEquipPopup.EventType>(CardEquipPopup.EventType.Equip, (evt, arg) =>
                    {
                        OnEquip(param, popup as CardEquipPopup);
                    });
                });
            }
            else
            {
                OnEquip(param);
            }
        }

        /// <summary>
        /// For a null card the view gets a localized placeholder theme name, no card or level
        /// params, and isEquip false.
        /// </summary>
        private InvenStatusView.Param GetStatusParam(Card card, string artistName)
        {
            InvenStatusView.Param param = new InvenStatusView.Param();
            param.artistName = artistName;

            if(card != null)
            {
                param.themeName = card.Data.ThemeData.Name;
                param.cardParam = ViewControl.GetCardLargeParam(card, true);
                param.levelParam = GetCardLevelParam(card);
                param.isEquip = card.IsEquip;
            }
            else
            {
                param.themeName = LocaleControl.GetString(30300008);
                param.cardParam = null;
                param.levelParam = null;
                param.isEquip = false;
            }

            return param;
        }

        /// <summary>
        /// Builds a level view with numbers hidden, max-level off and every increase field zero.
        /// </summary>
        private CardLevelView.Param GetCardLevelParam(Card card)
        {
            CardLevelView.Param levelParam = new CardLevelView.Param()
            {
                levelHeader = LocaleControl.GetString(30000008),
                level = card.Level,
                exp = card.Exp,
                maxExp = card.MaxExp,
                useNumber = false,
                isMaxLevel = false,
                maxLevel = String.Empty,
                increaseLevel = 0,
                increaseExp = 0,
                increaseMaxExp = 0
            };

            return levelParam;
        }

        /// <summary>
        /// popup is null on the direct path from OnOpen, so the hide and close steps below depend
        /// on which path called.
        /// </summary>
        private void OnEquip(Param param, CardEquipPopup popup = null)
        {
            SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);

            if (popup != null)
            {
                popup.Hide();
            }

            LoadingIndicator.Active();
            InventoryControl.Equip(param.selectedCard, (responseCode) =>
            {
                LoadingIndicator.Complete();

                switch (responseCode)
                {
                    case 1000:
                        Toast.Active(LocaleControl.GetString(20403126), ViewControl.ToastTouchable, ViewControl.ToastTime, null);

                        // On success with a popup, only the popup is closed, and its close
                        // callback from OnOpen then closes the presenter. Without a popup, the
                        // presenter closes directly.
                        if (popup != null)
                        {
                            popup.Close();
                        }
                        else
                        {
                            Close();
                        }
                        break;

                    // Both -7000 and -7001 close the presenter after their notice is dismissed,
                    // whether or not a popup was used.
                    case -7000:
                        ViewControl.OpenNotice1BtnPopup(5007, () =>
                        {
                            Close();
                        });
                        break;

                    case -7001:
                        ViewControl.OpenNotice1BtnPopup(5008, () =>
                        {
                            Close();
                        });
                        break;

                    // Other codes go to ApiExceptControl; the presenter is not closed here.
                    default:
                        ApiExceptControl.Except(responseCode);
                        break;
                }
            });
        }
    }
}
