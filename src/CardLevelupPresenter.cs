/*
 * Levels up a card by consuming material cards. OnOpen preloads textures for the target card and
 * each non-null material, and raises a warning if any material is grade S or above or signed. It
 * then opens the confirmation popup, whose Execute event calls OnExecute. OnExecute records level,
 * score and energy, sends InventoryControl.Intensify, and on success turns the differences into
 * bonus, level and ability views for RefreshResult.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Mina.Extension;
using Mina.Wrapper;
using Mina.Framework.Patterns.Observer;

namespace Quaretra
{
    /// <summary>
    /// 카드 레벨업 진행 관리자.
    /// </summary>
    public class CardLevelupPresenter : IPresenter
    {
        /// <summary>
        /// 입력 파라미터.
        /// </summary>
        public class Param : IPresenter.Param
        {
            public Card selectedCard;
            /// <summary>
            /// Must be non-null. Null entries are skipped for preloading and warnings but are still
            /// passed to GetMaterialParams and Intensify.
            /// </summary>
            public List<Card> materialCards;
        }

        /// <summary>
        /// 생성자.
        /// </summary>
        public CardLevelupPresenter() : base() { }
        
        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;

            // Set when any non-null material is grade S or higher or signed, so the popup shows
            // the warning text.
            bool isNotice = false;

            // All cards share the "CardLevelup" group, so one PreloadTexture call loads them all.
            param.selectedCard.Preload("CardLevelup", true);
            for (int i = 0; i < param.materialCards.Count; i++)
            {
                Card material = param.materialCards[i];
                if (material == null)
                {
                    continue;
                }

                if (material.Grade >= CardGrade.S)
                {
                    isNotice = true;
                }

                if (material.IsSign)
                {
                    isNotice = true;
                }   

                material.Preload("CardLevelup", true);
            }
            
            LoadingIndicator.Active();
            PreloadControl.PreloadTexture("CardLevelup", () =>
            {
                LoadingIndicator.Complete();

                CardLevelupPopup.Param popupParam = new CardLevelupPopup.Param();
                popupParam.useBlind = true;
                popupParam.title = LocaleControl.GetString(5601, LocaleType.Title);
                popupParam.btnOkText = LocaleControl.GetString(5601, LocaleType.Button);
                popupParam.btnCancelText = LocaleControl.GetString(5601, LocaleType.Button, 1);
                popupParam.cardParam = ViewControl.GetCardLargeParam(param.selectedCard, true);
                popupParam.materialParams = GetMaterialParams(param.materialCards);
                // materialCount is the list length minus one; for example, 3 materials give 2.
                popupParam.materialCount = (param.materialCards.Count - 1);
                popupParam.isNotice = isNotice;
                popupParam.noticeText = LocaleControl.GetString(5601, LocaleType.Message);

                Popup.Open("Popup_Card_Levelup", popupParam, (pop, btn) =>
                {
                    Close();
                },
                (pop) =>
                {
                    // Execute can fire more than once because the popup stays open after a result;
                    // each press sends a new Intensify with the same materials.
                    pop.BindEvent<CardLevelupPopup.EventType>(CardLevelupPopup.EventType.Execute, (evt, arg) =>
                    {
                        OnExecute(pop as CardLevelupPopup, param);
                    });
                });
            });
        }

        /// <summary>
        /// Captures level, score and energy before the request. The success case subtracts them
        /// from selectedCard's values read inside the callback; for example, level 4 before and 6
        /// after gives increaseLevel 2.
        /// </summary>
        private void OnExecute(CardLevelupPopup popup, Param param)
        {
            int level = param.selectedCard.Level;
            int score = param.selectedCard.Score;
            int energy = param.selectedCard.Energy;

            LoadingIndicator.Active();
            InventoryControl.Intensify(param.selectedCard, param.materialCards, (responseCode, list) =>
            {
                LoadingIndicator.Complete();

                // Codes other than 1000, -6004 and -7016 match no case, so the popup stays as it
                // is with no message.
                switch (responseCode)
                {
                    case 1000:
                        {
                            int increaseLevel = param.selectedCard.Level - level;
                            int increaseScore = param.selectedCard.Score - score;
                            int increaseEnergy = param.selectedCard.Energy - energy;

                            List<CardLevelupBonusView.Param> bonusParams = GetCardBonusParam(list);
                            CardLevelView.Param levelParam = GetCardLevelParam(param.selectedCard, increaseLevel);
                            CardAbilityView.Param abilityParam = ViewControl.GetCardAbilityParam(param.selectedCard, increaseScore, increaseEnergy);

                            popup.RefreshResult(bonusParams, levelParam, abilityParam);
                        }
                        break;

                    // Offers the rhythm point store. Accepting closes the popup and opens the
                    // Store scene on the RhythmPoint tab with the loading indicator active;
                    // declining shows the popup again.
                    case -6004:
                        {
                            popup.Hide();
                            ViewControl.OpenShortageRhythmPointPopup((isOk) =>
                            {
                                if (isOk)
                                {
                                    popup.Close();
                                    LoadingIndicator.Active();
                                    StoreControl.SetStoreTabType(StoreScene.TYPE.RhythmPoint);
                                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
                                }
                                else
                                {
                                    popup.Show();
                                }
                            });
                        }
                        break;

                    // -7016 shows notice 5011 and then returns to the same popup.
                    case -7016:
                        {
                            popup.Hide();
                            ViewControl.OpenNotice1BtnPopup(5011, () =>
                            {
                                popup.Show();
                            });
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Builds one entry per result element, in order. Only PERFECT and SUPER_PERFECT get text,
        /// made by formatting the same locale string with the matching bonus value, and other types
        /// keep an empty plusText.
        /// </summary>
        private List<CardLevelupBonusView.Param> GetCardBonusParam(CardIntensifyType[] result)
        {
            List<CardLevelupBonusView.Param> list = new List<CardLevelupBonusView.Param>();

            for (int i = 0; i < result.Length; i++)
            {
                CardIntensifyType type = result[i];
                string text = String.Empty;
                switch (type)
                {
                    case CardIntensifyType.PERFECT:
                        text = String.Format(LocaleControl.GetString(20403181), InventoryControl.LevelupBonusPerfect);
                        break;

                    case CardIntensifyType.SUPER_PERFECT:
                        text = String.Format(LocaleControl.GetString(20403181), InventoryControl.LevelupBonusSPerfect);
                        break;
                }

                CardLevelupBonusView.Param param = new CardLevelupBonusView.Param();
                param.type = result[i];
                param.plusText = text;
                list.Add(param);
            }

            return list;
        }

        /// <summary>
        /// Unlike the equip view, numbers are shown, max-level state is read from the card, and
        /// increaseLevel carries the gain; exp increases stay zero.
        /// </summary>
        private CardLevelView.Param GetCardLevelParam(Card card, int increaseLevel)
        {
            CardLevelView.Param levelParam = new CardLevelView.Param()
            {
                levelHeader = LocaleControl.GetString(30000008),
                level = card.Level,
                exp = card.Exp,
                maxExp = card.MaxExp,
                useNumber = true,
                isMaxLevel = card.IsMaxLevel,
                maxLevel = LocaleControl.GetString(30300018),
                increaseLevel = increaseLevel,
                increaseExp = 0,
                increaseMaxExp = 0
            };

            return levelParam;
        }

        /// <summary>
        /// Makes one large-card param per material and then reverses the list, so the popup
        /// receives them last to first; for example, materials A, B, C become C, B, A.
        /// </summary>
        private List<CardLargeView.Param> GetMaterialParams(List<Card> cards)
        {
            List<CardLargeView.Param> list = new List<CardLargeView.Param>();
            
            for(int i=0;i<cards.Count;i++)
            {
                list.Add(ViewControl.GetCardLargeParam(cards[i], true));
            }

            list.Reverse();
            return list;
        }
    }
}
