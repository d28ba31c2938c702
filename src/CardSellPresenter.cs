/*
 * Confirms and sells a list of cards. OnOpen scans the list to choose one of three warning
 * messages and opens the sell popup. OK calls OnSell, which sends InventoryControl.Sell and closes
 * on success or after a -7000 notice, while other codes go to ApiExceptControl. Cancel closes the
 * presenter without a request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Quaretra
{
    /// <summary>
    /// 카드 판매 진행 관리자.
    /// </summary>
    public class CardSellPresenter : IPresenter
    {
        /// <summary>
        /// 입력 파라미터.
        /// </summary>
        public class Param : IPresenter.Param
        {
            public List<Card> sellCards;
        }

        /// <summary>
        /// 생성자.
        /// </summary>
        public CardSellPresenter() : base() { }

        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;
            bool sign = false;
            bool premium = false;

            // The scan stops at the first card that is Sign or Prism, or grade S or higher, so
            // only one flag is ever set. For example, an S card listed before a Sign card sets
            // only premium, and the premium message is shown.
            for (int i = 0; i < param.sellCards.Count; i++)
            {
                Card sellCard = param.sellCards[i];
                if (sellCard == null)
                {
                    continue;
                }

                // Within one card, the type check runs before the grade check, so a grade-S Sign
                // card sets sign.
                if (sellCard.Data.Type == CardType.Sign || sellCard.Data.Type == CardType.Prism)
                {
                    sign = true;
                    break;
                }

                if (sellCard.Grade >= CardGrade.S)
                {
                    premium = true;
                    break;
                }
            }

            MessagePopup.Param popupParam = new MessagePopup.Param();
            popupParam.useBlind = true;
            popupParam.title = LocaleControl.GetString(5002, LocaleType.Title);
            popupParam.btnOkText = LocaleControl.GetString(5002, LocaleType.Button);
            popupParam.btnCancelText = LocaleControl.GetString(5002, LocaleType.Button, 1);

            // Message index 0 is used for sign or prism, 1 for premium, and 2 otherwise.
            if (sign)
            {
                popupParam.message = LocaleControl.GetString(5002, LocaleType.Message, 0);
            }
            else if (premium)
            {
                popupParam.message = LocaleControl.GetString(5002, LocaleType.Message, 1);
            }
            else
            {
                popupParam.message = LocaleControl.GetString(5002, LocaleType.Message, 2);
            }

            Popup.Open("Popup_Card_Sell", popupParam, (popup, btn) =>
            {   
                // Only the OK button sends the sale; any other button closes the presenter.
                if(btn.isOk)
                {
                    OnSell(param);
                }
                else
                {
                    Close();
                }
            });
        }

        private void OnSell(Param param)
        {
            LoadingIndicator.Active();
            InventoryControl.Sell(param.sellCards, (responseCode) =>
            {
                LoadingIndicator.Complete();

                switch (responseCode)
                {
                    // The presenter closes right after a successful sale, with no toast or notice.
                    case 1000:
                        Close();
                        break;
                    
                    case -7000:
                        ViewControl.OpenNotice1BtnPopup(5007, () =>
                        {
                            Close();
                        });
                        break;

                    // Other codes go to ApiExceptControl and the presenter is left open here.
                    default:
                        ApiExceptControl.Except(responseCode);
                        break;
                }
            });
        }
    }
}
