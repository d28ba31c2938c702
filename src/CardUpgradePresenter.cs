/*
 * Asks the user to confirm upgrading a selected card by consuming a material card, then performs
 * the upgrade when the popup raises its Execute event. OnOpen decides whether to show a warning
 * notice, fills the popup with large views of both cards, and binds Execute to OnExecute in the
 * popup's open callback. OnExecute records score and energy before sending the request, so that on
 * success it can display the gains inside the same popup. Known error codes hide the popup behind
 * a notice or shortage dialog and show it again afterwards. Closing the popup closes the presenter
 * with true.
 */
using UnityEngine.Events;

namespace Quaretra
{
    public class CardUpgradePresenter : IPresenter
    {
        /// <summary>
        /// Both cards are read without null checks, so the caller must set both. selectedCard is
        /// upgraded and materialCard is consumed.
        /// </summary>
        public class Param : IPresenter.Param
        {
            public Card selectedCard;
            public Card materialCard;
        }

        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;
            
            bool isNotice = false;

            // Any material of S grade or higher, or a signed material, turns on the warning
            // notice before it is consumed.
            if (param.materialCard.Grade >= CardGrade.S)
            {
                isNotice = true;
            }

            if( param.materialCard.IsSign)
            {
                isNotice = true;
            }


            CardUpgradePopup.Param popupParam = new CardUpgradePopup.Param();
            popupParam.useBlind = true;
            popupParam.title = LocaleControl.GetString(5600, LocaleType.Title);
            popupParam.btnOkText = LocaleControl.GetString(5600, LocaleType.Button);
            // The cancel label is variant 1 of the same locale entry 5600 used for the OK label.
            popupParam.btnCancelText = LocaleControl.GetString(5600, LocaleType.Button, 1);
            popupParam.cardParam = ViewControl.GetCardLargeParam(param.selectedCard, true);
            popupParam.materialParam = ViewControl.GetCardLargeParam(param.materialCard, true);
            popupParam.isNotice = isNotice;
            // The notice text is always filled in. isNotice is the field that marks whether the
            // warning case applies.
            popupParam.noticeText = LocaleControl.GetString(5600, LocaleType.Message);

            Popup.Open("Popup_Card_Upgrade", popupParam,
            (Popup popup, Popup.Result btn) =>
            {
                Close(true);
            }, 
            (Popup popup) =>
            {
                // The cast is kept in the closure so OnExecute can call popup-specific methods
                // such as RefreshResult. Each Execute event sends a new upgrade request.
                CardUpgradePopup childPopup = (CardUpgradePopup)popup;

                popup.BindEvent<CardUpgradePopup.EventType>(CardUpgradePopup.EventType.Execute,
                    (int evt, object arg) =>
                    {
                        OnExecute(childPopup, param);
                    });
            });
        }

        private void OnExecute(CardUpgradePopup popup, Param param)
        {
            int beforeLevel = param.selectedCard.Level;
            // Read before the request and compared with the card's values in the callback. For
            // example, a score of 120 before and 150 after gives a difference of 30.
            int beforeScore = param.selectedCard.Score;
            int beforeEnergy = param.selectedCard.Energy;

            LoadingIndicator.Active();
            InventoryControl.Upgrade(param.selectedCard, param.materialCard,
            (int responseCode) =>
            {
                LoadingIndicator.Complete();

                switch (responseCode)
                {
                    // 1000 is handled as success. The popup stays open and is refreshed with the
                    // card's new large view, its level, and the score and energy gains.
                    case 1000:

                        int differenceScore = param.selectedCard.Score - beforeScore;
                        int differenceEnergy = param.selectedCard.Energy - beforeEnergy;

                        CardLargeView.Param cardLargeParam = ViewControl.GetCardLargeParam(param.selectedCard);
                        CardLevelView.Param levelParam = GetCardLevelParam(param.selectedCard);
                        CardAbilityView.Param abilityParam = ViewControl.GetCardAbilityParam(param.selectedCard, differenceScore, differenceEnergy);

                        Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EVOLUTION_CARD_INVENTORY);
                        popup.RefreshResult(cardLargeParam, levelParam, abilityParam, param.selectedCard.Grade);
                        break;
                    // Opens the rhythm point shortage dialog. Accepting closes the upgrade popup
                    // and opens the Store scene on the RhythmPoint tab, leaving the indicator
                    // active during the scene change. Declining shows the upgrade popup again.
                    case -6004:
                        popup.Hide();
                        ViewControl.OpenShortageRhythmPointPopup(
                            (bool isOk) =>
                            {
                                if(isOk)
                                {
                                    popup.Close();
                                    LoadingIndicator.Active();
                                    StoreControl.SetStoreTabType( StoreScene.TYPE.RhythmPoint );
                                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
                                }
                                else
                                {
                                    popup.Show();
                                }
                            });
                        break;
                    // Each of these codes hides the popup, shows a one-button notice with its own
                    // locale id, and shows the popup again when the notice is dismissed.
                    case -7000:
                        popup.Hide();
                        ViewControl.OpenNotice1BtnPopup(5007, ()=>
                        {
                            popup.Show();
                        });
                        break;
                    case -7007:
                        popup.Hide();
                        ViewControl.OpenNotice1BtnPopup(5009, () =>
                        {
                            popup.Show();
                        });
                        break;
                    // Both codes share notice 5010.
                    case -7009:
                    case -7008:
                        popup.Hide();
                        ViewControl.OpenNotice1BtnPopup(5010, () =>
                        {
                            popup.Show();
                        });
                        break;
                    case -7016:
                        popup.Hide();
                        ViewControl.OpenNotice1BtnPopup(5011, () =>
                        {
                            popup.Show();
                        });
                        break;
                    // Unlisted codes are passed to ApiExceptControl with the actual response code,
                    // and the popup's visibility is left as it is.
                    default:
                        ApiExceptControl.Except(responseCode);
                        break;
                }
            });
        }

        /// <summary>
        /// Builds the level bar for the result view from the card's current level and experience.
        /// The header and max-level labels come from fixed locale ids.
        /// </summary>
        private CardLevelView.Param GetCardLevelParam(Card card)
        {
            CardLevelView.Param param = new CardLevelView.Param();
            param.levelHeader = LocaleControl.GetString(30000008);
            param.level = card.Level;
            param.exp = card.Exp;
            param.maxExp = card.MaxExp;
            param.useNumber = true;
            //  カードのレベルがmaxLevelと等しい場合に、表示をMAXLEVELに変更
            param.isMaxLevel = card.IsMaxLevel;
            param.maxLevel = LocaleControl.GetString(30300018);

            return param;
        }
    }
}
