/*
 * Runs a queue of reward popups that show what the player has just received and add it to the
 * local user state. Callers enqueue view types with AddParam into the static viewList, then call
 * Open, which first refreshes the message list when PostBoxCommand.isNewMessage is set. OpenPopup
 * reads the front entry and dispatches to one Open* method per type. Each of these shows zero or
 * more popups for its part of ProvideControl.Data, removes the front entry and calls OpenPopup
 * again. The chain ends with the stored completeCallback once viewList is empty or no data exists
 * for the tag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Ext;
using Quaretra;
using Quaretra.Network;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Command;

namespace Quaretra
{
    public class ProvidePresenter
    {
        /// <summary>
        /// Kinds of reward a queue entry can show. All is only an AddParam shortcut that expands
        /// into the other kinds, so it is never stored in viewList and OpenPopup has no case for
        /// it.
        /// </summary>
        public enum ViewType
        {
            Card,
            Profile,
            Ruby,
            Diamond,
            RhythmPoint,
            Headphone,
            NicknameChanger,
            PassTicket,
            Exp,
            All,
        }

        /// <summary>
        /// One queued step: the reward kind plus flags. isAutoEquip is read only by the card popup.
        /// isPurchase is read only by the Ruby, Diamond, RhythmPoint and Headphone handlers, to
        /// choose between locale entries 6052 and 4500.
        /// </summary>
        public class Info
        {
            public ViewType type;
            public bool isAutoEquip;
            public bool isPurchase;

            public Info(ViewType type, bool isAutoEquip = false, bool isPurchase = false)
            {
                this.type = type;
                this.isAutoEquip = isAutoEquip;
                this.isPurchase = isPurchase;
            }
        }

        /// <summary>
        /// Static queue shared by all calls, created lazily by AddParam and consumed front-first,
        /// so entries appear in insertion order. It stays null until the first AddParam, and
        /// OpenPopup treats null like an empty queue.
        /// </summary>
        static LinkedList<Info> viewList = null;

        /// <summary>
        /// Appends one entry, or for All appends nine in a fixed order: Card, Profile, Ruby,
        /// Diamond, RhythmPoint, Headphone, NicknameChanger, PassTicket, Exp. In that expansion
        /// isAutoEquip goes only to Card and isPurchase only to Ruby, Diamond, RhythmPoint and
        /// Headphone; the rest keep defaults. A single type receives both flags as given.
        /// </summary>
        public static void AddParam(ViewType type, bool isAutoEquip = false, bool isPurchase = false)
        {
            if (viewList == null)
                viewList = new LinkedList<Info>();

            if (type == ViewType.All)
            {
                viewList.AddLast(new Info(ViewType.Card, isAutoEquip));
                viewList.AddLast(new Info(ViewType.Profile));
                viewList.AddLast(new Info(ViewType.Ruby, isPurchase: isPurchase));
                viewList.AddLast(new Info(ViewType.Diamond, isPurchase: isPurchase));
                viewList.AddLast(new Info(ViewType.RhythmPoint, isPurchase: isPurchase));
                viewList.AddLast(new Info(ViewType.Headphone, isPurchase: isPurchase));
                viewList.AddLast(new Info(ViewType.NicknameChanger));
                viewList.AddLast(new Info(ViewType.PassTicket));
                viewList.AddLast(new Info(ViewType.Exp));
            }
            else
            {
                viewList.AddLast(new Info(type, isAutoEquip, isPurchase));
            }
        }

        /// <summary>
        /// Set by Open and invoked when the queue finishes. A second Open replaces the callback of
        /// a run that is still in progress.
        /// </summary>
        static Action completeCallback;

        /// <summary>
        /// Stores callback and then starts the queue. When a new post box message is flagged, it
        /// first refreshes the message list and starts only if that request answers 1000; otherwise
        /// it starts at once. tag selects which ProvideControl data the popups read.
        /// </summary>
        public static void Open(Action callback = null, string tag = "all")
        {
            completeCallback = callback;

            if (PostBoxCommand.isNewMessage)
            {
                LoadingIndicator.Active();
                MessageControl.GetMessageList(true, (responseCode) =>
                {
                    LoadingIndicator.Complete();

                    if (responseCode == 1000)
                    {
                        OpenPopup(tag);
                    }
                });
            }
            else
            {
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Advances the queue by one step. With a null or empty queue it just fires
        /// completeCallback. Otherwise it reads the ProvideControl data for tag on every call and
        /// routes the front entry to its handler, which calls back here after removing that entry.
        /// </summary>
        static void OpenPopup(string tag = "all")
        {
            if (viewList == null || viewList.Count <= 0)
            {
                if (completeCallback != null)
                    completeCallback();
                return;
            }

            // The card and profile handlers remove items from this data's lists as they are shown,
            // so repeated steps do not show them twice within the run.
            ProvideControl.Data data = ProvideControl.GetData(tag);
            if (data != null)
            {
                Info info = viewList.First.Value;
                switch (info.type)
                {
                    case ViewType.Card:
                        OpenCard(data, info, tag);
                        break;
                    case ViewType.Profile:
                        OpenProfile(data, info, tag);
                        break;
                    case ViewType.Ruby:
                        OpenRuby(data, info, tag);
                        break;
                    case ViewType.Diamond:
                        OpenDiamond(data, info, tag);
                        break;
                    case ViewType.RhythmPoint:
                        OpenRhythmPoint(data, info, tag);
                        break;
                    case ViewType.Headphone:
                        OpenHeadphone(data, info, tag);
                        break;
                    case ViewType.NicknameChanger:
                        OpenNicknameChanger(data, info, tag);
                        break;
                    case ViewType.PassTicket:
                        OpenPassTicket(data, info, tag);
                        break;
                    case ViewType.Exp:
                        OpenExp(data, info, tag);
                        break;
                }
            }
            else
            {
                // No data for tag: the whole queue is dropped. If the new-message or
                // inventory-full flag is set, the inventory shortage popup is shown first and that
                // flag is cleared when it closes. The new-message flag is checked first, so only
                // one of the two is handled in this pass.
                if (PostBoxCommand.isNewMessage)
                {
                    ViewControl.OpenInventoryShortagePopup(() =>
                    {
                        PostBoxCommand.isNewMessage = false;
                        viewList.Clear();
                        if (completeCallback != null)
                            completeCallback();
                    });
                }
                else if (PostBoxCommand.isInventoryFull)
                {
                    ViewControl.OpenInventoryShortagePopup(() =>
                    {
                        PostBoxCommand.isInventoryFull = false;
                        viewList.Clear();
                        if (completeCallback != null)
                            completeCallback();
                    });
                }
                else
                {
                    viewList.Clear();
                    if (completeCallback != null)
                        completeCallback();
                }
            }
        }

        /// <summary>
        /// Stages that OpenCard walks through for one Card entry: the pack list, then the sheet
        /// list, then None for the final checks.
        /// </summary>
        public enum CardType
        {
            Pack,
            Sheet,
            None,
        }

        /// <summary>
        /// Shows each item of data.CardPack and then of data.CardSheet, one popup at a time. After
        /// each popup closes it removes the shown item and recurses. Example: with 2 packs and 1
        /// sheet, the stage sequence is Pack, Pack, Pack (now empty, switches to Sheet), Sheet,
        /// Sheet (now empty, switches to None).
        /// </summary>
        static void OpenCard(ProvideControl.Data data, Info info, string tag, CardType type = CardType.Pack)
        {
            if (type == CardType.Pack && data.CardPack != null)
            {
                LinkedListNode<ProvideControl.CardRaw> node = data.CardPack.First;
                if (node != null)
                {
                    ProvideControl.CardRaw raw = node.Value;

                    OpenCardPack(raw, info, () =>
                    {
                        data.CardPack.RemoveFirst();
                        OpenCard(data, info, tag, type);
                    });
                }
                else
                {
                    OpenCard(data, info, tag, CardType.Sheet);
                }
            }
            else if (type == CardType.Sheet && data.CardSheet != null)
            {
                LinkedListNode<ProvideControl.CardRaw> node = data.CardSheet.First;
                if (node != null)
                {
                    ProvideControl.CardRaw raw = node.Value;

                    // Sheets use the same popup as packs; only the source list differs.
                    OpenCardPack(raw, info, () =>
                    {
                        data.CardSheet.RemoveFirst();
                        OpenCard(data, info, tag, type);
                    });
                }
                else
                {
                    OpenCard(data, info, tag, CardType.None);
                }
            }
            else
            {
                // Final stage: a pending new-message or inventory-full flag shows the inventory
                // shortage popup, clears that flag and re-enters this stage. Both flags can
                // therefore be shown one after the other before the Card entry is removed.
                if (PostBoxCommand.isNewMessage)
                {
                    ViewControl.OpenInventoryShortagePopup(() =>
                    {
                        PostBoxCommand.isNewMessage = false;
                        OpenCard(data, info, tag, CardType.None);
                    });
                }
                else if (PostBoxCommand.isInventoryFull)
                {
                    ViewControl.OpenInventoryShortagePopup(() =>
                    {
                        PostBoxCommand.isInventoryFull = false;
                        OpenCard(data, info, tag, CardType.None);
                    });
                }
                else
                {
                    // This is the only point where a Card entry leaves the queue.
                    viewList.RemoveFirst();
                    OpenPopup(tag);
                }
            }
        }

        /// <summary>
        /// Shows one card pack or sheet. It queues assets for every non-null card under the
        /// "CardPack" preload group, waits for them behind the loading indicator, then opens the
        /// card popup with one unit view per card. callback runs when the popup closes, whatever
        /// the button.
        /// </summary>
        static void OpenCardPack(ProvideControl.CardRaw raw, Info info, Action callback)
        {
            for (int i = 0; i < raw.Cards.Count; i++)
            {
                Card card = raw.Cards[i];
                if (card == null)
                    continue;
                // card.Preload and AddDownloadPath both target the "CardPack" group, so the single
                // PreloadTexture call below covers the assets of all cards.
                card.Preload("CardPack", true);
                PreloadControl.AddDownloadPath("CardPack", card.Data.AlbumData.ImageLargePath);
            }
            
            LoadingIndicator.Active();
            PreloadControl.PreloadTexture("CardPack", () =>
            {
                LoadingIndicator.Complete();

                CardGetPopup.Param popupParam = new CardGetPopup.Param();
                popupParam.btnOkText = LocaleControl.GetString(6051, LocaleType.Button, 0);
                popupParam.btnNextText = LocaleControl.GetString(6051, LocaleType.Button, 1);
                popupParam.btnInfoText = LocaleControl.GetString(6051, LocaleType.Button, 2);
                popupParam.btnEquipText = LocaleControl.GetString(6051, LocaleType.Button, 3);
                popupParam.skipText = LocaleControl.GetString(6051, LocaleType.Button, 4);
                popupParam.touchPackText = LocaleControl.GetString(6051, LocaleType.Message, 0);
                popupParam.touchCardText = LocaleControl.GetString(6051, LocaleType.Message, 1);
                popupParam.itemType = raw.ItemType;
                // The back button is locked on this popup. Texts come from locale entry 6051:
                // Button indices 0 to 4 and Message indices 0 and 1.
                popupParam.backBtnLock = true;
                popupParam.itemSpriteIndex = raw.PackSpriteIndex;
                popupParam.isAutoEquip = info.isAutoEquip;

                popupParam.unitParams = new List<AppearCardUnitView.Param>();
                for (int i = 0; i < raw.Cards.Count; i++)
                {
                    Card card = raw.Cards[i];
                    if (card == null)
                        continue;

                    AppearCardUnitView.Param cardUnitViewParam = new AppearCardUnitView.Param();
                    cardUnitViewParam.grade = card.Grade;
                    // gradePrev normally equals the card's grade. For a premium pack with a sprite
                    // index other than -1, it is replaced below with
                    // CardGradeDataWrapper.CheckRare(card.Grade).
                    cardUnitViewParam.gradePrev = card.Grade;
                    cardUnitViewParam.cardParam = ViewControl.GetCardLargeParam(card, true);
                    cardUnitViewParam.albumPath = card.Data.AlbumData.ImageLargePath;
                    cardUnitViewParam.themeName = card.ThemeName;
                    cardUnitViewParam.artistName = card.ArtistName;
                    cardUnitViewParam.isMark = CardBookControl.IsFirstGet(card);

                    if (raw.ItemType == ItemCategory.CardPackPremium &&
                        raw.PackSpriteIndex != -1)
                        cardUnitViewParam.gradePrev = CardGradeDataWrapper.CheckRare(card.Grade);

                    popupParam.unitParams.Add(cardUnitViewParam);
                }

                Popup.OpenByScene("Popup_Card_Get", popupParam,
                    (popup, btn) =>
                    {
                        if (callback != null)
                            callback();
                    },
                    (popup) =>
                    {
                        // Any Equip handler already on the popup is removed before binding the one
                        // that auto-equips this pack's cards, so the current pack's handler is the
                        // one that reacts.
                        popup.RemoveEvent<CardGetPopup.EventType>(CardGetPopup.EventType.Equip);
                        popup.BindEvent<CardGetPopup.EventType>(CardGetPopup.EventType.Equip,
                            (evt, arg) =>
                            {
                                InventoryControl.AutoEquip(raw.Cards);
                            });
                    });
            });
        }

        /// <summary>
        /// Shows one popup per code in data.Profiles, in order. Each close registers the front
        /// profile as purchased, removes it and recurses; an empty list ends the Profile entry.
        /// </summary>
        static void OpenProfile(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.Profiles.Count)
            {
                ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(data.Profiles.First.Value);

                LoadingIndicator.Active();
                PreloadControl.PreloadTexture(profileData.IconImagePath, () =>
                {
                    LoadingIndicator.Complete();

                    ProfileGetPopup.Param popupParam = new ProfileGetPopup.Param();
                    popupParam.title = LocaleControl.GetString(4500, LocaleType.Title);
                    popupParam.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);

                    ProfileItemView.Param profileParam = new ProfileItemView.Param();
                    profileParam.imagePath = profileData.IconImagePath;
                    popupParam.profileParam = profileParam;

                    // The display name puts the artist's name, found through
                    // profileData.ArtistCode, into a fixed format string.
                    string name =
                        string.Format("{0} 프로필 사진", 
                            ArtistDataWrapper.GetData(profileData.ArtistCode).Name);
                    popupParam.name = name;

                    Popup.Open("Popup_Profile_Get", popupParam,
                        (popup, btn) =>
                        {
                            UserControl.AddPurchasedProfile(data.Profiles.First.Value);

                            data.Profiles.RemoveFirst();
                            OpenProfile(data, info, tag);
                        });
                });
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Shown only when data.Ruby is positive. The popup displays data.Ruby, but on close
        /// data.PaidRuby and data.FreeRuby are added to the user's separate balances. isPurchase
        /// switches the texts from locale entry 4500 to 6052.
        /// </summary>
        static void OpenRuby(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.Ruby)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                if (info.isPurchase)
                {
                    param.title = LocaleControl.GetString(6052, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(6052, LocaleType.Button);
                }
                else
                {
                    param.title = LocaleControl.GetString(4500, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                }
                param.type = RewardPopup.TYPE.Ruby;
                param.quantity = data.Ruby;

                Popup.OpenByScene<RewardPopup.Param>("Popup_Reward", param,
                    (popup, btn) =>
                    {
                        UserControl.PaidRuby += data.PaidRuby;
                        UserControl.FreeRuby += data.FreeRuby;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    }, null);
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Same pattern as OpenRuby: data.Diamond is displayed, and data.PaidDiamond and
        /// data.FreeDiamond are added on close.
        /// </summary>
        static void OpenDiamond(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.Diamond)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                if (info.isPurchase)
                {
                    param.title = LocaleControl.GetString(6052, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(6052, LocaleType.Button);
                }
                else
                {
                    param.title = LocaleControl.GetString(4500, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                }
                param.type = RewardPopup.TYPE.Diamond;
                param.quantity = data.Diamond;

                Popup.OpenByScene("Popup_Reward", param, 
                    (popup, btn) =>
                    {
                        UserControl.PaidDiamond += data.PaidDiamond;
                        UserControl.FreeDiamond += data.FreeDiamond;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    }, null);
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Same pattern for rhythm points, with the paid and free amounts added separately on
        /// close.
        /// </summary>
        static void OpenRhythmPoint(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.RhythmPoint)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                if (info.isPurchase)
                {
                    param.title = LocaleControl.GetString(6052, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(6052, LocaleType.Button);
                }
                else
                {
                    param.title = LocaleControl.GetString(4500, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                }
                param.type = RewardPopup.TYPE.RhythmPoint;
                param.quantity = data.RhythmPoint;

                Popup.OpenByScene("Popup_Reward", param, 
                    (popup, btn) =>
                    {
                        UserControl.PaidRhythmPoint += data.PaidRhythmPoint;
                        UserControl.FreeRhythmPoint += data.FreeRhythmPoint;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    }, null);
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Same pattern for headphones, with the paid and free amounts added separately on close.
        /// </summary>
        static void OpenHeadphone(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.Headphone)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                if (info.isPurchase)
                {
                    param.title = LocaleControl.GetString(6052, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(6052, LocaleType.Button);
                }
                else
                {
                    param.title = LocaleControl.GetString(4500, LocaleType.Title);
                    param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                }
                param.type = RewardPopup.TYPE.Headphone;
                param.quantity = data.Headphone;

                Popup.OpenByScene("Popup_Reward", param, 
                    (popup, btn) =>
                    {
                        UserControl.PaidHeadphone += data.PaidHeadphone;
                        UserControl.FreeHeadphone += data.FreeHeadphone;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    }, null);
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Uses the one-button notice instead of the reward popup. The count is formatted into the
        /// message of locale entry 4501 and added to UserControl.NicknameChanger on close.
        /// </summary>
        static void OpenNicknameChanger(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.NicknameChanger)
            {
                MessagePopup.Param param = new MessagePopup.Param();
                param.title = LocaleControl.GetString(4501, LocaleType.Title);
                param.message = string.Format(LocaleControl.GetString(4501, LocaleType.Message), data.NicknameChanger);
                param.btnOkText = LocaleControl.GetString(4501, LocaleType.Button);

                Popup.Open("Popup_Notice_1Btn", param, 
                    (popup, btn) =>
                    {
                        UserControl.NicknameChanger += data.NicknameChanger;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    });
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Pass tickets use the locale entry 4500 texts whatever isPurchase holds, and
        /// data.PassTicket is added as one amount.
        /// </summary>
        static void OpenPassTicket(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.PassTicket)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                param.title = LocaleControl.GetString(4500, LocaleType.Title);
                param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                param.type = RewardPopup.TYPE.PassTicket;
                param.quantity = data.PassTicket;

                Popup.OpenByScene("Popup_Reward", param, 
                    (popup, btn) =>
                    {
                        UserControl.PassTicket += data.PassTicket;
                        viewList.RemoveFirst();
                        OpenPopup(tag);
                    }, null);
            }
            else
            {
                viewList.RemoveFirst();
                OpenPopup(tag);
            }
        }

        /// <summary>
        /// Shows the experience reward when data.Exp is positive. In either case it then hands over
        /// to OpenLevelup, which applies the experience and removes the Exp entry from the queue.
        /// </summary>
        static void OpenExp(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < data.Exp)
            {
                RewardPopup.Param param = new RewardPopup.Param();
                param.title = LocaleControl.GetString(4500, LocaleType.Title);
                param.btnOkText = LocaleControl.GetString(4500, LocaleType.Button);
                param.type = RewardPopup.TYPE.Exp;
                param.quantity = data.Exp;

                Popup.OpenByScene("Popup_Reward", param, 
                    (popup, btn) =>
                    {
                        OpenLevelup(data, info, tag);
                    }, null);
            }
            else
            {
                OpenLevelup(data, info, tag);
            }
        }

        /// <summary>
        /// Applies experience and any level change held in AccountCommand. A positive userLevel
        /// means a new level, and the popup compares UserControl.LevelData with the table entry for
        /// that level. Example: going from level 5 (HeadphoneMax 10, InventoryMax 50) to level 7
        /// (12, 60) gives levelPlus 2, headphonePlus 2 and inventoryPlus 10.
        /// </summary>
        static void OpenLevelup(ProvideControl.Data data, Info info, string tag)
        {
            if (0 < AccountCommand.userLevel)
            {
                UserLevelDataWrapper.Data oldLevelData = UserControl.LevelData;
                UserLevelDataWrapper.Data newLevelData = UserLevelDataWrapper.GetData(AccountCommand.userLevel);

                int levelPlus = newLevelData.Level - oldLevelData.Level;
                int headphonePlus = newLevelData.HeadphoneMax - oldLevelData.HeadphoneMax;
                int inventoryPlus = newLevelData.InventoryMax - oldLevelData.InventoryMax;
                int schedulePlus = newLevelData.ScheduleMax - oldLevelData.ScheduleMax;

                UserLevelupPopup.Param param = new UserLevelupPopup.Param();
                param.title = LocaleControl.GetString(4502, LocaleType.Title);
                param.btnOkText = LocaleControl.GetString(4502, LocaleType.Button);
                param.beforeParam = GetUserLevelupStatusParam(oldLevelData);
                param.afterParam = GetUserLevelupStatusParam(newLevelData);
                param.headphonePlus = headphonePlus;
                param.inventoryPlus = inventoryPlus;
                param.schedulePlus = schedulePlus;

                Popup.Open("Popup_User_Levelup", param, 
                    (popup, btn) =>
                    {
                        // canAdvancement is moved from AccountCommand to UserControl and cleared
                        // at the source, so it is applied only once.
                        if (AccountCommand.canAdvancement)
                        {
                            AccountCommand.canAdvancement = false;
                            UserControl.CanAdvancement = true;
                        }

                        // The card inventory cap grows by the level difference, and the new cap is
                        // reported through TrackingBusinessControl.
                        UserControl.CardInvenMaxCount += inventoryPlus;

                        UserControl.LastHeadphoneChargeMs = AccountCommand.lastHeadphoneCharge;
                        UserControl.SetExp(UserControl.AccrueExp + data.Exp, UserControl.CanAdvancement, false);
                        MissionControl.UserLevelup(levelPlus);
                        TrackingBusinessControl.SendBuyInvenExpand("Levelup", UserControl.CardInvenMaxCount);
            
                        // Resetting these to 0 makes later calls take the no-level-change branch
                        // until AccountCommand is set again.
                        AccountCommand.userLevel = 0;
                        AccountCommand.lastHeadphoneCharge = 0;

                        // The queue advances only after AdvancementControl.CheckAdvancement calls
                        // back.
                        AdvancementControl.CheckAdvancement(UserControl.CanAdvancement, () =>
                        {
                            viewList.RemoveFirst();
                            OpenPopup(tag);
                        });
                    });
            }
            else
            {
                // No level change: experience and any pending advancement are still applied, but
                // no popup is shown.
                if (AccountCommand.canAdvancement)
                {
                    AccountCommand.canAdvancement = false;
                    UserControl.CanAdvancement = true;
                }

                UserControl.SetExp(UserControl.AccrueExp + data.Exp, UserControl.CanAdvancement, false);
                AdvancementControl.CheckAdvancement(UserControl.CanAdvancement, () =>
                {
                    viewList.RemoveFirst();
                    OpenPopup(tag);
                });
            }
        }

        /// <summary>
        /// Builds one side of the level-up comparison from a level table entry. The three stat
        /// headers come from locale entry 4502, Message indices 0, 1 and 2.
        /// </summary>
        static UserLevelupStatusView.Param GetUserLevelupStatusParam(UserLevelDataWrapper.Data data)
        {
            return new UserLevelupStatusView.Param
            {
                starType = data.StarType,
                level = data.Level,
                title = data.Title,
                headphoneHeader = LocaleControl.GetString(4502, LocaleType.Message, 0),
                headphone = data.HeadphoneMax,
                inventoryHeader = LocaleControl.GetString(4502, LocaleType.Message, 1),
                inventory = data.InventoryMax,
                scheduleHeader = LocaleControl.GetString(4502, LocaleType.Message, 2),
                schedule = data.ScheduleMax,
            };
        }
    }
}
